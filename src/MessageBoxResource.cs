using UnityEngine;

public enum MessageCategory
{
    Default,
    Success,
    Error,
    Warning,
    Info
}

/// <summary>
/// The look of a toast of one category.
/// </summary>
[System.Serializable]
public class MessageBoxResource
{
    public MessageCategory category;
    public Color background;
    public Sprite icon;
}
