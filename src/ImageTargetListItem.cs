/*
 * List entry that shows an image target's texture and name and keeps the target; the toggle is
 * public for its owner. targetInfo must be set before SetImageTarget reads its name.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ImageTargetListItem : MonoBehaviour {

    [SerializeField] private RawImage image;
    [SerializeField] private TextMeshProUGUI name;

    public Toggle toggle;

    public ImageTarget target;
    public void SetImageTarget(ImageTarget _target) {
        target = _target;
        image.texture = target.rawimage;
        name.text = target.targetInfo.targetName;
    }
}
