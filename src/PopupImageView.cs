/*
 * Shows a texture in a popup panel whose size and orientation depend on an integer type, and hides
 * the panel when the close button is clicked. The isPopup flag tracks whether the panel is
 * showing, and Instance gives other code access to the scene's popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupImageView : MonoBehaviour
{
    /// <summary>
    /// On first access, searches the scene for the component and caches it; returns null if none is
    /// found.
    /// </summary>
    public static PopupImageView Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<PopupImageView>();
            }
            return _instance;
        }
    }
    private static PopupImageView _instance;

    public bool isPopup = false;
    [SerializeField] private PinchableScrollRect pinchScrollRect;
    [SerializeField] private GameObject viewObject;
    [SerializeField] private AspectRatioImageView imageView;
    [SerializeField] private Button btnClose;

    private void Awake()
    {
        btnClose.onClick.AddListener(() =>
        {
            viewObject.SetActive(false);
            isPopup = false;
        });
    }

    public void ShowImage(Texture2D texture, int type = 0)
    {
        // Type 2 gives a 604x604 square frame; any other value gives 604x454.
        imageView.transform.GetComponent<RectTransform>().sizeDelta = type == 2 ? new Vector2(604, 604) : new Vector2(604, 454);
        // Type 1 rotates the child named RawImage 180 degrees about X, flipping it vertically;
        // other types reset the rotation.
        imageView.transform.Find("RawImage").GetComponent<RawImage>().transform.eulerAngles = type == 1 ? new Vector3(180, 0, 0) : Vector3.zero;
        imageView.ratioTexture = texture;
        viewObject.SetActive(true);
        isPopup = true;
        // True only for type 2, the square layout.
        pinchScrollRect.SetImageType(type == 2);
    }
}
