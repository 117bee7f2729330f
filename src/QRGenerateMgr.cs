/*
 * Drives a panel where the user lines up rows of QR target settings, then turns each row into a QR
 * target with a generated texture and hands the list to the caller. StartGenerate has to run
 * first: it stores the caller's callback and the names already in use, clears old rows and opens
 * the panel with one row. The add button appends rows whose names avoid every name in the rows and
 * in the stored list. The generate button validates the names, builds each texture through the
 * library interface and invokes the callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QRGenerateMgr : MonoBehaviour
{
    public static QRGenerateMgr instance;

    Action<List<QRTarget>> callback;

    [Header("GeneratePanel")]
    [SerializeField]
    GameObject QRGeneratorPanel;
    [SerializeField]
    TMP_InputField inputAddCount;
    [SerializeField]
    Button btnAddTargets;
    [SerializeField]
    Button btnCancel;
    [SerializeField]
    Button btnClose;
    [SerializeField]
    Button btnGenerate;
    [SerializeField]
    QRGenerate prefabQRGenerate;
    [SerializeField]
    GameObject groupQRItem;

    List<QRTarget> qrTargets = new List<QRTarget>();
    /// <summary>
    /// A BindingList, so every add, remove or clear raises ListChanged, which renumbers the rows in
    /// Awake.
    /// </summary>
    BindingList<QRGenerate> qrGenerateItems = new BindingList<QRGenerate>();
    private List<string> existingNames;

    string naming = Commons.QRTargetDefaultName;
    float size = Commons.QRTargetDefaultWidth;
    int maxAmountToGenerate = 100;

    private void Awake()
    {
        instance = this;

        btnAddTargets.onClick.AddListener(AddQRTargetPrefab);
        btnGenerate.onClick.AddListener(AddQRTarget);
        btnClose.onClick.AddListener(() => QRGeneratorPanel.SetActive(false));
        btnCancel.onClick.AddListener(() => QRGeneratorPanel.SetActive(false));
        // Rewrites every row's index after each change, so removing a middle row shifts the later
        // rows down and indices stay 0 to Count-1.
        qrGenerateItems.ListChanged += (sender, arg) =>
        {
            for (int index = 0; index < qrGenerateItems.Count; index++)
            {
                qrGenerateItems[index].SetListIndex(index);
            }
        };

        // Empty or non-positive input resets to 1. Text that is not an integer is left as typed,
        // and AddQRTargetPrefab then adds nothing.
        inputAddCount.onEndEdit.AddListener(text =>
        {
            if (text.Length == 0)
            {
                inputAddCount.text = 1.ToString();
                return;
            }

            int value;
            if (int.TryParse(text, out value))
            {
                if (value <= 0)
                {
                    inputAddCount.text = 1.ToString();
                    return;
                }

                if (value > maxAmountToGenerate)
                {
                    inputAddCount.text = maxAmountToGenerate.ToString();
                    ToastMessage.Instance.ShowMessage(MessageCategory.Error, string.Format("Amount is restricted to {0}", maxAmountToGenerate), 3f, "");
                }
            }
        });
    }

    private QRGenerate GenerateQRGenerateItem(int index)
    {
        var item = Instantiate(prefabQRGenerate, groupQRItem.transform);
        // The row's remove action takes it out of the bound list, which triggers renumbering, and
        // destroys its GameObject.
        item.CreateQRTarget(GetNextNameForGeneratorList(index), size, action: () =>
       {
           qrGenerateItems.Remove(item);
           Destroy(item.gameObject);
       });

        return item;
    }

    public void StartGenerate(Action<List<QRTarget>> successCallback, List<string> existingNames)
    {
        this.existingNames = existingNames;
        callback = successCallback;

        qrGenerateItems.Clear();

        // Passing true also collects inactive rows, so hidden rows from an earlier session are
        // destroyed too.
        var destroyItems = groupQRItem.GetComponentsInChildren<QRGenerate>(true);
        foreach (var item in destroyItems)
        {
            Destroy(item.gameObject);
        }

        qrGenerateItems.Add(GenerateQRGenerateItem(1));

        inputAddCount.text = 1.ToString();
        QRGeneratorPanel.SetActive(true);
    }

    void AddQRTargetPrefab()
    {
        if (qrGenerateItems.Count >= 1)
        {
            // The prefix before the first underscore of the first row's name, and that row's
            // width, become the template for new rows. A width that fails to parse sets size to 0.
            naming = qrGenerateItems[0].inputTargetName.text.Split('_')[0];
            float.TryParse(qrGenerateItems[0].inputTargetWidth.text, out size);
        }

        int count;
        if (int.TryParse(inputAddCount.text, out count))
        {
            // Each row is added before the next name is sought, so its name already counts as
            // taken and the search for the next row moves past it rather than repeating it.
            for (int index = 0; index < count; index++)
            {
                qrGenerateItems.Add(GenerateQRGenerateItem(index + 1));
            }
        }
    }

    string GetFormatedQRCodeName(int index)
    {
        return Commons.GetFormatedTargetName(naming, index);
    }

    string GetNextNameForGeneratorList(int startIndex)
    {
        var attemptName = GetFormatedQRCodeName(startIndex);
        // Advances the index until the formatted name occurs neither in the rows nor in
        // existingNames.
        for (; NameCount(attemptName) > 0; attemptName = GetFormatedQRCodeName(startIndex))
        {
            startIndex++;
        }
        return attemptName;
    }

    public int NameCount(string name)
    {
        return NameCountInGeneratorList(name) + NameCountInQRList(name);
    }

    int NameCountInGeneratorList(string proposedName)
    {
        if (qrGenerateItems == null)
        {
            return 0;
        }

        return qrGenerateItems.Count(item => proposedName.Equals(item.inputTargetName.text));
    }

    int NameCountInQRList(string proposedName)
    {
        if (existingNames == null)
        {
            return 0;
        }

        return existingNames.Count(name => proposedName.Equals(name));
    }

    void AddQRTarget()
    {
        // The callback receives this same list, so the next generate clears and refills whatever
        // the caller holds.
        qrTargets.Clear();

        foreach (var item in qrGenerateItems)
        {
            var target = new QRTarget();
            {
                target.targetInfo = new TargetInfo();
                target.targetInfo.targetName = item.inputTargetName.text;
                float.TryParse(item.inputTargetWidth.text, out target.targetInfo.targetWidth);
                float.TryParse(item.inputTargetHeight.text, out target.targetInfo.targetHeight);
            }
            qrTargets.Add(target);
        }

        foreach (var target in qrTargets)
        {
            // The first name that CheckTargetName rejects shows its message and stops here, so the
            // panel stays open and the callback is not invoked.
            if (Util.CheckTargetName(target.targetInfo.targetName) is string errorMsg)
            {
                ToastMessage.Instance.ShowMessage(MessageCategory.Error, errorMsg, 3f, "");
                return;
            }

            target.qrcode = GenerateQR(target);
        }

        QRGeneratorPanel.SetActive(false);

        callback?.Invoke(qrTargets);
    }

    bool GenerateQRCode(QRTarget target)
    {
        bool result = true;

        // Uses &= rather than && so every library call still runs after an earlier one fails, and
        // the result is false if any of them returned false.
        result &= Cyvitra.LibraryInterface.SetTargetName(target.targetInfo.targetName);

        if (target.targetInfo.targetWidth != 0 && target.targetInfo.targetHeight != 0)
        {
            // The size is set only when both dimensions are non-zero, and the width is divided by
            // 100, so 5 becomes 0.05.
            result &= Cyvitra.LibraryInterface.SetQRCodeSizePhysical(target.targetInfo.targetWidth / 100f);
        }

        result &= Cyvitra.LibraryInterface.GenerateQRCode();

        return result;
    }

    public Texture2D GenerateQR(QRTarget target)
    {
        Texture2D QRCode = null;

        if (!GenerateQRCode(target))
        {
            ToastMessage.Instance.ShowMessage(MessageCategory.Error, "Error when generating QRCode", 3f, "");
            return QRCode;
        }

        int width = 0;
        int height = 0;

        Cyvitra.LibraryInterface.GetQRCodeImageDimensions(ref width, ref height);
        // Three bytes per pixel to match RGB24, e.g. 200 by 200 gives 120000 bytes.
        var image = new byte[width * height * 3];
        Cyvitra.LibraryInterface.GetQRCodeImage(image, image.Length);

        // No mipmap chain and non-linear colour; Apply uploads the loaded bytes to the GPU.
        QRCode = new Texture2D(width, height, TextureFormat.RGB24, false, false);
        QRCode.LoadRawTextureData(image);
        QRCode.wrapMode = TextureWrapMode.Clamp;
        QRCode.Apply();

        return QRCode;
    }
}
