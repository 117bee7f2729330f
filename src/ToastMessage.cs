/*
 * Spawns toast notifications as children of this scene-wide component: small toasts are cloned
 * from messageObject and styled by category, and large ones come from LargeToastPrefab. Each clone
 * gets its text, link and lifetime right after instantiation. The clone then runs its own show
 * tween, close button and timed removal.
 */
using Make.Tween;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ToastMessage : MonoBehaviour
{
    private static ToastMessage _instance;

    public List<MessageBoxResource> messageBoxResources;

    public ToastMessageObject messageObject;

    public GameObject LargeToastPrefab;

    /// <summary>
    /// Looks up the first ToastMessage in the scene and caches it. The search runs again when the
    /// cached one has been destroyed, because a destroyed Unity object compares equal to null.
    /// </summary>
    public static ToastMessage Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<ToastMessage>();
            }

            return _instance;
        }
    }

    /// <summary>
    /// A negative delay is clamped to 0. The pending toast lives in a coroutine on this component,
    /// so it is dropped if the component is disabled or destroyed first.
    /// </summary>
    public void DelayShowMessage(float delay, MessageCategory messageType, string message, float time = 3f, string url = "", string linkText = "", UnityAction linkCallback = null)
    {
        if (delay < 0)
        {
            delay = 0;
        }

        StartCoroutine(DelayShow(delay, messageType, message, time, url, linkText, linkCallback));
    }

    IEnumerator DelayShow(float delay, MessageCategory messageType, string message, float time = 3f, string url = "", string linkText = "", UnityAction linkCallback = null)
    {
        yield return new  WaitForSeconds(delay);

        ShowMessage(messageType, message, time, url, linkText, linkCallback);
    }

    public void ShowMessage(MessageCategory messageType, string message, float time = 3f, string url = "", string linkText = "", UnityAction linkCallback = null)
    {
        ToastMessageObject obj = Instantiate(messageObject);


        var _mResource = messageBoxResources.Find(r => r.category == messageType);
        obj.Background.color = _mResource.background;
        obj.Icon.sprite = _mResource.icon;

        obj.transform.SetParent(transform);

        obj.Message.text = message;

        // Warning toasts recolour the message, link and close button with one parsed hex colour,
        // and Success toasts hide their icon.
        if (messageType == MessageCategory.Warning)
        {
            Color textColor;
            ColorUtility.TryParseHtmlString("#1d2027", out textColor);
            obj.Message.color = textColor;
            obj.Link.color = textColor;
            obj.close.gameObject.GetComponent<Image>().color = textColor;
        }
        else if (messageType == MessageCategory.Success)
        {
            obj.Icon.gameObject.SetActive(false);
        }

        // A URL is wrapped in a TextMeshPro link tag, with linkText as the underlined label.
        // Without a URL, a label plus callback is handed to LinkOpener instead.
        if (url != string.Empty)
        {
            string str1 = "<link=\"#ADRESS#\"><u>#NAME#</u></link>";
            str1 = str1.Replace("#ADRESS#", url);
            str1 = str1.Replace("#NAME#", linkText);

            obj.Link.text = str1;
        }
        else if (!string.IsNullOrEmpty(linkText) && linkCallback != null)
        {
            obj.Link.text = linkText;
            obj.Link.GetComponent<LinkOpener>().Callback = linkCallback;
        }

        // A toast with a URL gets time 0, so ToastMessageObject.Start skips the timed dismiss and
        // the toast stays until it is closed.
        if (!string.IsNullOrEmpty(url))
        {
            time = 0;
        }

        obj.time = time;
    }

    public void ShowLargeMessage(string title, string message, float time = 3f, string buttonText = "", UnityAction buttonAction = null)
    {
        GameObject largeMessageObject = Instantiate(LargeToastPrefab);
        var messageObject = largeMessageObject.GetComponent<ToastMessageLargeObject>();
        messageObject.Title.text = title;
        messageObject.Message.text = message;
        messageObject.time = time;
        messageObject.OptionButton.GetComponentInChildren<TMPro.TMP_Text>().text = buttonText;
        messageObject.OptionButton.onClick.AddListener(buttonAction);
        largeMessageObject.transform.SetParent(transform);
    }
}
