using TMPro;

/// <summary>
/// Keeps a pair of width and height fields at a fixed ratio, within Commons.minSize and Commons.maxSize.
/// </summary>
public static class SizeInputHelper
{
    /// <summary>
    /// At most two decimals: 12.345 gives "12.35" and 10 gives "10".
    /// </summary>
    public static string GetPhysicalSizeFormat(float size)
    {
        return size.ToString("0.##");
    }

    /// <summary>
    /// While either field changes, the other follows so that height = width / ratio. At the end of an edit
    /// the value is brought into the range that keeps both sizes within bounds, and both fields are rewritten.
    /// </summary>
    public static void AddRatioListeners(TMP_InputField width, TMP_InputField height, float ratio)
    {
        width.onValueChanged.AddListener(text =>
        {
            if (float.TryParse(text, out float value))
            {
                height.SetTextWithoutNotify(GetPhysicalSizeFormat(value / ratio));
            }
        });
        height.onValueChanged.AddListener(text =>
        {
            if (float.TryParse(text, out float value))
            {
                width.SetTextWithoutNotify(GetPhysicalSizeFormat(value * ratio));
            }
        });
        width.onEndEdit.AddListener(text =>
        {
            float value = Clamp(text, ratio);
            Rewrite(width, height, value, value / ratio);
        });
        height.onEndEdit.AddListener(text =>
        {
            float value = Clamp(text, 1 / ratio);
            Rewrite(width, height, value * ratio, value);
        });
    }

    /// <summary>
    /// Keeps the edited size and the other size, size / ratio, within Commons.minSize and Commons.maxSize.
    /// Text that is not a number counts as 0, so it becomes the lowest size allowed.
    /// </summary>
    private static float Clamp(string text, float ratio)
    {
        float.TryParse(text, out float value);
        return UnityEngine.Mathf.Clamp(value, UnityEngine.Mathf.Max(Commons.minSize, Commons.minSize * ratio),
            UnityEngine.Mathf.Min(Commons.maxSize, Commons.maxSize * ratio));
    }

    private static void Rewrite(TMP_InputField width, TMP_InputField height, float widthValue, float heightValue)
    {
        width.SetTextWithoutNotify(GetPhysicalSizeFormat(widthValue));
        height.SetTextWithoutNotify(GetPhysicalSizeFormat(heightValue));
    }

    public static void RemoveChangeAndEndListeners(TMP_InputField width, TMP_InputField height)
    {
        width.onValueChanged.RemoveAllListeners();
        width.onEndEdit.RemoveAllListeners();
        height.onValueChanged.RemoveAllListeners();
        height.onEndEdit.RemoveAllListeners();
    }
}
