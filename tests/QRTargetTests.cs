using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine.UI;
using Xunit;
using static MainScreenTests;

public class QRTargetTests : PlayerTests
{
    static QRTargetMgr Targets => Find<QRTargetMgr>();
    static QRGenerateMgr Generator => Find<QRGenerateMgr>();
    static string[] Names => Targets.qrTargets.Select(t => t.targetInfo.targetName).ToArray();
    static bool Enabled(string button) => Get<Button>(Targets, button).interactable;

    string Generate(int count) => Start("click MainPanel.btnQRTrainer", "click QRTargetMgr.btnFileGenerate", "type QRGenerateMgr.inputAddCount " + (count - 1),
        count > 1 ? "click QRGenerateMgr.btnAddTargets" : "", "click QRGenerateMgr.btnGenerate", "show QRTargetMgr");

    /// <summary>
    /// True when the finder patterns stand top left, top right and bottom left, as on an upright code: a row
    /// through each reads dark, light, dark, dark, dark, light, dark, a module each.
    /// </summary>
    static bool Upright(Bitmap code)
    {
        bool Dark(double x, double y) => code.GetPixel((int)x, (int)y).GetBrightness() < 0.5;
        int top = Enumerable.Range(0, code.Height).First(y => Enumerable.Range(0, code.Width).Any(x => Dark(x, y)));
        int left = Enumerable.Range(0, code.Width).First(x => Dark(x, top));
        int right = Enumerable.Range(0, code.Width).Last(x => Dark(x, top));
        double module = (Enumerable.Range(left, code.Width - left).First(x => !Dark(x, top)) - left) / 7.0;
        bool Finder(double x0, double y0) => new[] { true, false, true, true, true, false, true }
            .Select((dark, i) => Dark(x0 + (i + 0.5) * module, y0 + 3.5 * module) == dark).All(ok => ok);
        return Finder(left, top) && Finder(right + 1 - 7 * module, top) && Finder(left, right + 1 - left + top - 7 * module);
    }

    [Fact]
    public void GeneratorPanelAddsRowsWithFreeNamesAndClampsTheCount()
    {
        var output = Start("click MainPanel.btnQRTrainer", "click QRTargetMgr.btnGenerate", "show QRGenerateMgr.groupQRItem");
        Assert.Contains("labelQRTarget \"QR Code Target 1\"\n    inputTargetName [QRTarget_001]\n    inputTargetWidth [10]\n    inputTargetHeight [10]", output);

        output = Type("type QRGenerateMgr.inputAddCount 150", "show QRGenerateMgr.inputAddCount", "show ToastMessage", "type QRGenerateMgr.inputAddCount ",
            "show QRGenerateMgr.inputAddCount", "type QRGenerateMgr.inputAddCount -3", "show QRGenerateMgr.inputAddCount");
        Assert.Equal(new[] { "[100]", "[1]", "[1]" }, output.Split('\n').Where(l => l.StartsWith("inputAddCount")).Select(l => l.Split(' ')[1]));
        Assert.Contains("\"Amount is restricted to 100\"", output);

        Type("type QRGenerateMgr.qrGenerateItems[0].inputTargetName Door_7", "type QRGenerateMgr.qrGenerateItems[0].inputTargetHeight 4",
            "type QRGenerateMgr.inputAddCount 2", "click QRGenerateMgr.btnAddTargets", "click QRGenerateMgr.qrGenerateItems[0].buttonDelete");
        var rows = Get<System.ComponentModel.BindingList<QRGenerate>>(Generator, "qrGenerateItems");
        Assert.Equal(new[] { "QR Code Target 1:Door_001:4", "QR Code Target 2:Door_002:4" },
            rows.Select(r => Get<TMPro.TextMeshProUGUI>(r, "labelQRTarget").text + ":" + r.inputTargetName.text + ":" + r.inputTargetHeight.text));

        rows[1].inputTargetName.text = "Door_001";
        Type("wait 0.1");
        Assert.False(Get<Button>(Generator, "btnGenerate").interactable);
        Type("type QRGenerateMgr.qrGenerateItems[1].inputTargetName Door 2");
        Assert.Equal("Door_002", rows[1].inputTargetName.text);
        Assert.True(Get<Button>(Generator, "btnGenerate").interactable);
    }

