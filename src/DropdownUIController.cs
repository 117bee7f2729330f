/*
 * Keeps a TMP_Dropdown in its active look while its list is open. It tracks open or closed through
 * EventTrigger callbacks it registers at start and raises PanelOpenEvent on each change. Hover and
 * exit visuals from the base controller are suppressed while the list is open. Press handling is
 * switched off, so the shared pressed flag is never set by a dropdown.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(EventTrigger))]
public class DropdownUIController : SelectableUIController
{
    public delegate void PanelStateCheckEventHandler(bool isOpen);
    public event PanelStateCheckEventHandler PanelOpenEvent;
    private bool _isOpened;
    public bool isOpened
    {
        get { return _isOpened; }
        set
        {
            _isOpened = value;
            // The event fires on every assignment, even when the value is unchanged.
            if (PanelOpenEvent != null) PanelOpenEvent(value);
        }
    }

    [SerializeField] private Transform Arrow;

    TMP_Dropdown dropdown;

    protected override void StartOverride()
    {
        // The comparison is by exact type, so a subclass of TMP_Dropdown is also rejected.
        if (selector.GetType() != typeof(TMP_Dropdown))
        {
            // Destroy control if not TMP_Dropdown
            Destroy(this);
            return;
        }

        dropdown = (TMP_Dropdown)selector;

        EventTrigger tigger = GetComponent<EventTrigger>();
        EventTrigger.Entry openList = new EventTrigger.Entry();
        EventTrigger.Entry closeList = new EventTrigger.Entry();

        openList.eventID = EventTriggerType.Select;
        // Select toggles: if the list is already expanded it is hidden and marked closed;
        // otherwise it is only marked open.
        openList.callback.AddListener((a) =>
        {
            if (dropdown.IsExpanded)
            {
                dropdown.Hide();
                isOpened = false;
            }
            else
            {
                isOpened = true;
            }

            ShowDropdownList();
        });

        closeList.eventID = EventTriggerType.PointerClick;
        closeList.callback.AddListener((a) =>
        {
            // A click syncs the flag with the dropdown's real expanded state, which catches the
            // list closing by picking an item.
            isOpened = dropdown.IsExpanded;
            ShowDropdownList();
        });

        tigger.triggers.Add(openList);
        tigger.triggers.Add(closeList);

        dropdown.gameObject.AddComponent<ScrollEventSender>();
    }

    /// <summary>
    /// Closed gives the normal (exit) look and open gives the active look. isOpened is read before
    /// the exit call, because the exit override returns early while open.
    /// </summary>
    void ShowDropdownList()
    {
        if (!isOpened)
        {
            OnPointerExit(null);
        }

        if (isOpened)
        {
            OnItemActive();
        }
    }
    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (isOpened)
            return;

        base.OnPointerEnter(eventData);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        if (isOpened)
            return;

        base.OnPointerExit(eventData);
    }

    /// <summary>
    /// Left empty so pressing neither sets the shared pressed flag nor changes visuals.
    /// </summary>
    public override void OnPointerDown(PointerEventData eventData)
    {

    }
    public override void OnPointerUp(PointerEventData eventData)
    {

    }
}
