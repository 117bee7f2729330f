// Stand-in for the game engine's UI (UnityEngine.UI) and its text package (TMPro): the widgets keep
// their state and raise their events as the engine's do; nothing is drawn and there is no layout pass.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool IsInteractable() => m_Interactable && gameObject.activeInHierarchy;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] private bool m_IsOn;

        /// <summary>Raises onValueChanged only when the value changes.</summary>
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable()) isOn = !isOn;
        }
    }

    public class ScrollRect : MonoBehaviour, IScrollHandler
    {
        public RectTransform content;

        /// <summary>Moves the content by the wheel: turning up shows what is above.</summary>
        public virtual void OnScroll(PointerEventData data)
        {
            // Adds the raw wheel delta with no sensitivity factor and no bounds. Unity's
            // ScrollRect scales by scrollSensitivity and keeps the content within the limits of
            // its movement type.
            if (content != null) content.anchoredPosition += new Vector2(data.scrollDelta.x, -data.scrollDelta.y);
        }
    }

    /// <summary>
    /// Only holds its settings. Unity's fitter resizes the RectTransform to the aspect ratio.
    /// </summary>
    public class AspectRatioFitter : MonoBehaviour
    {
        public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }

        public AspectMode aspectMode;
        public float aspectRatio = 1;
    }

    public class LayoutElement : MonoBehaviour
    {
        public float flexibleWidth = -1;
    }

    /// <summary>
    /// Only holds the mode. Unity's scaler sets the canvas scale from it.
    /// </summary>
    public class CanvasScaler : MonoBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }

        public ScaleMode uiScaleMode;
    }

    public static class LayoutRebuilder
    {
        /// <summary>There is no layout pass: nothing to do.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}

namespace TMPro
{
    using UnityEngine;
    using UnityEngine.UI;

    public class TMP_Text : Graphic
    {
        [SerializeField] private string m_text = "";
        public float fontSize = 20;

        public virtual string text { get => m_text; set => m_text = value ?? ""; }

        /// <summary>One line of fontSize height for each line of the text.</summary>
        public float preferredHeight => text.Split('\n').Length * fontSize;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_InputField : Selectable, IScrollHandler
    {
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class SelectionEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = "";
        [SerializeField] private TMP_Text m_TextComponent;
        public LineType lineType;

        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public SelectionEvent onSelect = new SelectionEvent();
        public SelectionEvent onDeselect = new SelectionEvent();

        public bool isFocused { get; private set; }
        public bool multiLine => lineType != LineType.SingleLine;
        public TMP_Text textComponent { get => m_TextComponent; set => m_TextComponent = value; }

        /// <summary>Raises onValueChanged only when the text changes.</summary>
        public string text
        {
            get => m_Text;
            set
            {
                value = value ?? "";
                if (m_Text == value) return;
                SetTextWithoutNotify(value);
                onValueChanged.Invoke(value);
            }
        }

        public void SetTextWithoutNotify(string value)
        {
            m_Text = value ?? "";
            if (m_TextComponent != null) m_TextComponent.text = m_Text;
        }

        /// <summary>The user selects the field: it takes the focus.</summary>
        public void ActivateInputField()
        {
            if (isFocused || !IsInteractable()) return;
            isFocused = true;
            onSelect.Invoke(m_Text);
        }

        /// <summary>The user leaves the field: the edit ends, then the field is deselected.</summary>
        public void DeactivateInputField()
        {
            if (!isFocused) return;
            isFocused = false;
            onEndEdit.Invoke(m_Text);
            onDeselect.Invoke(m_Text);
        }

        /// <summary>Scrolls the text by a line a step, within its height.</summary>
        public void OnScroll(PointerEventData eventData)
        {
            if (m_TextComponent == null) return;
            var rt = m_TextComponent.rectTransform;
            float max = Mathf.Max(0, m_TextComponent.preferredHeight - ((RectTransform)transform).rect.height);
            float y = Mathf.Clamp(rt.anchoredPosition.y - eventData.scrollDelta.y * m_TextComponent.fontSize, 0, max);
            rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, y);
        }
    }

    public class TMP_Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        [SerializeField] private int m_Value;

        public bool IsExpanded { get; private set; }

        /// <summary>Clamped to the options; raises onValueChanged only when the value changes.</summary>
        public int value
        {
            get => m_Value;
            set
            {
                value = Math.Max(0, Math.Min(value, options.Count - 1));
                if (value == m_Value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }

        public void AddOptions(List<OptionData> list) => options.AddRange(list);
        /// <summary>
        /// Only sets the flag. Unity's Show also builds the on-screen list of option items.
        /// </summary>
        public void Show() => IsExpanded = true;
        public void Hide() => IsExpanded = false;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!IsInteractable()) return;
            if (IsExpanded) Hide();
            else Show();
        }
    }
}
