/*
 * Base controller that turns pointer events on a Selectable into the UIState calls on the same
 * GameObject: enter, exit, active on press, and disabled when not interactable. It sets the
 * initial look in Start and then calls StartOverride, which subclasses use to hook their own
 * events. UIState components are fetched on every call, so ones added later are included.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SelectableUIController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField] protected Selectable _selector;
    public virtual Selectable selector
    {
        // Falls back to the Selectable on this GameObject the first time and caches it.
        get
        {
            if (_selector == null)
                _selector = GetComponent<Selectable>();

            return _selector;
        }
    }

    public bool ignoreInteractable;
    public bool isInteractable
    {
        get 
        {
            // With ignoreInteractable set, visuals react even when the Selectable is not
            // interactable.
            if (ignoreInteractable)
                return true;

            return selector.interactable; 
        }
        set 
        {
            selector.interactable = value;

            // Disabling shows the disabled look, and enabling restores the normal exit look.
            if (!value)
                OnItemDisable();
            else
                OnPointerExit(null);
        }
    }

    void Start()
    {
        if(!selector.interactable)
        {
            OnItemDisable();
        }
        else
        {
            OnPointerExit(null);
        }

        // The initial look is applied before subclass setup, so subclasses can override it.
        StartOverride();
    }

    protected virtual void StartOverride()
    {

    }

    /// <summary>
    /// Static, so it is shared by every controller: while any press is held, enter and exit are
    /// ignored everywhere.
    /// </summary>
    protected static bool isPressed;

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        if (isPressed)
            return;

        if (!isInteractable)
            return;

        UIState[] states = GetComponents<UIState>();

        for(int i = 0; i < states.Length; i++)
        {
            states[i].PointerEnter();
        }
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
        if (isPressed)
            return;

        if (!isInteractable)
            return;

        UIState[] states = GetComponents<UIState>();

        for (int i = 0; i < states.Length; i++)
        {
            states[i].PointerExit();
        }
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        // Set before the interactable check, so a press on a disabled control still blocks hover
        // on the others.
        isPressed = true;

        if (!isInteractable)
            return;

        OnItemActive();
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        isPressed = false;

        if (!isInteractable)
            return;

        // Calls PointerExit on the states directly rather than OnPointerExit, so subclass guards
        // are not consulted.
        UIState[] states = GetComponents<UIState>();

        for (int i = 0; i < states.Length; i++)
        {
            states[i].PointerExit();
        }
    }

    public void OnItemActive()
    {
        if (!isInteractable)
            return;

        UIState[] states = GetComponents<UIState>();

        for (int i = 0; i < states.Length; i++)
        {
            states[i].Active();
        }
    }

    /// <summary>
    /// No interactable check, since this runs exactly when the control is not interactable.
    /// </summary>
    public void OnItemDisable()
    {
        UIState[] states = GetComponents<UIState>();

        for (int i = 0; i < states.Length; i++)
        {
            states[i].Disable();
        }
    }
}
