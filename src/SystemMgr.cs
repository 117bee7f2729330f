/*
 * Shows one tooltip at a time on the root canvas. ShowTooltip stops any pending show and starts a
 * coroutine that waits half a second before creating the tooltip, so a quick pointer pass creates
 * nothing. HideTooltipe stops that wait and destroys the current tooltip.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SystemMgr : Singleton<SystemMgr>
{
    [SerializeField] private Canvas rootCanvas;     // 최상위 캔버스
    public GameObject tooltipPrefab;
    public GameObject tooltip;

    private bool isShowTooltip = true;

    /// <summary>
    /// 툴팁 켜기
    /// </summary>
    /// <param name="msg"></param>
    public void ShowTooltip(string msg)
    {
        if (isShowTooltip == false)
            return;

        StopAllCoroutines();
        StartCoroutine(ActiveTooltip(msg));
    }

    /// <summary>
    /// 툴팁 생성
    /// </summary>
    /// <param name="msg"></param>
    /// <returns></returns>
    IEnumerator ActiveTooltip(string msg)
    {
        yield return new WaitForSeconds(0.5f);

        // Kept in tooltip so HideTooltipe can destroy it.
        tooltip = Instantiate(tooltipPrefab, rootCanvas.transform);

        tooltip.GetComponent<TooltipMgr>().InitMsg(msg);
    }

    /// <summary>
    /// 툴팁 없애기
    /// </summary>
    public void HideTooltipe()
    {
        StopAllCoroutines();
        if (tooltip != null)
        {
            Destroy(tooltip);
        }
    }
}
