/*
 * Runs the QR-target editing screen: it keeps the list of generated QR targets, builds one toggle
 * row per target, shows the chosen target's image and properties, and handles generating, editing,
 * deleting, saving and printing. Awake wires every button once. After any change to qrTargets,
 * SetQRTarget rebuilds the rows from that list, then ChangeQRTarget or UnSelectTarget refreshes
 * the preview and the property panel. The fields index, selectedItem, selectTargetLists and the
 * selectAll flag hold the selection state shared by all of these, and row order must match
 * qrTargets order because positions are used as indexes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;


public class QRTargetMgr : MonoBehaviour
{
    private static QRTargetMgr _instance;
    public static QRTargetMgr Instance
    {
        get
        {
            // Found lazily on first access with FindObjectOfType and cached, so a scene without a
            // QRTargetMgr yields null.
            if (_instance == null)
            {
                _instance = FindObjectOfType<QRTargetMgr>();
            }
            return _instance;
        }
    }

    public List<QRTarget> qrTargets = new List<QRTarget>();

    /// <summary>
    /// One row per entry of qrTargets, in the same order, rebuilt by SetQRTarget.
    /// </summary>
    public List<QRListItem> targetItemLists = new List<QRListItem>();

    /// <summary>
    /// Rows currently toggled on, in the order they were switched on; its last entry is the
    /// fallback shown when another row is switched off.
    /// </summary>
    public List<QRListItem> selectTargetLists = new List<QRListItem>();

    private QRTarget _selectedQRTarget;
    public QRTarget selectedQRTarget
    {
        get { return _selectedQRTarget; }
        set
        {
            // Both delete buttons are enabled only while a target is selected.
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

            _selectedQRTarget = value;
        }
    }

    private QRListItem selectedItem;

    #region INSPECTOR

    [Header("FileMenu")]
    [SerializeField] Button btnFileNew;
    [SerializeField] Button btnFileGenerate;
    [SerializeField] Button btnFileQuit;

    [Header("EditMenu")]
    [SerializeField] Button btnEditSelectAll;
    [SerializeField] Button btnEditDelete;
    [SerializeField] Button btnEditDeleteAll;

    [Header("Images")]
    [SerializeField] RawImage qrImage;
    [SerializeField] Button popupQRImage;

    [Header("Manager")]
    [SerializeField] QRGenerateMgr qrGenerateMgr;
    [SerializeField] QRPrintMgr qrPrintMgr;

    [Header("Buttons")]
    [SerializeField] Button btnHome;
    [SerializeField] Button btnPrint;
    [SerializeField] Button btnSave;
    [SerializeField] Button btnSaveImage;
    [SerializeField] Button btnGenerate;

    [Header("List")]
    [SerializeField] Button btnDelete;
    [SerializeField] GameObject groupList;
    [SerializeField] GameObject objectNoQR;
    [SerializeField] QRListItem prefabListItem;

    [Header("PropertyPanel")]
    [SerializeField] GameObject labelSelectTarget;
    [SerializeField] GameObject propertyContent;
    [SerializeField] TMP_InputField inputField_TargetName;
    [SerializeField] TMP_InputField inputField_TargetWidth;
    [SerializeField] TMP_InputField inputField_TargetHeight;
    [SerializeField] Button buttonPropertyChange;

    [Header("OutputPanel")]
    [SerializeField] Button buttonFolder;

    #endregion INSPECTOR

    /// <summary>
    /// Position in qrTargets of the target shown in the property panel; the property-change button
    /// writes back to this position.
    /// </summary>
    int index = 0;
    /// <summary>
    /// Set only while select-all runs, so row toggle listeners don't clear the other rows.
    /// </summary>
    bool selectAll;

    private void Awake()
    {
        btnPrint.onClick.AddListener(PrintTarget);
        btnGenerate.onClick.AddListener(GenerateTarget);
        btnSave.onClick.AddListener(SaveQRTarget);
        btnSaveImage.onClick.AddListener(SaveQRImage);
        btnFileGenerate.onClick.AddListener(GenerateTarget);
        btnDelete.onClick.AddListener(DeleteItem);
        btnEditDelete.onClick.AddListener(DeleteItem);
        btnEditSelectAll.onClick.AddListener(() =>
        {
            // A row that is already on gets no value-change event when set on again, so it is
            // added here; rows that were off add themselves through their own listener. Each row
            // ends up in the list once.
            selectTargetLists.Clear();

            selectAll = true;
            foreach (var targetItem in targetItemLists)
            {
                if (targetItem.toggle.isOn) selectTargetLists.Add(targetItem);
                targetItem.toggle.isOn = true;
            }
            selectAll = false;
        });

        btnEditDeleteAll.onClick.AddListener(() =>
        {
            // The selection is cleared first so that SetQRTarget, finding no targets, hides the
            // property panel.
            qrTargets.Clear();
            selectTargetLists.Clear();
            SetQRTarget();
        });
        btnHome.onClick.AddListener(() =>
        {
            Singleton<MessageWindow>.Instance.Show("Are you sure you want to go to Home?\nUpon cancellation, the progress data will be deleted.",
                Singleton<MessageWindow>.Instance.transform,
                "Yes", () =>
                {
                    // Destroys the manager's own GameObject before training stops; No and Cancel
                    // only hide the window.
                    Destroy(Singleton<TrainerMgr>.Instance.qrTargetMgr.gameObject);
                    Singleton<TrainerMgr>.Instance.StopTraining();
                },
                "No", () =>
                {
                    Singleton<MessageWindow>.Instance.Hide();
                },
                "Cancel", () =>
                {
                    Singleton<MessageWindow>.Instance.Hide();
                });
        });
        buttonPropertyChange.onClick.AddListener(() =>
        {
            string message = Util.CheckTargetName(inputField_TargetName.text);
            if (message != null)
            {
                ToastMessage.Instance.ShowMessage(MessageCategory.Error, message);
                return;
            }
            else
            {
                // Writes into the target at the stored index. float.TryParse leaves 0 in the field
                // when the text does not parse.
                qrTargets[index].targetInfo.targetName = inputField_TargetName.text;
                float.TryParse(inputField_TargetWidth.text, out qrTargets[index].targetInfo.targetWidth);
                float.TryParse(inputField_TargetHeight.text, out qrTargets[index].targetInfo.targetHeight);
                // The QR image is regenerated from the edited info, then the list is rebuilt and
                // the same position reselected so the row and preview match the new values.
                qrTargets[index].qrcode = qrGenerateMgr.GenerateQR(qrTargets[index]);
                SetQRTarget();
                ChangeQRTarget(index);
                ToastMessage.Instance.ShowMessage(MessageCategory.Success, "Target information has been changed");
            }
        });
        this.btnFileNew.onClick.AddListener(() =>
        {
            Singleton<MessageWindow>.Instance.Show("Are you sure you want to start a new training?\nUpon cancellation, the progress data will be deleted.",
                Singleton<MessageWindow>.Instance.transform,
                "Yes", () =>
                {
                    // Same teardown as Home, followed by a fresh QR training start.
                    Destroy(Singleton<TrainerMgr>.Instance.qrTargetMgr.gameObject);
                    Singleton<TrainerMgr>.Instance.StopTraining();
                    Singleton<TrainerMgr>.Instance.StartQRTraining();
                },
                "No", () =>
                {
                    Singleton<MessageWindow>.Instance.Hide();
                    
                },
                "Cancel", () =>
                {
                    Singleton<MessageWindow>.Instance.Hide();
                });
        });
        this.btnFileQuit.onClick.AddListener(()=>
        {
            Singleton<MessageWindow>.Instance.Show("Are you sure you want to exit program?\nUpon cancellation, the progress data will be deleted.",
                Singleton<MessageWindow>.Instance.transform,
                "Yes", () =>
                {
                    Application.Quit();
                },
                "No", () =>
                {
                    Singleton<MessageWindow>.Instance.Hide();
                },
                "Cancel", () =>
                {
                    Singleton<MessageWindow>.Instance.Hide();
                });
        });
        popupQRImage.onClick.AddListener(() =>
        {
            // The preview texture is flipped before it is shown; with no texture the popup gets
            // null and shows an error toast.
            ShowPopupImage(qrImage.texture == null ? null : Singleton<TrainerMgr>.Instance.FlipTexture(qrImage.texture as Texture2D, true));
        });
        buttonFolder.onClick.AddListener(() =>
        {
            Singleton<TrainerMgr>.Instance.SetSaveFolder(null);
        });

        // Width and height inputs are tied together by the helper with a ratio of 1.0f.
        SizeInputHelper.AddRatioListeners(inputField_TargetWidth, inputField_TargetHeight, 1.0f);
    }

    // QR코드 팝업창에 이미지 픽스 및 넣는 코드
    private void ShowPopupImage(Texture2D t2d)
    {
        if (t2d != null)
        {
            PopupImageView.Instance.ShowImage(t2d, 2);
        }
        else
        {
            ToastMessage.Instance.ShowMessage(MessageCategory.Error, "No QR code selected");
        }
    }

    void GenerateTarget()
    {
        // Existing names are passed to the generator; the callback appends the new targets,
        // enables saving and printing, rebuilds the list and selects the first target in the list.
        List<string> beforeNames = new List<string>();
        foreach (var qrTarget in qrTargets)
        {
            beforeNames.Add(qrTarget.targetInfo.targetName);
        }
        qrGenerateMgr.StartGenerate(addQRTargets =>
        {
            qrTargets.AddRange(addQRTargets);
            btnSave.GetComponent<SelectableUIController>().isInteractable = true;
            btnSaveImage.GetComponent<SelectableUIController>().isInteractable = true;
            btnPrint.GetComponent<SelectableUIController>().isInteractable = true;
            SetQRTarget();
            ChangeQRTarget(0);
        }, beforeNames);
    }

    void SetQRTarget()
    {
        // Every old row is destroyed before rebuilding, since listeners capture the old positions.
        foreach (var item in targetItemLists)
        {
            Destroy(item.gameObject);
        }
        targetItemLists.Clear();

        // With no targets the panel is cleared, the empty-list placeholder shown and Delete All
        // disabled.
        if (qrTargets.Count == 0)
        {
            UnSelectTarget();
            objectNoQR.SetActive(true);
            btnEditDeleteAll.GetComponent<SelectableUIController>().isInteractable = false;
        }
        else
        {
            btnEditDeleteAll.GetComponent<SelectableUIController>().isInteractable = true;
            objectNoQR.SetActive(false);
            for (var i = 0; i < qrTargets.Count; i++)
            {
                // A per-iteration copy, so each listener captures its own position rather than the
                // shared loop variable.
                var index = i;
                var target = qrTargets[index];
                QRListItem item = Instantiate(prefabListItem, groupList.transform);
                item.SetQRTarget(target);

                item.toggle.onValueChanged.AddListener(isOn =>
                {
                    if (isOn)
                    {
                        // A plain click with neither Control key held and outside select-all makes
                        // this the only selection: switching the other rows off runs their
                        // listeners, which remove them and unselect, and the Add and
                        // ChangeQRTarget after this block then show this row.
                        if (!Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.RightControl) && !selectAll)
                        {
                            selectTargetLists.Clear();

                            foreach (var targetItem in targetItemLists)
                            {
                                if (targetItem != item)
                                {
                                    targetItem.toggle.isOn = false;
                                }
                            }
                        }

                        selectTargetLists.Add(item);
                        ChangeQRTarget(index);
                    }
                    else
                    {
                        // When a row is switched off the preview falls back to the last
                        // still-selected row, or is cleared if none remain.
                        selectTargetLists.Remove(item);
                        UnSelectTarget();
                    }
                });

                targetItemLists.Add(item);
            }
        }
    }

    void ChangeQRTarget(int i)
    {
        // Setting a row on whose toggle was off runs that row's listener, which calls back here
        // with the same position.
        index = i;
        if (targetItemLists.Count > index)
        {
            selectedItem = targetItemLists[index];
            selectedItem.toggle.isOn = true;
        }
        // Both bounds checks let a stale position leave the view unchanged instead of throwing.
        if (qrTargets.Count > index)
        {
            selectedQRTarget = qrTargets[index];
            qrImage.texture = selectedQRTarget.qrcode;
            qrImage.color = Color.white;
            ChangeProperty(selectedQRTarget);
        }
    }

    void UnSelectTarget()
    {
        if (selectTargetLists.Count == 0)
        {
            propertyContent.SetActive(false);
            labelSelectTarget.SetActive(true);
            selectedQRTarget = null;
            selectedItem = null;

            qrImage.texture = null;
            qrImage.color = Color.black;
        }
        else
        {
            // The row's sibling index under the list is used as a qrTargets position, which holds
            // only while row order matches qrTargets order.
            ChangeQRTarget(selectTargetLists[selectTargetLists.Count - 1].transform.GetSiblingIndex());
        }
    }

    void DeleteItem()
    {
        // Each selected row's target is removed from the data, then the row is destroyed.
        foreach (var item in selectTargetLists)
        {
            qrTargets.Remove(item.target);
            targetItemLists.Remove(item);
            Destroy(item.gameObject);
        }

        // The list is rebuilt and, with the selection now empty, UnSelectTarget clears the preview
        // and property panel.
        selectTargetLists.Clear();
        SetQRTarget();
        UnSelectTarget();
    }

    void ChangeProperty(QRTarget target)
    {
        // The old name validator is removed before the text is set so that loading a target's name
        // is not checked against the previous target.
        NameInputHelper.RemoveTargetNameValidationListener(inputField_TargetName);
        propertyContent.SetActive(true);
        labelSelectTarget.SetActive(false);
        inputField_TargetName.text = target.targetInfo.targetName;
        inputField_TargetWidth.text = SizeInputHelper.GetPhysicalSizeFormat(target.targetInfo.targetWidth);
        inputField_TargetHeight.text = SizeInputHelper.GetPhysicalSizeFormat(target.targetInfo.targetHeight);
        NameInputHelper.AddTargetNameValidationListener(inputField_TargetName, name =>
        {
            // A name is valid when fewer targets than allowed already use it: 2 if it is this
            // target's own name, else 1. Editing target A, typing A gives one match, 1 < 2, valid;
            // typing B while another target is named B gives 1 < 1, invalid.
            return qrTargets.Count(qr => name.Equals(qr.targetInfo.targetName)) < (target.targetInfo.targetName.Equals(name) ? 2 : 1);
        }, target.targetInfo.targetName);
    }

    void SaveQRTarget()
    {
        // Saving starts only after a save folder is chosen.
        Singleton<TrainerMgr>.Instance.SetSaveFolder(() => {StartCoroutine(Saving());});
    }

    IEnumerator Saving()
    {
        bool saveSuccess = true;
        Singleton<TrainerMgr>.Instance.saveDialog.StartSaving("Saving...", () => { });
        // Each end-of-frame wait lets the save dialog redraw between targets.
        yield return new WaitForEndOfFrame();
        foreach (var qr in qrTargets)
        {
            // Each target's QR is generated before SaveQRCode is called with only the folder path.
            qrGenerateMgr.GenerateQR(qr);
            // Results are combined with AND, so one failure marks the whole save as failed while
            // the remaining targets are still processed.
            saveSuccess &= Cyvitra.LibraryInterface.SaveQRCode(Singleton<TrainerMgr>.Instance.folderPath);
            Singleton<TrainerMgr>.Instance.saveDialog.SetPercentage(1f / qrTargets.Count);
            yield return new WaitForEndOfFrame();
        }
        Singleton<TrainerMgr>.Instance.saveDialog.gameObject.SetActive(false);

        if (saveSuccess)
        {
            ToastMessage.Instance.ShowMessage(MessageCategory.Success, "Saving succeed");
            OpenInFileBrowser.Open(Singleton<TrainerMgr>.Instance.folderPath);
        }
        else
        {
            ToastMessage.Instance.ShowMessage(MessageCategory.Error, "Saving failed");
        }
    }

    void PrintTarget()
    {
        qrPrintMgr.ShowPrintDialog();
    }

    void SaveQRImage()
    {
        Singleton<TrainerMgr>.Instance.SetSaveFolder(() =>
        {
            foreach (var qr in qrTargets)
            {
                // Each code is flipped and written as a PNG named after its target;
                // File.WriteAllBytes overwrites an existing file of the same name.
                byte[] bytes = Singleton<TrainerMgr>.Instance.FlipTexture(qr.qrcode, true).EncodeToPNG();
                File.WriteAllBytes($"{Singleton<TrainerMgr>.Instance.folderPath}{Path.DirectorySeparatorChar}{qr.targetInfo.targetName}.png", bytes);
            }
            ToastMessage.Instance.ShowMessage(MessageCategory.Success, "Save is complete.");
            OpenInFileBrowser.Open(Singleton<TrainerMgr>.Instance.folderPath);
        });
    }
}
