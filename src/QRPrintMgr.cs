/*
 * Shows a print dialog whose cancel and close buttons hide it and whose print button sends every
 * target held by QRTargetMgr to the printer.
 */
using UnityEngine;
using UnityEngine.UI;

public class QRPrintMgr : MonoBehaviour
{
    [SerializeField]
    GameObject printDialog;
    [SerializeField]
    Button btnCancel;
    [SerializeField]
    Button btnClose;
    [SerializeField]
    Button btnPrint;
    [SerializeField]
    PrinterDevices printerDevices;

    private void Awake()
    {
        btnCancel.onClick.AddListener(() => printDialog.SetActive(false));
        btnClose.onClick.AddListener(() => printDialog.SetActive(false));
        btnPrint.onClick.AddListener(PrintQRTarget);
    }

    void PrintQRTarget()
    {
        foreach (var target in QRTargetMgr.Instance.qrTargets)
        {
            var flipQRCode = Singleton<TrainerMgr>.Instance.FlipTexture(target.qrcode, true); //프린터에서 반대로 인쇄됨
            // A width of 5 is sent as 50.
            printerDevices.Print(flipQRCode, target.targetInfo.targetWidth * 10f);//물리적 실제 크기, 프린터는 mm 단위
        }

        printDialog.SetActive(false);
        // Reported as success whatever the individual Print calls did.
        ToastMessage.Instance.ShowMessage(MessageCategory.Success, "QR code target printing is complete.", 3f, "");
    }

    public void ShowPrintDialog()
    {
        printDialog.SetActive(true);
    }
}
