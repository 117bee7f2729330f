/*
 * Runs the image target import. LoadImageTarget stores the caller's callback and current targets,
 * clears the previous pick and opens an async file picker whose result goes to the Load coroutine.
 * Load reads each chosen file into a texture, refuses files already loaded, and adds one
 * ImageProperty row per accepted file with a proposed unused name. Rows in imageProperties and
 * entries in loadImageTargets are added and removed together, so index j in one matches index j in
 * the other. Add copies each row's name and size into its target, checks the names and passes the
 * list to the callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine.UI;
using SFB;
using System;
using System.Linq;
using System.Collections;

public class ImageLoadMgr : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the latest instance; ImageProperty rows call it to count name clashes.
    /// </summary>
    public static ImageLoadMgr instance;

    /// <summary>
    /// Replaced on every LoadImageTarget call and invoked only when every name passes the check in
    /// AddImagetarget.
    /// </summary>
    System.Action<List<ImageTarget>> callback;

    static ExtensionFilter ImageFilter = new ExtensionFilter("Image", new string[] { "png", "jpg", "jpeg", "bmp" });
    /// <summary>
    /// Targets accepted from the current pick, in the same order as the rows in imageProperties;
    /// AddImagetarget depends on that pairing.
    /// </summary>
    List<ImageTarget> loadImageTargets = new List<ImageTarget>();
    List<ImageTarget> existingTargets; // Required to check if image is already loaded

    /// <summary>
    /// Also searched by NameCountInLoaderList, so every row's current name counts as taken.
    /// </summary>
    List<ImageProperty> imageProperties = new List<ImageProperty>();

    /// <summary>
    /// Removes control characters, which no path holds, from the chosen paths. Other letters, such as
    /// "é", are kept, so the path still names the chosen file.
    /// </summary>
    System.Text.RegularExpressions.Regex illegalPathChecker = new System.Text.RegularExpressions.Regex("\\p{Cc}+");

    [SerializeField] private TextMeshProUGUI labelLoaded;

    [SerializeField] private GameObject dialogSetImageProperty;
    [SerializeField] private Transform contentParent;
    [SerializeField] private Button buttonClose;
    [SerializeField] private Button buttonCancel;
    [SerializeField] private Button buttonAdd;

    [SerializeField] private Button buttonRename;

    [SerializeField] private ImageProperty prefabImageProperty;

    /// <summary>
    /// Prefix for proposed names; starts as the default image target name and is replaced by the
    /// rename dialog.
    /// </summary>
    string naming = Commons.ImageTargetDefaultName;

    [Header("Rename")]
    [SerializeField] private GameObject dialogRename;
    [SerializeField] private TMP_InputField inputRename;
    [SerializeField] private Button buttonRenameCancel;
    [SerializeField] private Button buttonRenameRename;
    [SerializeField] private Button buttonRenameClose;

    void Awake()
    {
        instance = this;
        buttonClose.onClick.AddListener(() => dialogSetImageProperty.SetActive(false));
        buttonCancel.onClick.AddListener(() => dialogSetImageProperty.SetActive(false));
        buttonAdd.onClick.AddListener(AddImagetarget);

        buttonRename.onClick.AddListener(() => { inputRename.text = naming; dialogRename.SetActive(true); });

        buttonRenameCancel.onClick.AddListener(() => dialogRename.SetActive(false));
        buttonRenameClose.onClick.AddListener(() => dialogRename.SetActive(false));
        buttonRenameRename.onClick.AddListener(() =>
        {
            naming = inputRename.text;

            // All names are blanked first so old names don't count as taken. With prefix "Cat" and
            // three rows, the second loop gives Cat_001, Cat_002 and Cat_003; if an existing
            // target already holds Cat_002, the rows get Cat_001, Cat_003 and Cat_004.
            for (int j = 0; j < imageProperties.Count; j++)
            {
                imageProperties[j].inputTargetName.text = "";
            }

            for (int j = 0; j < imageProperties.Count; j++)
            {
                imageProperties[j].inputTargetName.text = GetNextNameForGeneratorList(j + 1);
            }

            dialogRename.SetActive(false);
        });
    }

    /// <summary>
    /// Destroys every row under contentParent, inactive ones included, and frees the textures of
    /// loaded targets not found in existingTargets. Except compares by reference, and
    /// existingTargets must already be set because it is read here.
    /// </summary>
    public void Init()
    {
        foreach (ImageProperty imageProperty in contentParent.GetComponentsInChildren<ImageProperty>(true))
        {
            Destroy(imageProperty.gameObject);
        }

        imageProperties.Clear();
        // The textures of an earlier pick that was not added are no longer shown anywhere.
        foreach (ImageTarget target in loadImageTargets.Except(existingTargets))
        {
            Destroy(target.rawimage);
        }
        loadImageTargets.Clear();
    }

    /// <summary>
    /// existingTargets is stored before Init, which reads it; it is later used to refuse files
    /// already loaded and to skip names those targets hold.
    /// </summary>
    public void LoadImageTarget(Action<List<ImageTarget>> successCallback, List<ImageTarget> existingTargets)
    {
        this.existingTargets = existingTargets;
        callback = successCallback;
        Init();
        StandaloneFileBrowser.OpenFilePanelAsync("Select Image Target", null, new ExtensionFilter[] { ImageFilter }, true, (string[] arrayPath) => { StartCoroutine(Load(arrayPath)); });
    }

    /// <summary>
    /// The finally block hides the loading indicator on every exit, including the early yield
    /// break.
    /// </summary>
    private IEnumerator Load(string[] arrayPath)
    {
        try
        {
            // A cancelled picker gives no paths or one empty path; nothing loads and the dialog
            // stays closed.
            if (arrayPath.Length == 0 || arrayPath[0].Length == 0)
            {
                yield break;
            }

            ShowLoadingUI(true);
            for (int i = 0; i < arrayPath.Length; i++)
            {
                // Checked before the file is read, so a refused picture loads no texture.
                if (Util.CheckKorean(Path.GetFileNameWithoutExtension(arrayPath[i])))
                {
                    ToastMessage.Instance.ShowMessage(MessageCategory.Error, "Cannot load if the file name is Korean.", 3f, "", "", null);
                    continue;
                }

                // The cleaned path is the one that is stored, read from disk and compared with
                // existing targets.
                string path = illegalPathChecker.Replace(arrayPath[i], string.Empty);
                // The extension is kept without its dot and in upper case, so "photo.jpg" gives
                // "JPG"; the texture is read here, before the duplicate check.
                var newTarget = new ImageTarget()
                {
                    filePath = path,
                    fileName = Path.GetFileNameWithoutExtension(path),
                    fileExtension = Path.GetExtension(path).Substring(1).ToUpper(),
                    rawimage = SystemIOFileLoad(path),
                    heatmap = new Heatmap()
                };

                // Load only non-existing files
                var allowedToAdd = true;
                // A file counts as already loaded only when its path equals an existing target's
                // path character for character.
                foreach (ImageTarget it in existingTargets)
                {
                    if (it.filePath == newTarget.filePath)
                    {
                        allowedToAdd = false;
                    }
                }
                if (!allowedToAdd)
                {
                    ToastMessage.Instance.ShowMessage(MessageCategory.Error, "Image \"" + Path.GetFileName(newTarget.filePath) + "\" already loaded.", 5f, "", "", null);
                    // Nothing else refers to the refused texture, so it is destroyed here.
                    Destroy(newTarget.rawimage);
                    continue;
                }
                loadImageTargets.Add(newTarget);

                ImageProperty newProperty = Instantiate(prefabImageProperty, contentParent);
                // The delete action removes the target and its row from both lists and destroys
                // the texture and row object, keeping the lists aligned.
                newProperty.SetImageProperty(newTarget, () =>
                {
                    loadImageTargets.Remove(newTarget);
                    Destroy(newTarget.rawimage);
                    imageProperties.Remove(newProperty);
                    Destroy(newProperty.gameObject);
                }, GetNextNameForGeneratorList(1));
                imageProperties.Add(newProperty);
                // prevent chilling
                if (arrayPath.Length > 3) yield return null;
            }
            // The dialog opens only when at least one file was accepted.
            dialogSetImageProperty.SetActive(loadImageTargets.Count > 0);
            LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)labelLoaded.transform.parent);
            labelLoaded.text = "<color=#A5CDFF>" + loadImageTargets.Count + " <color=white>images loaded";
        }
        finally
        {
            ShowLoadingUI(false);
        }
    }

    /// <summary>
    /// Shows or hides the first child named LoadingObject under PopupUI, inactive ones included; if
    /// there is none, nothing changes.
    /// </summary>
    private void ShowLoadingUI(bool enabled)
    {
        GameObject loadingObject = null;
        foreach (Transform transform in GameObject.Find("PopupUI").GetComponentsInChildren<Transform>(true))
        {
            if (transform.name == "LoadingObject")
            {
                loadingObject = transform.gameObject;
                break;
            }
        }
        if (loadingObject == null)
        {
            return;
        }
        loadingObject.SetActive(enabled);
    }

    private string GetFormatedImageName(int index)
    {
        return Commons.GetFormatedTargetName(naming, index);
    }

    /// <summary>
    /// Counts up from startIndex until the name is free: with ImageTarget_001 and ImageTarget_002
    /// taken, a start of 1 returns ImageTarget_003.
    /// </summary>
    private string GetNextNameForGeneratorList(int startIndex)
    {
        string proposedName = GetFormatedImageName(startIndex);
        while (NameCount(proposedName) > 0)
        {
            startIndex++;
            proposedName = GetFormatedImageName(startIndex);
        }
        return proposedName;
    }

    /// <summary>
    /// Counts rows and existing targets using this exact, case-sensitive name. A row that checks
    /// its own text is already in the list, so a result of 1 means only that row uses it.
    /// </summary>
    public int NameCount(string name)
    {
        return NameCountInLoaderList(name) + NameCountInExistingList(name);
    }

    // Check if name is already used in the Loader List.
    private int NameCountInLoaderList(string proposedName)
    {
        if (imageProperties == null)
        {
            return 0;
        }

        return imageProperties.Count((img) =>
        {
            return proposedName.Equals(img.inputTargetName.text);
        });
    }

    // Check if name is already used in the loaded targets.
    private int NameCountInExistingList(string proposedName)
    {
        return existingTargets.Count((target) =>
        {
            return proposedName.Equals(target.targetInfo.targetName);
        });
    }

    /// <summary>
    /// Each row's fields go into a new TargetInfo on the target at the same index; an empty width
    /// or height becomes 0.
    /// </summary>
    private void AddImagetarget()
    {
        for (int j = 0; j < imageProperties.Count; j++)
        {
            loadImageTargets[j].targetInfo = new TargetInfo();
            loadImageTargets[j].targetInfo.targetName = imageProperties[j].inputTargetName.text;
            string targetWidth = imageProperties[j].inputTargetWidth.text;
            string targetHeight = imageProperties[j].inputTargetHeight.text;
            loadImageTargets[j].targetInfo.targetWidth = !string.IsNullOrEmpty(targetWidth) ? float.Parse(targetWidth) : 0f;
            loadImageTargets[j].targetInfo.targetHeight = !string.IsNullOrEmpty(targetHeight) ? float.Parse(targetHeight) : 0f;
        }

        // Names are checked after all are copied; the first bad name shows its error and returns,
        // leaving the dialog open and the callback uncalled.
        foreach (ImageTarget target in loadImageTargets)
        {
            string error = Util.CheckTargetName(target.targetInfo.targetName);
            if (error != null)
            {
                ToastMessage.Instance.ShowMessage(MessageCategory.Error, error, 3f, "", "", null);
                return;
            }
        }
        dialogSetImageProperty.SetActive(false);
        // The callback gets loadImageTargets itself, which the next Init clears, so a receiver
        // that keeps it past this call must copy its entries.
        callback?.Invoke(loadImageTargets);
    }

    /// <summary>
    /// Reads the whole file and lets LoadImage decode it and set the texture's size; an empty file
    /// is left undecoded.
    /// </summary>
    private Texture2D SystemIOFileLoad(string path)
    {
        Texture2D texture = new Texture2D(0, 0);

        byte[] bytes = File.ReadAllBytes(path);
        if (bytes.Length > 0)
        {
            texture.LoadImage(bytes);
        }

        // Support wraping texture over object
        // Wrap Mode : Repeat
        texture.wrapMode = TextureWrapMode.Repeat;

        return texture;
    }
}
