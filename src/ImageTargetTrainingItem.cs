/*
 * Row shown during training with a target's preview, name and progress state.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ImageTargetTrainingItem : MonoBehaviour {

    public ImageTarget target;

    [SerializeField] private AspectRatioImageView image;
    [SerializeField] private TextMeshProUGUI targetName;
    [SerializeField] private Image progressCircle;
    [SerializeField] private Image successImage;
    [SerializeField] private Image errorImage;

    public void SetImageTarget(ImageTarget _target) {
        target = _target;
        image.ratioTexture = target.rawimage;
        targetName.text = target.targetInfo.targetName;
    }

    /// <summary>
    /// Progress of 1 or more shows the success mark and hides the circle; below 0 shows the error
    /// mark and hides the circle; any value in between sets the fill, so 0.25 fills a quarter.
    /// </summary>
    public void SetProgress(float progress) {
        if (progress >= 1) {
            successImage.gameObject.SetActive(true);
            progressCircle.gameObject.SetActive(false);
        } else if (progress < 0) {
            errorImage.gameObject.SetActive(true);
            progressCircle.gameObject.SetActive(false);
        } else {
            progressCircle.fillAmount = progress;
        }
    }
}
