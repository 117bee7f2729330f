/*
 * One editable row in the QR target generator, showing its position and proposed name; width and
 * height start equal since the codes are square.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QRGenerate : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI labelQRTarget;
    public TMP_InputField inputTargetName;
    public TMP_InputField inputTargetWidth;
    public TMP_InputField inputTargetHeight;
    [SerializeField] private Button buttonDelete;

    public void CreateQRTarget(string name, float size, System.Action action)
    {
        inputTargetName.text = name;
        NameInputHelper.AddTargetNameValidationListener(inputTargetName, delegate (string text)
        {
            // QRGenerateMgr also counts this row's own name, so a count of 1 means no other row or
            // target uses it.
            return QRGenerateMgr.instance.NameCount(text) <= 1;
        }, "");
        inputTargetWidth.text = SizeInputHelper.GetPhysicalSizeFormat(size);
        inputTargetHeight.text = SizeInputHelper.GetPhysicalSizeFormat(size);
        buttonDelete.onClick.AddListener(delegate
        {
            action?.Invoke();
        });

        // A ratio of 1 keeps width and height equal when either is edited.
        SizeInputHelper.AddRatioListeners(inputTargetWidth, inputTargetHeight, 1);
    }

    public void SetListIndex(int n)
    {
        // n is zero-based: n = 0 shows "QR Code Target 1".
        labelQRTarget.text = Commons.QRcodeGeneratorListHeader + (n + 1);
    }
}
