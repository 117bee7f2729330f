/*
 * Decides whether a scroll over an input field moves the field's own text or the enclosing
 * ScrollRect. Single-line fields always pass the scroll up. Multiline fields pass it up only once
 * their text is already at the top or bottom edge in the scroll direction.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollEventSender : MonoBehaviour, IScrollHandler
{
    TMP_InputField mInputField;
    ScrollRect mTarget;
    void Start()
    {
        mTarget = GetComponentInParent<ScrollRect>();

        // Destroy is deferred, so the rest of Start still runs this frame.
        if (mTarget == null)
            Destroy(this);

        mInputField = GetComponent<TMP_InputField>();
    }

    public void OnScroll(PointerEventData eventData)
    {
        if(mInputField == null || !mInputField.multiLine)
        {
            mTarget.OnScroll(eventData);
            return;
        }

        RectTransform inputRect = mInputField.GetComponent<RectTransform>();
        RectTransform textRect = mInputField.textComponent.GetComponent<RectTransform>();

        // Scrolling up goes to the parent only when the text is at the top, meaning its offset is
        // below 1 unit.
        if (eventData.scrollDelta.y > 0 && textRect.anchoredPosition.y < 1)
        {
            mTarget.OnScroll(eventData);
        }
        else if(eventData.scrollDelta.y < 0)
        {
            // Hidden height left below the view. Example: preferred 300, view 100, offset 200
            // gives 0, so the field is at its bottom and the parent scrolls.
            if (mInputField.textComponent.preferredHeight - inputRect.rect.height - textRect.anchoredPosition.y < 0.5f)
            {
                mTarget.OnScroll(eventData);
            }
            else
            {
                mInputField.OnScroll(eventData);
            }
        }
        else
        {
            // Any scroll that is not handled above, including zero vertical delta, goes to the
            // field.
            mInputField.OnScroll(eventData);
        }

        
    }
}
