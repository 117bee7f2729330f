/*
 * Keeps a TMP_InputField in its active look while it has focus and returns it to normal on
 * deselect. Hover visuals are ignored while focused. At start it also adds components that forward
 * scrolling to a parent ScrollRect and normalise line endings.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class InputUIController : SelectableUIController
{
    TMP_InputField input;
    bool isFocused;

    protected override void StartOverride()
    {
        // The cast throws if the selector is not a TMP_InputField.
        input = (TMP_InputField)selector;

        input.onSelect.AddListener((str) =>
        {
            ChangedToggleState(true);
        });

        input.onDeselect.AddListener((str) =>
        {
            ChangedToggleState(false);
        });

        input.gameObject.AddComponent<ScrollEventSender>();
        input.gameObject.AddComponent<InputfieldNewlineCheck>();
    }

    void ChangedToggleState(bool isSelected)
    {
        if (isSelected)
        {
            isFocused = true;
            OnItemActive();
        }
        else 
        {
            // The flag must be cleared before OnPointerExit, because the override returns early
            // while focused.
            isFocused = false;
            OnPointerExit(null);
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (isFocused)
            return;

        base.OnPointerEnter(eventData);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        if (isFocused)
            return;

        base.OnPointerExit(eventData);
    }

    /// <summary>
    /// Empty so clicks into the field go through selection only.
    /// </summary>
    public override void OnPointerDown(PointerEventData eventData)
    {

    }
    public override void OnPointerUp(PointerEventData eventData)
    {

    }
}
