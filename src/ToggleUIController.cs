/*
 * Keeps a Toggle in its active look while it is on and returns it to normal when it turns off.
 * Hover and exit visuals are ignored while it is on. Press handling is switched off, so the
 * visuals follow the toggle value.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ToggleUIController : SelectableUIController
{
    protected override void StartOverride()
    {
        ((Toggle)selector).onValueChanged.AddListener(ChangedToggleState);

        // A toggle that starts on shows its active look right away.
        if(((Toggle)selector).isOn)
        {
            OnItemActive();
        }
    }

    void ChangedToggleState(bool isSelected)
    {
        // When turning off, isOn is already false, so the exit override passes its guard.
        if(!isSelected)
            OnPointerExit(null);

        if (isSelected)
        {
            OnItemActive();
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (((Toggle)selector).isOn)
            return;

        base.OnPointerEnter(eventData);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        if (((Toggle)selector).isOn)
            return;

        base.OnPointerExit(eventData);

        if (((Toggle)selector).isOn)
        {
            OnItemActive();
        }
    }

    /// <summary>
    /// Empty so a press neither sets the shared pressed flag nor changes the look.
    /// </summary>
    public override void OnPointerDown(PointerEventData eventData)
    {

    }
    public override void OnPointerUp(PointerEventData eventData)
    {

    }
}
