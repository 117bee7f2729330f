/*
 * Sets a Graphic's color for each of the four UIState visual states, using the colors set per
 * state in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeGraphicColor : UIState
{
    public Graphic graphic;
    [SerializeField] public Color active, enter, exit, disable;

    public override void Active()
    {
        // InvalidateIfInvalid compares this active color with Commons.alertColor to decide whether
        // an input field is invalid.
        graphic.color = active;
    }

    public override void PointerEnter()
    {
        graphic.color = enter;
    }

    public override void PointerExit()
    {
        graphic.color = exit;
    }

    public override void Disable()
    {
        graphic.color = disable;
    }
}
