/*
 * Swaps an Image's sprite for each of the four UIState visual states, using one sprite per state.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeGraphicSprite : UIState
{
    public Image graphic;
    public Sprite active, enter, exit, disable;

    public override void Active()
    {
        // A null sprite field leaves the Image with no sprite in that state.
        graphic.sprite = active;
    }

    public override void PointerEnter()
    {
        graphic.sprite = enter;
    }

    public override void PointerExit()
    {
        graphic.sprite = exit;
    }

    public override void Disable()
    {
        graphic.sprite = disable;
    }
}
