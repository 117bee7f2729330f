/*
 * Sets the tooltip text and places it by the mouse. InitMsg draws it on its own sort order, parks
 * it off screen and forces a canvas update, then SetPosition waits until the end of the frame
 * before moving it.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class TooltipMgr : MonoBehaviour
{
    public TextMeshProUGUI tooltipMsgTxt;
    public RectTransform rect;

    /// <summary>
    /// 툴팁 메시지 초기화
    /// </summary>
    /// <param name="msg"></param>
    public void InitMsg(string msg)
    {
        tooltipMsgTxt.text = msg;

        GetComponent<Canvas>().overrideSorting = true;

        // 최대한 멀리 이동시켜 안보이게하고 강제 레이아웃 리프레쉬 
        ((RectTransform)transform).anchoredPosition = new Vector2(-1000f, -1000f);
        Canvas.ForceUpdateCanvases();

        StartCoroutine(SetPosition());
    }

    // 마우스 위치 저장 
    IEnumerator SetPosition() {
        // Read before the wait. The tooltip is centered half its width right of and half its
        // height below the pointer, kept inside the right and bottom edges: a 200 x 50 tooltip on
        // a 1440 px wide screen with the mouse at (1400, 20) goes to (1340, 25).
        Vector2 pos = Input.mousePosition;

        yield return new WaitForEndOfFrame();

        ((RectTransform)transform).anchoredPosition = pos;

        ((RectTransform)transform).anchoredPosition = new Vector2(Mathf.Min((pos.x + rect.rect.width * 0.5f), Screen.width - rect.rect.width * 0.5f), Mathf.Max(0 + rect.rect.height * 0.5f, pos.y - rect.rect.height * 0.5f));
    }
}
