/*
 * Each frame, disables a button and gives it the disabled color while any input field under
 * listParent shows the alert color. Otherwise it re-enables the button, but only when it is not
 * hovered and the left mouse button is up, so hover and press colors are not overwritten.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InvalidateIfInvalid : MonoBehaviour
{
    Button button;
    ChangeGraphicColor appearance;
    
    bool hover;

    // search invalid TMPs under this object
    public GameObject listParent;

    void Start()
    {
        button = GetComponent<Button>();

        appearance = GetComponent<ChangeGraphicColor>();
    }

    void Update()
    {
        // The search runs over the whole subtree every frame, because field validity can change at
        // any time.
        if (!searchInvalidTMP(listParent))
        {
            if (!hover)
            {
                if (!Input.GetMouseButton(0))
                {
                    button.interactable = true;
                    appearance.Active();
                }
            }
        }
        else
        {
            button.interactable = false;
            appearance.Disable();
        }
    }

    // set hover bool, event is not supported for world object.
    private void OnMouseEnter()
    {
        hover = true;
    }

    private void OnMouseExit()
    {
        hover = false;
    }

    private bool searchInvalidTMP(GameObject o)
    {
        TMP_InputField input = o.GetComponent<TMP_InputField>();

        // Invalid means the field's ChangeGraphicColor has the alert color as its active color, so
        // every input field in the subtree needs that component.
        if (input != null && input.GetComponent<ChangeGraphicColor>().active == Commons.alertColor)
            return true;

        // Depth-first search; it stops at the first invalid field found.
        foreach (Transform t in o.transform)
            if (searchInvalidTMP(t.gameObject))
                return true;

        return false;
    }
}
