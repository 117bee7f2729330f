/*
 * Runs the image-target editing screen: targets come in through the image loader, are shown as a
 * list of toggles, and each selection fills in the preview images, heat map and property panel.
 * The list is always rebuilt from imageTargets by UpdateImageTargetList, and ChangeImage is the
 * single path that moves the field index, ticks the list toggle and refreshes the panel. Toggle
 * listeners, the navigation field and the arrow keys all feed into ChangeImage, and
 * selectTargetLists records which list items are ticked for deletion. After DoneTraining, loading
 * and deleting are locked and only saving is offered, which runs each target through the trainer
 * and writes it out one per frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ImageTargetMgr : MonoBehaviour
{
    private static ImageTargetMgr _instance;

    /// <summary>
    /// Looked up in the scene on first use and cached; stays null if no instance exists.
    /// </summary>
    public static ImageTargetMgr Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<ImageTargetMgr>();
            }

            return _instance;
        }
    }

    public List<ImageTarget> imageTargets = new List<ImageTarget>();
    public List<ImageTargetListItem> targetItemLists = new List<ImageTargetListItem>();
    private List<ImageTargetListItem> selectTargetLists = new List<ImageTargetListItem>();

    public ImageTarget selectedImageTarget
    {
        get { return _selectedImageTarget; }
        // Once training is done the delete buttons are left as DoneTraining set them, so selecting
        // a target no longer enables them.
        set
        {
            if (!isTrainingDone)
            {
                if (value == null)
                {
                    btnDelete.GetComponent<SelectableUIController>().isInteractable = false;
                    btnEditDelete.GetComponent<SelectableUIController>().isInteractable = false;
                }
                else
                {
                    btnDelete.GetComponent<SelectableUIController>().isInteractable = true;
                    btnEditDelete.GetComponent<SelectableUIController>().isInteractable = true;
                }
            }

            _selectedImageTarget = value;
        }
    }
    [Header("Manager")]
    [SerializeField] private ImageLoadMgr imageLoadMgr;
    [SerializeField] private ImageTrainingMgr imageTrainMgr;
    private ImageTarget _selectedImageTarget;

    [Header("FileMenu")]
    [SerializeField] private Button btnFileNew;    
    [SerializeField] private Button btnFileLoad;
    [SerializeField] private Button btnFileQuit;

    [Header("EditMenu")]
    [SerializeField] private Button btnEditSelectAll;
    [SerializeField] private Button btnEditDelete;
    [SerializeField] private Button btnEditDeleteAll;

    [Header("Buttons")]
    [SerializeField] private Button btnLoad;
    [SerializeField] private Button btnTraining;
    [SerializeField] private Button btnSave;
    [SerializeField] private Button btnHome;

    [Header("Navigations")]
    [SerializeField] private TextMeshProUGUI textTotalCount;
    [SerializeField] private TMP_InputField inputNavigation;

    [Header("Images")]
    [SerializeField] private AspectRatioImageView rawimage;
    [SerializeField] private AspectRatioImageView heatmap;
    [SerializeField] private Button popupRawimage;
    [SerializeField] private Button popupHeatmap;
    [SerializeField] private GameObject scoreBarHeatmap;

    [Header("List")]
    [SerializeField] private Button btnDelete;
    [SerializeField] private GameObject groupList;
    [SerializeField] private GameObject objectNoImage;
    [SerializeField] private ImageTargetListItem prefabListItem;
    [Header("PropertyPanel")]
    [SerializeField] private GameObject labelSelectTarget;
    [SerializeField] private GameObject propertyContent;
    [SerializeField] private TMP_InputField inputField_FileName;
    [SerializeField] private TMP_InputField inputField_TargetName;
    [SerializeField] private TMP_InputField inputField_TargetWidth;
    [SerializeField] private TMP_InputField inputField_TargetHeight;
    [SerializeField] private Button buttonPropertyChange;
    [SerializeField] private SlicedFilledImage progressScore;
    [SerializeField] private TextMeshProUGUI textGood;
    [SerializeField] private Image imgGoodImoji;
    [SerializeField] private TextMeshProUGUI textScore;
    [SerializeField] private LayoutElement layoutElementScore;
    [SerializeField] private LayoutElement layoutElementEmpty;
    [SerializeField] private Color32 colorNormal;
    [SerializeField] private Color32 colorGood;
    [SerializeField] private Color32 colorBad;
    [SerializeField] private Sprite emojiGood;
    [SerializeField] private Sprite emojiBad;

    [Header("OutputPanel")]
    [SerializeField] private Button buttonFolder;

    /// <summary>
    /// Position of the shown target in imageTargets, which matches targetItemLists because the list
    /// is rebuilt in the same order.
    /// </summary>
    private int index;
    /// <summary>
    /// True only while Select All runs, so the toggle listener adds items without clearing the
    /// other selections.
    /// </summary>
    private bool selectAll;
    public bool isTrainingDone;

    private void Awake()
    {
        // Falls back to components on the same object when the references are not assigned in the
        // inspector.
        if (imageLoadMgr == null)
        {
            imageLoadMgr = GetComponent<ImageLoadMgr>();
        }

        if (imageTrainMgr == null)
        {
            imageTrainMgr = GetComponent<ImageTrainingMgr>();
        }

        UnityEngine.Events.UnityAction BtnClick = delegate ()
        {
            // The loader receives the current list and returns only new targets; they are
            // appended, training is enabled and the list is rebuilt with the first target shown.
            imageLoadMgr.LoadImageTarget(delegate (List<ImageTarget> images)
            {
                btnTraining.GetComponent<SelectableUIController>().isInteractable = true;
                imageTargets.AddRange(images);
                UpdateImageTargetList();
            }, imageTargets);
        };

        btnLoad.onClick.AddListener(BtnClick);
        btnFileLoad.onClick.AddListener(BtnClick);        

        btnDelete.onClick.AddListener(DeleteItem);
        btnEditDelete.onClick.AddListener(DeleteItem);

        btnEditSelectAll.onClick.AddListener(delegate ()
        {
            // Toggles that are already on raise no change event when set on again, so they are
            // added here by hand; toggles that were off add themselves through their listener
            // while selectAll is true.
            selectTargetLists.Clear();

            selectAll = true;
            foreach (var item in targetItemLists)
            {
                if (item.toggle.isOn) selectTargetLists.Add(item);
                item.toggle.isOn = true;
            }
            selectAll = false;
        });
        btnEditDeleteAll.onClick.AddListener(delegate ()
        {
            imageTargets.Clear();
            selectTargetLists.Clear();
            UpdateImageTargetList();
        });

        btnTraining.onClick.AddListener(TrainingImageTarget);
        btnSave.onClick.AddListener(SaveImageTarget);

        popupRawimage.onClick.AddListener(delegate ()
        {
            ShowPopupImage(selectedImageTarget?.rawimage);
        });

        popupHeatmap.onClick.AddListener(delegate ()
        {
            ShowPopupImage(selectedImageTarget?.heatmap?.heatmap, 1);
        });

        // Setting the text from ChangeImage also lands here, but the repeated call finds the
        // toggle already on and stops; with three targets "3" shows index 2 while "0" or "4" is
        // ignored.
        inputNavigation.onValueChanged.AddListener(delegate (string value)
        {
            if (int.TryParse(value, out int inputValue))
            {
                //Check range
                if (inputValue >= 1 && inputValue <= imageTargets.Count)
                {
                    ChangeImage(true, inputValue - 1);
                }
            }
        });

        buttonPropertyChange.onClick.AddListener(delegate ()
        {
            // A failed float parse still writes its out value, so a width or height that is not a
            // number is stored as 0.
            imageTargets[index].targetInfo.targetName = inputField_TargetName.text;
            float.TryParse(inputField_TargetWidth.text, out imageTargets[index].targetInfo.targetWidth);
            float.TryParse(inputField_TargetHeight.text, out imageTargets[index].targetInfo.targetHeight);
            ToastMessage.Instance.ShowMessage(MessageCategory.Success, "Target information has been changed");
            // The rebuild passes the edited index so the same target stays shown.
            UpdateImageTargetList(index);
        });

        btnHome.onClick.AddListener(ShowMessageWindow("Are you sure you want to go to Home?\nUpon cancellation, the progress data will be deleted.", delegate ()
        {            
            // Destroys this manager's own object through TrainerMgr before training is stopped.
            Destroy(Singleton<TrainerMgr>.Instance.imageTargetMgr.gameObject);
            Singleton<TrainerMgr>.Instance.StopTraining();
        }));

        btnFileNew.onClick.AddListener(ShowMessageWindow("Are you sure you want to new training?\nUpon cancellation, the progress data will be deleted.", delegate ()
        {
            Destroy(Singleton<TrainerMgr>.Instance.imageTargetMgr.gameObject);
            Singleton<TrainerMgr>.Instance.StopTraining();
            Singleton<TrainerMgr>.Instance.StartImageTraining();
        })); 

        btnFileQuit.onClick.AddListener(ShowMessageWindow("Are you sure you want to exit program?\nUpon cancellation, the progress data will be deleted.", delegate ()
        {            
            Application.Quit();
        }));

        buttonFolder.onClick.AddListener(delegate ()
        {
            Singleton<TrainerMgr>.Instance.SetSaveFolder(null);
        });
    }

    private void Start()
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(inputNavigation.transform.parent.GetComponent<RectTransform>());
    }

    /// <summary>
    /// Builds a click handler that asks for confirmation; only "Yes" runs the action, while "No"
    /// and "Cancel" just hide the window.
    /// </summary>
    private UnityEngine.Events.UnityAction ShowMessageWindow(string message, System.Action action)
    {
        return delegate()
        {
            Singleton<MessageWindow>.Instance.Show(message, Singleton<MessageWindow>.Instance.transform
            , "Yes", delegate ()
            {
                action();
            }
            , "No", () => Singleton<MessageWindow>.Instance.Hide()
            , "Cancel", () => Singleton<MessageWindow>.Instance.Hide());
        };
    }

    /// <summary>
    /// Type 1 is passed for heat maps; a null texture means nothing is selected or the target has
    /// no heat map yet, and yields an error toast.
    /// </summary>
    private void ShowPopupImage(Texture2D t2d, int type = 0)
    {
        if (t2d != null)
        {
            PopupImageView.Instance.ShowImage(t2d, type);
        }
        else
        {
            ToastMessage.Instance.ShowMessage(MessageCategory.Error, "Not Selected Image Target");
        }
    }

    /// <summary>
    /// With no ticked items the property panel and previews are cleared; otherwise the most
    /// recently ticked item is shown, using its sibling index under the list group as the target
    /// index.
    /// </summary>
    private void UnSelectTarget()
    {
        if (selectTargetLists.Count == 0)
        {
            inputNavigation.text = "";
            propertyContent.SetActive(false);
            labelSelectTarget.SetActive(true);
            selectedImageTarget = null;
            rawimage.ratioTexture = null;
            heatmap.ratioTexture = null;
            scoreBarHeatmap.SetActive(false);
        }
        else
        {
            ChangeImage(true, selectTargetLists[selectTargetLists.Count - 1].transform.GetSiblingIndex());
        }
    }

    /// <summary>
    /// Destroys every list item and recreates one per target, so toggles and selectTargetLists
    /// entries made before are no longer shown.
    /// </summary>
    private void UpdateImageTargetList(int selectedIndex = 0)
    {
        foreach (var item in targetItemLists)
        {
            Destroy(item.gameObject);
        }
        targetItemLists.Clear();

        if (imageTargets.Count != 0)
        {
            btnEditDeleteAll.GetComponent<SelectableUIController>().isInteractable = true;
            textTotalCount.text = "/" + imageTargets.Count.ToString();
            objectNoImage.SetActive(false);

            for (int i = 0; i < imageTargets.Count; i++)
            {
                // A per-iteration copy for the closure; capturing i directly would give every
                // listener the final loop value.
                int index = i;

                ImageTarget target = imageTargets[index];

                var item = Instantiate(prefabListItem, groupList.transform);
                item.SetImageTarget(target);
                item.toggle.onValueChanged.AddListener(delegate (bool isOn)
                {
                    if (isOn)
                    {
                        // Without Shift (and outside Select All) a click is a single selection:
                        // the other toggles are switched off, and each of them removes itself
                        // through its own listener.
                        if (!Input.GetKey(KeyCode.LeftShift) && !Input.GetKey(KeyCode.RightShift) && !selectAll)
                        {
                            selectTargetLists.Clear();
                            foreach (var other in targetItemLists)
                            {
                                if (other != item)
                                {
                                    other.toggle.isOn = false;
                                }
                            }
                        }

                        selectTargetLists.Add(item);
                        // When ChangeImage ticked this toggle itself, this call repeats with the
                        // same index and ends there, since the toggle is already on.
                        ChangeImage(true, index);
                    }
                    else
                    {
                        selectTargetLists.Remove(item);
                        UnSelectTarget();
                    }
                });
                targetItemLists.Add(item);
            }

            // Clamps a requested index past the end; with 5 targets and selectedIndex 7 the target
            // at index 4 is shown.
            int indexValid = Mathf.Min(imageTargets.Count - 1, selectedIndex);
            ChangeImage(true, indexValid);
        }
        else
        {
            // Unselecting while the list is empty clears the panel, because DeleteItem and Delete
            // All empty selectTargetLists before rebuilding.
            UnSelectTarget();
            objectNoImage.SetActive(true);
            btnEditDeleteAll.GetComponent<SelectableUIController>().isInteractable = false;
            btnTraining.GetComponent<SelectableUIController>().isInteractable = false;
        }
    }

    private void Update()
    {
        if (inputNavigation.isFocused && imageTargets.Count > 0)
        {
            if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.UpArrow))
            {
                // Arrow keys step only while the navigation field has focus and targets are listed,
                // and they stop at the first and last targets.
                if (index != 0)
                {
                    ChangeImage(false);
                }
            }
            else if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.DownArrow))
            {
                if (index != imageTargets.Count - 1)
                {
                    ChangeImage(true);
                }
            }
        }
    }

    private void TrainingImageTarget()
    {
        imageTrainMgr.StartTraining();
    }

    private void SaveImageTarget()
    {
        Singleton<TrainerMgr>.Instance.SetSaveFolder(delegate ()
        {
            StartCoroutine(Saving());
        });
    }

    /// <summary>
    /// Removes each ticked target from imageTargets, then rebuilds the list; the rebuild shows the
    /// first remaining target or the empty view.
    /// </summary>
    private void DeleteItem()
    {
        foreach (var item in selectTargetLists)
        {
            imageTargets.Remove(item.target);
            targetItemLists.Remove(item);
            Destroy(item.gameObject);
        }

        selectTargetLists.Clear();
        UpdateImageTargetList();
    }

    /// <summary>
    /// A coroutine so the save dialog can draw between targets: each target is passed through the
    /// trainer and then saved to the chosen folder, one per frame.
    /// </summary>
    IEnumerator Saving()
    {
        var isSaveSuccess = true;
        Singleton<TrainerMgr>.Instance.saveDialog.StartSaving("Saving...");
        yield return new WaitForEndOfFrame();
        foreach (var target in imageTargets)
        {
            imageTrainMgr.Training(target);
            // Success is the AND of all saves, so one failure gives the error toast; an empty list
            // counts as success.
            isSaveSuccess &= Cyvitra.LibraryInterface.SaveImage(Singleton<TrainerMgr>.Instance.folderPath);
            Singleton<TrainerMgr>.Instance.saveDialog.SetPercentage(1.0f / imageTargets.Count);
            yield return new WaitForEndOfFrame();
        }
        Singleton<TrainerMgr>.Instance.saveDialog.gameObject.SetActive(false);
        if (isSaveSuccess) {
            ToastMessage.Instance.ShowMessage(MessageCategory.Success, "Saving succeeded");
            OpenInFileBrowser.Open(Singleton<TrainerMgr>.Instance.folderPath);
        } else {
            ToastMessage.Instance.ShowMessage(MessageCategory.Error, "Saving failed");
        }
    }

    /// <summary>
    /// Locks every edit and load button, enables saving and shows the first target, whose panel now
    /// includes the heat map and score.
    /// </summary>
    public void DoneTraining()
    {
        btnLoad.GetComponent<SelectableUIController>().isInteractable = false;
        btnFileLoad.GetComponent<SelectableUIController>().isInteractable = false;
        btnDelete.GetComponent<SelectableUIController>().isInteractable = false;
        btnEditDelete.GetComponent<SelectableUIController>().isInteractable = false;
        btnEditDeleteAll.GetComponent<SelectableUIController>().isInteractable = false;
        btnEditSelectAll.GetComponent<SelectableUIController>().isInteractable = false;
        btnTraining.GetComponent<SelectableUIController>().isInteractable = false;
        isTrainingDone = true;
        btnSave.GetComponent<SelectableUIController>().isInteractable = true;
        ChangeImage(true, 0);
    }

    /// <summary>
    /// With n given it jumps straight to that index; otherwise it steps one forward or back from
    /// the current index.
    /// </summary>
    private void ChangeImage(bool isNext, int n = -1)
    {
        index = isNext ? index + 1 : index - 1;
        index = n != -1 ? n : index;

        // Ticking the toggle runs the list listener if it was off, which also clears the other
        // single selections.
        targetItemLists[index].toggle.isOn = true;
        inputNavigation.text = (index + 1).ToString();
        // Rebuilt right away so the navigation group resizes to fit the new number of digits.
        LayoutRebuilder.ForceRebuildLayoutImmediate(inputNavigation.transform.parent.GetComponent<RectTransform>());

        selectedImageTarget = imageTargets[index];
        rawimage.ratioTexture = selectedImageTarget.rawimage;

        // The bar and the heat map are cleared first so a target without a heat map doesn't keep the
        // previous target's.
        scoreBarHeatmap.SetActive(false);
        heatmap.ratioTexture = null;
        if (selectedImageTarget.heatmap != null && selectedImageTarget.heatmap.heatmap != null)
        {
            heatmap.ratioTexture = selectedImageTarget.heatmap.heatmap;
            scoreBarHeatmap.SetActive(true);
        }

        ChangeProperty(imageTargets[index]);
    }

    private void ChangeProperty(ImageTarget target)
    {
        // The old listeners are removed first so that filling in the fields below is not caught by
        // the ratio and name handlers of the previous target.
        SizeInputHelper.RemoveChangeAndEndListeners(inputField_TargetWidth, inputField_TargetHeight);
        NameInputHelper.RemoveTargetNameValidationListener(inputField_TargetName);

        propertyContent.SetActive(true);
        labelSelectTarget.SetActive(false);
        inputField_FileName.text = target.fileName;
        inputField_TargetName.text = target.targetInfo.targetName;
        inputField_TargetWidth.text = SizeInputHelper.GetPhysicalSizeFormat(target.targetInfo.targetWidth);
        inputField_TargetHeight.text = SizeInputHelper.GetPhysicalSizeFormat(target.targetInfo.targetHeight);

        // The stored width-to-height ratio is handed to the size helper; a 20 by 10 target passes
        // 2.
        SizeInputHelper.AddRatioListeners(inputField_TargetWidth, inputField_TargetHeight, target.targetInfo.targetWidth / target.targetInfo.targetHeight);
        // A name is valid while fewer than two targets use it if it is this target's own name, or
        // none otherwise; keeping "A" is allowed when only this target has it, but taking "B" from
        // another target is not.
        NameInputHelper.AddTargetNameValidationListener(inputField_TargetName
            , (name) => imageTargets.Count(img => name.Equals(img.targetInfo.targetName)) < (target.targetInfo.targetName.Equals(name) ? 2 : 1), target.targetInfo.targetName);

        if (target.heatmap != null && target.heatmap.heatmap != null)
        {
            // Score is on a 0 to 100 scale; 65.7 gives a fill of 0.657, flexible widths 65 and 35,
            // the text "65", and the normal colour with no label.
            progressScore.fillAmount = target.heatmap.score / 100.0f;
            layoutElementScore.flexibleWidth = (int)target.heatmap.score;
            layoutElementEmpty.flexibleWidth = 100 - (int)target.heatmap.score;
            textScore.text = ((int)target.heatmap.score).ToString();

            // 80 and above shows Good, 50 to below 80 shows no label, and anything under 50 shows
            // Bad.
            if (target.heatmap.score >= 80)
            {
                textGood.text = "Good";
                progressScore.color = colorGood;
                imgGoodImoji.sprite = emojiGood;
                imgGoodImoji.gameObject.SetActive(true);
            }
            else if (target.heatmap.score >= 50)
            {
                textGood.text = "";
                progressScore.color = colorNormal;
                imgGoodImoji.gameObject.SetActive(false);
            }
            else
            {
                textGood.text = "Bad";
                progressScore.color = colorBad;
                imgGoodImoji.sprite = emojiBad;
                imgGoodImoji.gameObject.SetActive(true);
            }
        }
        else
        {
            // Without a heat map only the texts and emoji are cleared; the bar fill and widths
            // keep their last values, while ChangeImage hides the bar.
            textScore.text = "";
            textGood.text = "";
            imgGoodImoji.gameObject.SetActive(false);
        }
    }
}