    [Fact]
    public void GenerateMakesACodePerRowAndShowsTheFirst()
    {
        var output = Generate(2);
        Assert.Equal(new[] { "QRTarget_001", "QRTarget_002" }, Names);
        Assert.True(Enabled("btnSave") && Enabled("btnSaveImage") && Enabled("btnPrint"));
        Assert.Contains("inputField_TargetName [QRTarget_001]", output);
        Assert.Contains("qrImage texture 232x232", output);
        Assert.NotEqual(Targets.qrTargets[0].qrcode.EncodeToPNG(), Targets.qrTargets[1].qrcode.EncodeToPNG());

        Type("click QRTargetMgr.btnGenerate");
        Generator.GetComponentInChildren<QRGenerate>().inputTargetName.text = "no good";
        Get<Button>(Generator, "btnGenerate").onClick.Invoke();
        Assert.Contains(Commons.NameFormatNotice, Type("show ToastMessage"));
        Assert.True(Get<UnityEngine.GameObject>(Generator, "QRGeneratorPanel").activeSelf);
        Assert.Equal(new[] { "QRTarget_001", "QRTarget_002" }, Names);
    }

    [Fact]
    public void ListSelectsByClickCtrlAndSelectAllAndDeletes()
    {
        Generate(3);
        Type("hold LeftControl", "click QRTargetMgr.targetItemLists[2].toggle", "release LeftControl");
        Assert.Equal(new[] { true, false, true }, Targets.targetItemLists.Select(i => i.toggle.isOn));
        Type("click QRTargetMgr.targetItemLists[2].toggle");
        Assert.Equal("QRTarget_001", Targets.selectedQRTarget.targetInfo.targetName);
        Type("click QRTargetMgr.targetItemLists[1].toggle", "click QRTargetMgr.btnEditDelete");
        Assert.Equal(new[] { "QRTarget_001", "QRTarget_003" }, Names);
        Assert.True(Get<UnityEngine.GameObject>(Targets, "labelSelectTarget").activeSelf && Targets.selectedQRTarget == null);
        Assert.False(Enabled("btnDelete") || Enabled("btnEditDelete"));
        Type("click QRTargetMgr.targetItemLists[0].toggle", "click QRTargetMgr.targetItemLists[0].toggle");
        Assert.False(Enabled("btnDelete") || Enabled("btnEditDelete"));
        Type("click QRTargetMgr.targetItemLists[0].toggle", "click QRTargetMgr.btnEditSelectAll", "click QRTargetMgr.btnDelete");
        Assert.Empty(Names);
        Generate(2);
        Type("click QRTargetMgr.btnEditDeleteAll");
        Assert.Empty(Names);
        Assert.False(Enabled("btnEditDeleteAll"));
    }

    [Fact]
    public void ChangeStoresNameAndSizeWithANewCodeAndRefusesTakenNames()
    {
        Generate(2);
        var before = Targets.qrTargets[0].qrcode;
        var output = Type("type QRTargetMgr.inputField_TargetName QRTarget_002", "type QRTargetMgr.inputField_TargetHeight 4", "click QRTargetMgr.buttonPropertyChange", "show ToastMessage");
        Assert.Contains("\"Target name must be unique!\"", output);
        Assert.Contains("\"Target information has been changed\"", output);
        var info = Targets.qrTargets[0].targetInfo;
        Assert.Equal(("QRTarget_001", 4f, 4f), (info.targetName, info.targetWidth, info.targetHeight));
        Assert.NotSame(before, Targets.qrTargets[0].qrcode);

        Type("type QRTargetMgr.inputField_TargetName Gate", "click QRTargetMgr.buttonPropertyChange");
        Assert.Equal(new[] { "Gate", "QRTarget_002" }, Names);
    }

