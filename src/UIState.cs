/*
 * Base for the visual reactions that SelectableUIController drives on the same GameObject, one
 * method per state: active, hover enter, hover exit and disabled.
 */
using UnityEngine;

public abstract class UIState : MonoBehaviour
{
    /// <summary>
    /// A flag that subclasses can consult, set through SetChangeColorState.
    /// </summary>
    protected bool canChange = true;
    public void SetChangeColorState(bool value)
    {
        canChange = value;
    }

    public abstract void Active();
    public abstract void PointerEnter();
    public abstract void PointerExit();
    public abstract void Disable();
}
