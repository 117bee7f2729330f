/*
 * Fits a texture inside this view without distortion: assigning ratioTexture shows it, or turns
 * the image black when null, and then picks whether width or height drives the AspectRatioFitter.
 */
using UnityEngine;
using UnityEngine.UI;

public class AspectRatioImageView : MonoBehaviour
{
    [SerializeField] private RawImage image;
    [SerializeField] private AspectRatioFitter ratioFitter;

    private Texture2D _ratioTexture;
    public Texture2D ratioTexture
    {
        get
        { 
            return _ratioTexture; 
        }
        set
        {
            _ratioTexture = value;

            // A null texture only blackens the image; the old texture stays on the RawImage and no
            // ratios are recalculated.
            if (_ratioTexture == null)
            {
                image.color = Color.black;
                return;
            }
            image.color = Color.white;

            SetImage();
        }
    }

    public float ratioImage, ratioView;

    private void SetImage()
    {
        image.texture = ratioTexture;

        // Example: a 1920x1080 texture gives 1.78, and an 800x600 view gives 1.33; the view is not
        // wider, so width controls height and the image fills the width. The ratios are measured
        // only when a texture is assigned, so later resizes of the view are not followed.
        ratioImage = (float)ratioTexture.width / ratioTexture.height;
        RectTransform rt = (RectTransform)transform;
        ratioView = (float)rt.rect.width / rt.rect.height;

        ratioFitter.aspectMode = ratioView > ratioImage ? AspectRatioFitter.AspectMode.HeightControlsWidth : AspectRatioFitter.AspectMode.WidthControlsHeight;
        ratioFitter.aspectRatio = ratioImage;
    }
}