    [Fact]
    public void PopupShowsTheCodeUprightAndSquare()
    {
        Assert.Contains("\"No QR code selected\"", Start("click MainPanel.btnQRTrainer", "click QRTargetMgr.popupQRImage", "show ToastMessage"));
        Generate(1);
        Type("click QRTargetMgr.popupQRImage");
        var view = Find<PopupImageView>().transform.Find("viewObject/ScrollView/content/imageView");
        Assert.Equal(new UnityEngine.Vector2(604, 604), ((UnityEngine.RectTransform)view).sizeDelta);
        var png = ((UnityEngine.Texture2D)view.GetComponentInChildren<RawImage>().texture).EncodeToPNG();
        Assert.True(Upright(new Bitmap(new MemoryStream(png))));
    }

    [Fact]
    public void SaveAndSaveImageWriteEachTargetIntoTheFolder()
    {
        Generate(2);
        var output = Type("click QRTargetMgr.btnSave", Dir, "wait 0.1", "click QRTargetMgr.btnSaveImage", Dir, "show ToastMessage");
        Assert.Contains("\"Saving succeed\"", output);
        Assert.Contains("\"Save is complete.\"", output);
        Assert.Equal(2, output.Split('\n').Count(l => l == "OpenURL file:///" + Dir));
        Assert.StartsWith("name QRTarget_002\nsize 0.1 m\npayload QRTarget_002\n", File.ReadAllText(Path.Combine(Dir, "QRTarget_002.txt")));
        using (var code = new Bitmap(Path.Combine(Dir, "QRTarget_001.png"))) Assert.True(Upright(code));
    }

    [Fact]
    public void PrintSendsEachCodeUprightAtItsPhysicalSizeToThePrinter()
    {
        var pdfs = Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF"));
        var before = pdfs.GetFiles("*.pdf").Select(f => f.Name).ToList();
        var started = DateTime.Now;
        Generate(1);
        var output = Type("type QRTargetMgr.inputField_TargetWidth 5", "click QRTargetMgr.buttonPropertyChange", "click QRTargetMgr.btnPrint", "show QRPrintMgr.printDialog");
        var dropdown = Find<PrinterDevices>().GetComponentInChildren<TMPro.TMP_Dropdown>();
        Assert.Equal("None", dropdown.options[0].text);
        var printer = new System.Drawing.Printing.PrinterSettings().PrinterName;
        Assert.Contains("dropdown <" + printer + ">", output);
        output = Type("type PrinterDevices.dropdown None", "click QRPrintMgr.btnPrint", "click QRTargetMgr.btnPrint", "type PrinterDevices.dropdown " + printer);
        Assert.Contains("Error: error : no printer selected", output);

        Targets.qrTargets.Add(new QRTarget { targetInfo = new TargetInfo { targetName = "Zero" }, qrcode = Targets.qrTargets[0].qrcode });
        output = Type("click QRPrintMgr.btnPrint", "show ToastMessage");
        Assert.Contains("Error: error : size is 0", output);
        Assert.Contains("\"QR code target printing is complete.\"", output);

        // CUPS-PDF writes the file in the background: it is done once its size stays the same.
        FileInfo pdf = null;
        for (long size = -1; pdf == null || pdf.Length == 0 || pdf.Length != size; Thread.Sleep(300))
        {
            size = pdf?.Length ?? -1;
            pdf = pdfs.GetFiles("*.pdf").FirstOrDefault(f => !before.Contains(f.Name));
            Assert.True(DateTime.Now - started < TimeSpan.FromSeconds(30), "no PDF printed");
        }
        Assert.Single(pdfs.GetFiles("*.pdf"), f => !before.Contains(f.Name));
        Process.Start(new ProcessStartInfo("pdftoppm", $"-r 254 -gray -png -singlefile \"{pdf.FullName}\" \"{Path.Combine(Dir, "page")}\"") { UseShellExecute = false }).WaitForExit();
        using (var page = new Bitmap(Path.Combine(Dir, "page.png")))
        {
            var marked = Enumerable.Range(0, page.Width).Where(x => Enumerable.Range(0, page.Height).Any(y => page.GetPixel(x, y).GetBrightness() < 0.95)).ToList();
            Assert.InRange((marked.Last() - marked.First()) / 10.0, 51, 52);
            Assert.True(Upright(page));
        }
    }
}
