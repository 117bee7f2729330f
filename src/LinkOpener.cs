using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Sits on a toast's link text. A click runs Callback when one is set, else opens the URL of the text's
/// &lt;link="..."&gt; markup.
/// </summary>
public class LinkOpener : MonoBehaviour, IPointerClickHandler
{
    public UnityAction Callback;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (Callback != null)
        {
            Callback();
            return;
        }

        Match link = Regex.Match(GetComponent<TMP_Text>().text, "<link=\"([^\"]*)\">");
        if (link.Success)
        {
            Application.OpenURL(link.Groups[1].Value);
        }
    }
}
