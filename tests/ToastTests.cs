using System;
using System.Linq;
using Xunit;

public class ToastTests : PlayerTests
{
    static string[] Shown() => ToastMessage.Instance.GetComponentsInChildren<ToastMessageObject>().Select(t => t.Message.text).ToArray();

    [Fact]
    public void ToastsTakeTheirCategoryLookAndCloseAfterTheirTime()
    {
        Start();
        var toast = ToastMessage.Instance;
        foreach (MessageCategory category in Enum.GetValues(typeof(MessageCategory))) toast.ShowMessage(category, category.ToString());
        toast.ShowMessage(MessageCategory.Info, "stays", 3, "http://example.org/doc", "Doc");
        var shown = toast.GetComponentsInChildren<ToastMessageObject>(true);

        foreach (var resource in toast.messageBoxResources)
        {
            var obj = shown.Single(o => o.Message.text == resource.category.ToString());
            Assert.Equal(resource.background, obj.Background.color);
            Assert.Equal(resource.icon, obj.Icon.sprite);
            Assert.Equal(resource.category != MessageCategory.Success, obj.Icon.gameObject.activeSelf);
        }
        Type("wait 3");
        Assert.Equal(6, Shown().Length);
        Type("wait 0.4");
        Assert.Equal(new[] { "stays" }, Shown());

        var output = Type("click ToastMessageObject.Link", "click ToastMessageObject.close", "wait 0.4");
        Assert.Contains("OpenURL http://example.org/doc", output);
        Assert.Empty(Shown());
    }

    [Fact]
    public void CallbackLinksDelayedAndLargeToastsAndTheDebugKeys()
    {
        Start();
        bool linked = false, option = false;
        ToastMessage.Instance.ShowMessage(MessageCategory.Default, "callback", 3, "", "Run", () => linked = true);
        ToastMessage.Instance.DelayShowMessage(1, MessageCategory.Info, "later");
        ToastMessage.Instance.ShowLargeMessage("Title", "Body", 3, "Option", () => option = true);

        var output = Type("click ToastMessageObject.Link", "click ToastMessageLargeObject.OptionButton", "show ToastMessage");
        Assert.True(linked);
        Assert.True(option);
        Assert.Contains("Title \"Title\"", output);
        Assert.Contains("OptionButton \"Option\"", output);
        Assert.Equal(new[] { "callback" }, Shown());
        Type("wait 1");
        Assert.Equal(new[] { "callback", "later" }, Shown());

        Type("wait 4", "key H", "key J", "key K", "key L");
        Assert.Equal(new[] { "Warning Test, One Two Three: 0", "Success 1", "WEBLINK test 2", "Lorem" },
            Shown().Select(s => s.StartsWith("Lorem") ? "Lorem" : s));
    }
}
