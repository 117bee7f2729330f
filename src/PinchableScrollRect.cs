using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A ScrollRect that zooms its content with the mouse wheel, only while the popup image view is
/// open, easing the scale toward a clamped target.
/// </summary>
public class PinchableScrollRect : ScrollRect
{
    private float _minZoom = 0.1f;
    private float _maxZoom = 2.4f;

    // Zoom speed defaults
    private float _zoomLerpSpeed = 10f;

    // Zoom variable
    private float _currentZoom = 1f;

    // Mouse defaults
    private float _mouseWheelSensitivity = 1f;

    private void Update()
    {
        if (PopupImageView.Instance.isPopup == false)
        {
            return;
        }

        //zoom
        var scrollWheelValue = Input.GetAxis("Mouse ScrollWheel");
        if (Mathf.Abs(scrollWheelValue) > float.Epsilon)
        {
            // The zoom is multiplied, so each wheel step scales it by a fraction: a value of 0.1
            // turns 1.0 into 1.1. It is then clamped to the current bounds.
            _currentZoom *= (1 + scrollWheelValue * _mouseWheelSensitivity);
            _currentZoom = Mathf.Clamp(_currentZoom, _minZoom, _maxZoom);
        }

        // The scale moves 10*deltaTime of the remaining gap each frame and stops once x is within
        // 0.001 of the target.
        if (Mathf.Abs(content.localScale.x - _currentZoom) > 0.001f)
            content.localScale = Vector3.Lerp(content.localScale, Vector3.one * _currentZoom, _zoomLerpSpeed * Time.deltaTime);
    }

    public void SetImageType(bool isQR)
    {
        // QR images get a lower zoom limit. The scale snaps back to 1 without easing.
        _maxZoom = isQR ? 1.7f : 2.4f;
        content.localScale = Vector3.one;
        _currentZoom = 1f;
    }
}
