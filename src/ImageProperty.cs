/*
 * Fills one row of the image import dialog from an ImageTarget: file details, a preview, the
 * proposed name, and width and height in the picture's aspect ratio. The two size fields are then
 * linked so editing one updates the other, and the name field is checked against ImageLoadMgr's
 * name count.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ImageProperty : MonoBehaviour
{
    private float aspectRatio = 1;
    private float initialWidth = Commons.ImageTargetDefaultWidth;

    [SerializeField] private TextMeshProUGUI fileExtension;
    [SerializeField] private TextMeshProUGUI fileName;
    [SerializeField] private TextMeshProUGUI fileSize;
    [SerializeField] private AspectRatioImageView rawimage;

    public TMP_InputField inputTargetName;
    public TMP_InputField inputTargetWidth;
    public TMP_InputField inputTargetHeight;
    [SerializeField] private Button buttonDelete;

    /// <summary>
    /// action runs when the delete button is clicked; a null image logs an error and leaves the row
    /// unset.
    /// </summary>
    public void SetImageProperty(ImageTarget image, System.Action action, string name)
    {
        if (image == null)
        {
            Debug.LogError("Given image is null");
            return;
        }
        fileExtension.text = image.fileExtension;
        fileName.text = image.fileName;
        inputTargetName.text = name;
        NameInputHelper.AddTargetNameValidationListener(inputTargetName, delegate (string text)
        {
            // The row's own name is counted too, so one use is allowed.
            return ImageLoadMgr.instance.NameCount(text) <= 1;
        }, "");
        fileSize.text = image.rawimage.width + " px  x  " + image.rawimage.height + " px";
        rawimage.ratioTexture = image.rawimage;
        buttonDelete.onClick.AddListener(delegate
        {
            action();
        });

        // A 1920 x 1080 picture gives a ratio of about 1.78, so the default width of 10 gives a
        // height of about 5.63; when both sides are 0 the ratio stays 1.
        if (image.rawimage.width != 0 || image.rawimage.height != 0) aspectRatio = (float)image.rawimage.width / (float)image.rawimage.height;
        inputTargetWidth.text = SizeInputHelper.GetPhysicalSizeFormat(initialWidth);
        inputTargetHeight.text = SizeInputHelper.GetPhysicalSizeFormat((initialWidth / aspectRatio));

        SizeInputHelper.AddRatioListeners(inputTargetWidth, inputTargetHeight, aspectRatio);
    }
}
