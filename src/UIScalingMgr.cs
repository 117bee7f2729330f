/*
 * Keeps every live CanvasScaler in one shared UI scaling mode. The first instance to wake loads
 * the mode from PlayerPrefs. Each instance registers itself in a static list. Toggling the mode
 * applies it to all registered instances and saves it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasScaler))]
public class UIScalingMgr : MonoBehaviour
{
    /// <summary>
    /// Static fields last for the whole run, so the setting is loaded only once.
    /// </summary>
    static bool SettingIsLoaded = false;
    static readonly string SettingsKey = "UIscalingModeEnabled";
    public static bool IsScalingModeEnabled = true;

    private static List<UIScalingMgr> AllUIScalingMangers = new List<UIScalingMgr>();

    private static void ApplyAll(bool enable)
    {
        IsScalingModeEnabled = enable;
        foreach (var mgr in AllUIScalingMangers)
        {
            mgr.ApplyScalingMode();
        }

        // Saved after applying, so the first Awake of the next run reads it back.
        PlayerPrefs.SetInt(SettingsKey, IsScalingModeEnabled ? 1 : 0);
        PlayerPrefs.Save();
    }

    private void Awake()
    {
        if (!SettingIsLoaded)
        {
            // A missing key returns 0, so on a first run the initializer's true becomes false.
            IsScalingModeEnabled = PlayerPrefs.GetInt(SettingsKey) == 1;
            SettingIsLoaded = true;
        }

        // This guard keeps one entry per instance.
        if (!AllUIScalingMangers.Contains(this))
        {
            AllUIScalingMangers.Add(this);
        }

        ApplyScalingMode();
    }

    private void OnDestroy()
    {
        if (AllUIScalingMangers.Contains(this))
        {
            AllUIScalingMangers.Remove(this);
        }
    }

    /// <summary>
    /// Although this is an instance method, it changes the mode on every registered manager.
    /// </summary>
    public void EnableScalingMode(bool enable)
    {
        ApplyAll(enable);
    }

    private void ApplyScalingMode()
    {
        var scaler = GetComponent<CanvasScaler>();
        if (scaler != null)
        {
            scaler.uiScaleMode = IsScalingModeEnabled ?
                CanvasScaler.ScaleMode.ScaleWithScreenSize : CanvasScaler.ScaleMode.ConstantPixelSize;
        }
    }
}
