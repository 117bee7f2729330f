using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MainScreenTests : PlayerTests
{
    internal static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    [Fact]
    public void ImageTrainerButtonOpensTheImageScreenAndTheHelpButton()
    {
        var output = Start("click MainPanel.btnImageTrainer", "click TrainerMgr.buttonHelp");

        Assert.NotNull(Find<ImageTargetMgr>());
        Assert.Null(Find<MainPanel>());
        Assert.Contains("OpenURL " + Commons.DocumentationURL, output);
    }

    [Fact]
    public void QRTrainerButtonOpensTheQRScreen()
    {
        var output = Start("click MainPanel.btnQRTrainer", "show TrainerMgr");

        Assert.NotNull(Find<QRTargetMgr>());
        Assert.Null(Find<MainPanel>());
        Assert.Contains("buttonHelp", output);
    }

    [Fact]
    public void ComingSoonShowsAThreeSecondToastWhoseLinkOpensTheSite()
    {
        var output = Start("click MainPanel.btnCommingSoon", "show ToastMessage", "click ToastMessageObject.Link", "wait 3");

        Assert.Contains("Message \"New Feature Coming Soon\"", output);
        Assert.Contains("OpenURL " + Commons.CyvitraURL, output);
        Assert.NotNull(Find<ToastMessageObject>());
        Type("wait 0.4");
        Assert.Null(Find<ToastMessageObject>());
    }

    [Fact]
    public void DocumentsCommunityAndOpenUrlOpenTheirPages()
    {
        var output = Start("click MainPanel.btnDocuments", "click MainPanel.btnCommunity", "call TrainerMgr.OpenUrl https://example.org/x");

        Assert.Equal(new[] { Commons.DocumentationURL, Commons.CyvitraSupportURL, "https://example.org/x" },
            output.Split('\n').Where(l => l.StartsWith("OpenURL ")).Select(l => l.Substring(8).Trim()));
    }

    [Fact]
    public void InformationDialogHoldsVersionUpdateAndLicence()
    {
        var resources = Directory.CreateDirectory(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Resources"));
        File.WriteAllText(Path.Combine(resources.FullName, "license.txt"), "Licence text");
        try
        {
            Assert.DoesNotContain("InformationDialog", Start("show TrainerMgr"));
            var output = Type("call TrainerMgr.InformationDialog.SetActive true", "show TrainerMgr.InformationDialog");

            Assert.Contains($"version \"{Commons.InfoVersionText}\"", output);
            Assert.Contains($"update \"{Commons.InfoUpdateText}\"", output);
            Assert.Contains("license \"Licence text\"", output);
        }
        finally
        {
            resources.Delete(true);
        }
    }

    [Fact]
    public void SaveFolderIsKeptWithSlashesAndReadBackAtTheNextStart()
    {
        Start("click MainPanel.btnImageTrainer", "click ImageTargetMgr.buttonFolder", @"C:\work\targets", "call TrainerMgr.SetSaveFolder", "");
        Assert.Equal("C:/work/targets", Find<TrainerMgr>().folderPath);

        Start();
        Assert.Equal("C:/work/targets", Find<TrainerMgr>().folderPath);
    }

    [Fact]
    public void ConfirmationWindowRunsTheActionOnYesAndOnlyClosesOnNoAndCancel()
    {
        var output = Start("click MainPanel.btnQRTrainer", "click QRTargetMgr.btnHome", "show MessageWindow", "click MessageWindow.button2",
            "click QRTargetMgr.btnFileNew", "click MessageWindow.button3", "show MessageWindow");
        Assert.Contains("button1 \"Yes\"", output);
        Assert.DoesNotContain("button1", output.Substring(output.LastIndexOf("MessageWindow")));
        var first = Find<QRTargetMgr>();

        Type("click QRTargetMgr.btnFileNew", "click MessageWindow.button1");
        Assert.True(first == null);
        Assert.NotNull(Find<QRTargetMgr>());

        Type("click QRTargetMgr.btnHome", "click MessageWindow.button1");
        Assert.Null(Find<QRTargetMgr>());
        Assert.NotNull(Find<MainPanel>());

        output = Type("click MainPanel.btnImageTrainer", "click ImageTargetMgr.btnFileQuit", "click MessageWindow.button1", "show");
        Assert.Equal("", output);
    }

    [Fact]
    public void TooltipShowsAfterHalfASecondNearTheMouseAndHides()
    {
        Start("click MainPanel.btnImageTrainer", "hover TrainerMgr.buttonHelp", "leave TrainerMgr.buttonHelp", "wait 1");
        Assert.Null(Find<TooltipMgr>());

        Type("hover TrainerMgr.buttonHelp", "wait 0.4");
        Assert.Null(Find<TooltipMgr>());
        Type("wait 0.2");
        var tooltip = Find<TooltipMgr>();
        Assert.Equal("Documentation", tooltip.tooltipMsgTxt.text);
        Assert.Equal(new Vector2(1390, 890), ((RectTransform)tooltip.transform).anchoredPosition);

        Type("leave TrainerMgr.buttonHelp");
        Assert.Null(Find<TooltipMgr>());
        Type("hover TrainerMgr.buttonHelp", "wait 0.6", "call TrainerMgr.buttonHelp.gameObject.SetActive false");
        Assert.Null(Find<TooltipMgr>());
    }
}
