/*
 * Gives a UI element a tooltip: pointer enter asks SystemMgr to show tooltipMsg, and pointer exit
 * or disabling the element hides it. Exit and disable first check that the SystemMgr instance
 * exists.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Tooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public string tooltipMsg;

    private void OnDisable()
    {
        if (Singleton<SystemMgr>.Instance != null)
        {
            Singleton<SystemMgr>.Instance.HideTooltipe();
        }
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        Singleton<SystemMgr>.Instance.ShowTooltip(tooltipMsg);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (Singleton<SystemMgr>.Instance != null)
        {
            Singleton<SystemMgr>.Instance.HideTooltipe();
        }
    }
}
