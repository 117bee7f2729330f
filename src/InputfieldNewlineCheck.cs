/*
 * Normalises line breaks in a TMP_InputField as it is edited, dropping carriage returns that are
 * not part of a CRLF pair.
 */
using UnityEngine;
using TMPro;


[RequireComponent(typeof(TMP_InputField))]
public class InputfieldNewlineCheck : MonoBehaviour
{
    TMP_InputField mInputField;

    void Start()
    {
        mInputField = GetComponent<TMP_InputField>();
        // Registered in Start and removed in OnDestroy so the listener does not outlive this
        // component.
        mInputField.onValueChanged.AddListener(OnValueChange);
    }

    void OnDestroy()
    {
        if (mInputField != null)
            mInputField.onValueChanged.RemoveListener(OnValueChange);
    }

    void OnValueChange(string value)
    {
        // Trace for "a\rb\r\nc": CRLF becomes "\n\t", giving "a\rb\n\tc"; the stray "\r" is
        // removed, giving "ab\n\tc"; and "\n\t" turns back into CRLF, giving "ab\r\nc".
        // SetTextWithoutNotify keeps this from re-entering onValueChanged.
        mInputField.SetTextWithoutNotify(value.Replace("\r\n", "\n\t").Replace("\r", "").Replace("\n\t", "\r\n"));
    }
}
