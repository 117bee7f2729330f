/*
 * Shows a confirmation window under a caller's parent. Show moves the window object there, writes
 * the message, and sets each button's label and click action before activating the window. A click
 * runs that button's action and then hides the window.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Confirmation window with a message and three buttons. A pressed button runs its action and the window
/// closes.
/// </summary>
public class MessageWindow : MonoBehaviour
{
    [SerializeField] private GameObject window;
    [SerializeField] private TextMeshProUGUI textMessage;
    [SerializeField] private Button button1;
    [SerializeField] private Button button2;
    [SerializeField] private Button button3;

    public void Show(string message, Transform parent, string text1, Action action1, string text2, Action action2, string text3, Action action3)
    {
        // Passing false keeps the window's local layout under the new parent.
        window.transform.SetParent(parent, false);
        textMessage.text = message;
        SetButton(button1, text1, action1);
        SetButton(button2, text2, action2);
        SetButton(button3, text3, action3);
        window.SetActive(true);
    }

    private void SetButton(Button button, string text, Action action)
    {
        // Passing true searches inactive children as well, so the label is found even when it is
        // hidden.
        button.GetComponentInChildren<TMP_Text>(true).text = text;
        // Removes the listener from the previous Show so an earlier action doesn't run again.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() =>
        {
            // A null action is allowed; the window still closes.
            action?.Invoke();
            Hide();
        });
    }

    public void Hide()
    {
        window.SetActive(false);
    }
}
