/*
 * List entry showing a QR target's code texture and name; it keeps the target and exposes the
 * toggle. targetInfo must be set before SetQRTarget.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[SerializeField]
public class QRListItem : MonoBehaviour {

    [SerializeField] private RawImage qr;
    [SerializeField] private TextMeshProUGUI name;

    public Toggle toggle;

    public QRTarget target;
    public void SetQRTarget(QRTarget _target) {
        target = _target;
        qr.texture = target.qrcode;
        name.text = target.targetInfo.targetName;
    }
}
