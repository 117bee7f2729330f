/*
 * Drives the image target trainer end to end through scripted player commands. Start and Type send
 * clicks, typing, key presses and answers to the file dialog, and return a text dump of each panel
 * named in a show command. Because xUnit builds a new instance per test, the pictures are written
 * fresh for every test, and a seeded Random makes their noise and the resulting scores the same on
 * every run. Load and Add are the usual way in: open the trainer, answer the file dialog, then
 * optionally confirm. Assertions combine the dumped text with direct reads of manager fields,
 * including the private imageProperties list.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine.UI;
using Xunit;
using static MainScreenTests;

public class ImageTargetTests : PlayerTests
{
    /// <summary>
    /// The fixed seed 1 makes the noise pictures, and so the training scores, identical on every
    /// run.
    /// </summary>
    readonly Random random = new Random(1);
    readonly string busy, flat, tall;

    /// <summary>
    /// busy is a 160x120 PNG of noise, flat a 200x100 single-color JPEG, and tall a 100x200 BMP
    /// with noise only on its left half.
    /// </summary>
    public ImageTargetTests()
    {
        busy = Picture("busy.png", 160, 120, (x, y) => Noise());
        flat = Picture("flat.jpg", 200, 100, (x, y) => Color.SkyBlue, ImageFormat.Jpeg);
        tall = Picture("tall.bmp", 100, 200, (x, y) => x < 50 ? Noise() : Color.Gray, ImageFormat.Bmp);
    }

    Color Noise() => Color.FromArgb(random.Next(256), random.Next(256), random.Next(256));

    static ImageLoadMgr Loader => Find<ImageLoadMgr>();
    static ImageTargetMgr Targets => Find<ImageTargetMgr>();
    /// <summary>
    /// Reads the loader's private imageProperties list by name: one row per picture waiting in the
    /// load dialog.
    /// </summary>
    static System.Collections.Generic.List<ImageProperty> Rows => Get<System.Collections.Generic.List<ImageProperty>>(Loader, "imageProperties");
    static string[] Names => Targets.imageTargets.Select(t => t.targetInfo.targetName).ToArray();
    static bool Enabled(string button) => Get<Button>(Targets, button).interactable;

    /// <summary>
    /// Opens the trainer, clicks Load, answers the file dialog with the paths joined by ';', waits
    /// 0.1 s, then dumps the property dialog and the toast.
    /// </summary>
    string Load(params string[] paths) =>
        Start("click MainPanel.btnImageTrainer", "click ImageTargetMgr.btnLoad", string.Join(";", paths), "wait 0.1", "show ImageLoadMgr.dialogSetImageProperty", "show ToastMessage");

    /// <summary>
    /// Load followed by the dialog's Add, which turns the rows into image targets.
    /// </summary>
    string Add(params string[] paths) => Load(paths) + Type("click ImageLoadMgr.buttonAdd");

    /// <summary>
    /// The width defaults to 10 and the height follows the picture ratio: 200x100 gives 5 and
    /// 100x200 gives 20. Names take the next number in sequence.
    /// </summary>
    [Fact]
    public void LoadShowsOneRowPerPictureWithAFreeNameAndTheRatio()
    {
        var output = Load(busy, flat, tall);

        Assert.Contains("labelLoaded \"<color=#A5CDFF>3 <color=white>images loaded\"", output);
        Assert.Contains("fileExtension \"JPG\"\n      fileName \"flat\"\n      fileSize \"200 px  x  100 px\"\n      inputTargetName [ImageTarget_002]\n      inputTargetWidth [10]\n      inputTargetHeight [5]", output);
        Assert.Contains("fileExtension \"BMP\"\n      fileName \"tall\"\n      fileSize \"100 px  x  200 px\"\n      inputTargetName [ImageTarget_003]\n      inputTargetWidth [10]\n      inputTargetHeight [20]", output);
        Assert.Contains("RawImage texture 160x120", output);
    }

    [Fact]
    public void LoadRefusesHangulNamesAndPicturesAlreadyListedAndAnEmptyAnswer()
    {
        // The Hangul file name is refused with a toast, while busy in the same batch still becomes
        // ImageTarget_001.
        var hangul = Picture("사진.png", 10, 10, (x, y) => Color.Red);
        var output = Add(busy, hangul);
        Assert.Contains("Message \"Cannot load if the file name is Korean.\"", output);

        // busy is already a target and is refused by file name; flat is listed and takes
        // ImageTarget_002 because 001 is in use.
        output = Type("click ImageTargetMgr.btnFileLoad", busy + ";" + flat, "wait 0.1", "show ImageLoadMgr.contentParent", "show ToastMessage");
        Assert.Contains("Message \"Image \"busy.png\" already loaded.\"", output);
        Assert.Equal(new[] { "flat" }, Rows.Select(r => Get<TextMeshProUGUI>(r, "fileName").text));
        Assert.Equal("ImageTarget_002", Rows[0].inputTargetName.text);

        // Cancel empties the dialog; an empty dialog answer then loads nothing and leaves the
        // targets as they were.
        Type("click ImageLoadMgr.buttonCancel", "click ImageTargetMgr.btnLoad", "", "wait 0.1");
        Assert.Empty(Rows);
        Assert.Equal(new[] { "ImageTarget_001" }, Names);

        // An accented Latin name is accepted, unlike the Hangul one.
        Type("click ImageTargetMgr.btnLoad", Picture("café.png", 10, 10, (x, y) => Color.Red), "wait 0.1");
        Assert.Equal(new[] { "café" }, Rows.Select(r => Get<TextMeshProUGUI>(r, "fileName").text));
    }

    [Fact]
    public void DialogRenamesDeletesKeepsTheRatioAndGuardsNames()
    {
        Load(busy, flat, tall);
        // Rename gives every row the new base name plus its own number, and deleting row 1 keeps
        // the numbers of the others: Shelf_001 and Shelf_003.
        Type("click ImageLoadMgr.buttonRename", "type ImageLoadMgr.inputRename Shelf", "click ImageLoadMgr.buttonRenameRename",
            "click ImageLoadMgr.imageProperties[1].buttonDelete", "type ImageLoadMgr.imageProperties[0].inputTargetWidth 20");
        Assert.Equal(new[] { "Shelf_001", "Shelf_003" }, Rows.Select(r => r.inputTargetName.text));
        // A width of 20 on the 160x120 row keeps the ratio: 20 × 120 / 160 = 15.
        Assert.Equal("15", Rows[0].inputTargetHeight.text);
        // Sizes are clamped with the ratio held. Height 0 on the 1:2 row rises to width 0.1 and
        // height 0.2. Height 10000 on the 4:3 row would need a width of about 13333, so the width
        // stops at 10000 and the height becomes 7500.
        Type("type ImageLoadMgr.imageProperties[1].inputTargetHeight 0", "type ImageLoadMgr.imageProperties[0].inputTargetHeight 10000");
        Assert.Equal(new[] { "10000", "7500", "0.1", "0.2" }, Rows.SelectMany(r => new[] { r.inputTargetWidth.text, r.inputTargetHeight.text }));

        // Setting the text directly and then waiting lets validation run: the duplicate name turns
        // the row's active color to alertColor and disables Add.
        var field = Rows[1].inputTargetName;
        field.text = "Shelf_001";
        Type("wait 0.1");
        Assert.Equal(Commons.alertColor, field.GetComponent<ChangeGraphicColor>().active);
        Assert.False(Get<Button>(Loader, "buttonAdd").interactable);

        // With the clashing field focused, Rename reports the clash, resets that field to
        // ImageTarget_003 and clears the alert, so Add is enabled again.
        var output = Type("focus ImageLoadMgr.imageProperties[1].inputTargetName", "click ImageLoadMgr.buttonRename", "show ToastMessage");
        Assert.Contains("\"Target name must be unique!\"", output);
        Assert.Equal("ImageTarget_003", field.text);
        Assert.NotEqual(Commons.alertColor, field.GetComponent<ChangeGraphicColor>().active);
        Assert.True(Get<Button>(Loader, "buttonAdd").interactable);
    }

    [Fact]
    public void AddRefusesAnInvalidNameElseListsTheTargetsAndShowsTheFirst()
    {
        Load(busy, flat);
        // A name containing a space fails the name format. Add then shows NameFormatNotice, keeps
        // the dialog and its rows, and creates no target.
        Type("click ImageLoadMgr.buttonRename", "type ImageLoadMgr.inputRename my shelf", "click ImageLoadMgr.buttonRenameRename");
        Get<Button>(Loader, "buttonAdd").onClick.Invoke();
        var output = Type("show ToastMessage", "show ImageLoadMgr.dialogSetImageProperty");
        Assert.Contains(Commons.NameFormatNotice, output);
        Assert.Contains("ImageProperty(Clone)", output);
        Assert.Empty(Targets.imageTargets);

        // Distinct valid names let Add create the targets, enable training and show the first one
        // with its 10 x 7.5 size at position 1 of 2.
        output = Type("type ImageLoadMgr.imageProperties[0].inputTargetName Front", "type ImageLoadMgr.imageProperties[1].inputTargetName Back",
            "click ImageLoadMgr.buttonAdd", "show ImageTargetMgr");
        Assert.Equal(new[] { "Front", "Back" }, Names);
        Assert.True(Enabled("btnTraining"));
        Assert.Contains("rawimage\n    RawImage texture 160x120", output);
        Assert.Contains("inputField_FileName [busy]\n    inputField_TargetName [Front]\n    inputField_TargetWidth [10]\n    inputField_TargetHeight [7.5]", output);
        Assert.Contains("textTotalCount \"/2\"\n  inputNavigation [1]", output);
    }

    [Fact]
    public void ListSelectsByClickShiftSelectAllNavigationAndArrows()
    {
        Add(busy, flat, tall);
        string Shown() => Targets.selectedImageTarget?.fileName;

        // A plain click on the second item selects it and shows flat.
        Type("click ImageTargetMgr.targetItemLists[1].toggle");
        Assert.Equal("flat", Shown());
        // Shift-click adds the third item without dropping the second.
        Type("hold LeftShift", "click ImageTargetMgr.targetItemLists[2].toggle", "release LeftShift");
        Assert.Equal(new[] { false, true, true }, Targets.targetItemLists.Select(i => i.toggle.isOn));
        // Clicking the already selected third item leaves flat shown.
        Type("click ImageTargetMgr.targetItemLists[2].toggle");
        Assert.Equal("flat", Shown());
        Type("click ImageTargetMgr.btnEditSelectAll");
        Assert.All(Targets.targetItemLists, i => Assert.True(i.toggle.isOn));

        // inputNavigation counts from 1, so 3 shows tall.
        Type("type ImageTargetMgr.inputNavigation 3");
        Assert.Equal("tall", Shown());
        // From position 3, these arrows end on 1, and DownArrow then moves to 2. A position of 9
        // exceeds the count and is ignored, so flat stays shown.
        Type("focus ImageTargetMgr.inputNavigation", "key UpArrow", "key LeftArrow", "key LeftArrow");
        Assert.Equal("busy", Shown());
        Type("key DownArrow");
        Assert.Equal("flat", Shown());
        Type("type ImageTargetMgr.inputNavigation 9");
        Assert.Equal("flat", Shown());

        // With every target deleted, the no-image placeholder shows and nothing is selected. Arrow
        // keys on the empty list put no exception into the output.
        Type("click ImageTargetMgr.btnEditDeleteAll");
        Assert.True(Get<UnityEngine.GameObject>(Targets, "objectNoImage").activeSelf);
        Assert.Null(Shown());
        Assert.DoesNotContain("Exception", Type("focus ImageTargetMgr.inputNavigation", "key LeftArrow", "key RightArrow"));
    }

    [Fact]
    public void DeleteRemovesTheSelectedTargetsAndIsEnabledOnlyWithASelection()
    {
        Add(busy, flat, tall);
        // The first target starts out selected after Add, so shift-click on the third selects 1
        // and 3; deleting them leaves only ImageTarget_002.
        Type("hold LeftShift", "click ImageTargetMgr.targetItemLists[2].toggle", "release LeftShift", "click ImageTargetMgr.btnDelete");
        Assert.Equal(new[] { "ImageTarget_002" }, Names);
        // Clicking the only remaining item clears the selection, and both delete buttons turn off.
        Type("click ImageTargetMgr.targetItemLists[0].toggle");
        Assert.False(Enabled("btnDelete") || Enabled("btnEditDelete"));
        Type("click ImageTargetMgr.targetItemLists[0].toggle", "click ImageTargetMgr.btnEditSelectAll", "click ImageTargetMgr.btnEditDelete");
        Assert.Empty(Names);
        // An empty list also disables delete-all and training.
        Assert.False(Enabled("btnEditDeleteAll") || Enabled("btnTraining"));
    }

    [Fact]
    public void ChangeStoresNameAndSizeAndRefusesTakenOrInvalidNames()
    {
        Add(busy, flat);
        // The taken name and the badly formed name are each refused with their own toast, so the
        // name stays ImageTarget_001. A height of 15 on busy's 4:3 ratio stores a width of 20.
        var output = Type("type ImageTargetMgr.inputField_TargetName ImageTarget_002", "type ImageTargetMgr.inputField_TargetName bad-name",
            "type ImageTargetMgr.inputField_TargetHeight 15", "click ImageTargetMgr.buttonPropertyChange", "show ToastMessage");
        Assert.Contains("\"Target name must be unique!\"", output);
        Assert.Contains(Commons.NameFormatNotice, output);
        Assert.Contains("\"Target information has been changed\"", output);
        var info = Targets.imageTargets[0].targetInfo;
        Assert.Equal(("ImageTarget_001", 20f, 15f), (info.targetName, info.targetWidth, info.targetHeight));

        // A free, valid name is accepted for the first target, and the second keeps its name.
        Type("type ImageTargetMgr.inputField_TargetName Poster", "click ImageTargetMgr.buttonPropertyChange");
        Assert.Equal(new[] { "Poster", "ImageTarget_002" }, Names);
    }

    [Fact]
    public void PopupsShowThePictureAndTheTurnedHeatmapAndZoomWithinBounds()
    {
        Add(busy);
        // A wheel of 0.5 zooms the popup to 1.5; a wheel of 9 stops at the 2.4 limit.
        var output = Type("click ImageTargetMgr.popupRawimage", "wheel 0.5", "wait 1", "show PopupImageView");
        Assert.Contains("RawImage texture 160x120", output);
        var content = Find<PinchableScrollRect>().content;
        Assert.Equal(1.5f, content.localScale.x, 2);
        Type("wheel 9", "wait 1");
        Assert.Equal(2.4f, content.localScale.x, 2);

        // Before any training, the heatmap popup shows only a toast.
        output = Type("click ImageTargetMgr.popupHeatmap", "show ToastMessage");
        Assert.Contains("\"Not Selected Image Target\"", output);
        // After training, the popup shows the target's own heatmap texture. A quaternion x of
        // magnitude 1 is a half turn about the x axis, so the image appears flipped, and the zoom
        // is back at 1.
        Type("click ImageTargetMgr.btnTraining", "wait 0.1", "click ImageTrainingMgr.btnDone", "click ImageTargetMgr.popupHeatmap");
        var image = Find<PopupImageView>().transform.Find("viewObject/ScrollView/content/imageView/RawImage");
        Assert.Same(Targets.imageTargets[0].heatmap.heatmap, image.GetComponent<RawImage>().texture);
        Assert.Equal(1f, Math.Abs(image.rotation.x), 3);
        Assert.Equal(1f, content.localScale.x);
    }

    [Fact]
    public void TrainingScoresEachTargetAndCancelStopsBetweenTargets()
    {
        Add(busy, flat, tall);
        // Cancelling stops training after the first target: it has a heatmap and the second does
        // not, and showing the untrained second leaves the heatmap view without a texture.
        Type("click ImageTargetMgr.btnTraining", "click ImageTrainingMgr.btnCancel", "wait 0.1");
        Assert.NotNull(Targets.imageTargets[0].heatmap.heatmap);
        Assert.Null(Targets.imageTargets[1].heatmap.heatmap);
        Type("click ImageTargetMgr.btnEditSelectAll", "type ImageTargetMgr.inputNavigation 1", "type ImageTargetMgr.inputNavigation 2");
        Assert.Null(Get<AspectRatioImageView>(Targets, "heatmap").ratioTexture);

        // With tall's file deleted, a full run ends at 100% with two successes, one error and
        // cancel disabled.
        File.Delete(tall);
        var output = Type("click ImageTargetMgr.btnTraining", "wait 0.1", "show ImageTrainingMgr.panelTraining");
        Assert.Contains("progressText \"100%\"\n  btnRestart\n  btnCancel disabled\n  btnDone\n", output);
        Assert.Equal(2, output.Split('\n').Count(l => l.Trim() == "successImage"));
        Assert.Contains("errorImage", output);
        // The seeded noise scores 100, and the single-color picture scores 0.
        Assert.Equal(new[] { 100f, 0f }, Targets.imageTargets.Take(2).Select(t => t.heatmap.score));

        // Done returns to the target panel showing the first heatmap, its Good label, Load
        // disabled and Save enabled.
        output = Type("click ImageTrainingMgr.btnDone", "show ImageTargetMgr");
        Assert.Contains("heatmap\n    RawImage texture 160x120", output);
        Assert.Contains("textGood \"Good\"", output);
        Assert.Contains("btnLoad disabled", output);
        Assert.Contains("btnSave\n", output);
    }

    [Fact]
    public void ScoreBandsAreGoodFromEightyNoLabelFromFiftyElseBad()
    {
        // half.png has noise on its left half only, so with busy and flat there is one score in
        // each band.
        Add(busy, flat, Picture("half.png", 160, 160, (x, y) => x < 80 ? Noise() : Color.Gray));
        Type("click ImageTargetMgr.btnTraining", "wait 0.1", "click ImageTrainingMgr.btnDone");
        // In each dump the label is the first quoted string and the score the second, so
        // Split('"') places them at indexes 1 and 3.
        var bands = Enumerable.Range(1, 3).Select(i => Type("type ImageTargetMgr.inputNavigation " + i, "show ImageTargetMgr.scoreBarHeatmap"));
        // Only the scores 100, 0 and 50 are checked, giving Good, Bad and an empty label.
        Assert.Equal(new[] { ("100", "Good"), ("0", "Bad"), ("50", "") },
            bands.Select(s => (s.Split('"')[3], s.Split('"')[1])));
    }

    [Fact]
    public void SaveWritesEachTargetIntoTheFolderOrReportsAFailure()
    {
        Add(busy, flat);
        // The save dialog is dumped before the wait and reads 50% at that point, with two targets
        // to save.
        var output = Type("click ImageTargetMgr.btnTraining", "wait 0.1", "click ImageTrainingMgr.btnDone", "click ImageTargetMgr.btnSave", Dir, "show SaveDialog", "wait 0.1", "show ToastMessage");
        Assert.Contains("textPercent \"50%\"", output);
        Assert.Contains("\"Saving succeeded\"", output);
        Assert.Contains("OpenURL file:///" + Dir, output);
        // Sizes are written in metres by dividing by 100, so 10 and 7.5 become 0.1 and 0.075; the
        // score of 100 is written as 1.
        Assert.Equal("name ImageTarget_001\nsize 0.1 x 0.075 m\nimage 160 x 120 px\nscore 1\n", string.Join("\n", File.ReadAllLines(Path.Combine(Dir, "ImageTarget_001.txt")).Take(4)) + "\n");
        Assert.True(File.Exists(Path.Combine(Dir, "ImageTarget_002.txt")));

        // A folder that does not exist makes saving fail with a toast.
        output = Type("click ImageTargetMgr.btnSave", Path.Combine(Dir, "missing"), "wait 0.1", "show ToastMessage");
        Assert.Contains("\"Saving failed\"", output);

        // Two StartSaving calls in a row: cancelling runs only the second callback, so the new
        // start replaces the one pending.
        int first = 0, second = 0;
        Singleton<TrainerMgr>.Instance.saveDialog.StartSaving("Saving...", () => first++);
        Singleton<TrainerMgr>.Instance.saveDialog.StartSaving("Saving...", () => second++);
        Type("click SaveDialog.btnCancel");
        Assert.Equal((0, 1), (first, second));
    }
}
