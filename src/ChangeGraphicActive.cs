/*
 * Shows or hides a GameObject for each of the four UIState visual states, using one boolean per
 * state.
 */
using UnityEngine;

public class ChangeGraphicActive : UIState
{
    public GameObject graphic;
    [SerializeField] public bool active, enter, exit, disable;

    public override void Active()
    {
        // For example, enter true with exit false shows the graphic only while the pointer is over
        // the control.
        graphic.SetActive(active);
    }

    public override void PointerEnter()
    {
        graphic.SetActive(enter);
    }

    public override void PointerExit()
    {
        graphic.SetActive(exit);
    }

    public override void Disable()
    {
        graphic.SetActive(disable);
    }
}
