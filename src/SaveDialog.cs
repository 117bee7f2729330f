using Microsoft.Win32;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
using Action = System.Action;
using Forms = System.Windows.Forms;

public class SaveDialog : MonoBehaviour
{
    [SerializeField] private ProceduralImage imageProgress;
    [SerializeField] private TextMeshProUGUI textPercent;
    [SerializeField] private TextMeshProUGUI label;
    [SerializeField] private Button btnCancel;

    private float percent;

    /// <summary>
    /// Resets progress to zero and shows the dialog; callback runs when cancel is clicked, in place of
    /// the callback of an earlier save.
    /// </summary>
    public void StartSaving(string text, Action callback = null)
    {
        btnCancel.onClick.RemoveAllListeners();
        btnCancel.onClick.AddListener(() =>
        {
            callback?.Invoke();
        });

        label.text = text;
        textPercent.text = "0%";
        imageProgress.fillAmount = 0;
        percent = 0;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// p is an increment added to the running fraction, where 1 is complete. Example: two calls of
    /// 0.25 show "50%".
    /// </summary>
    public void SetPercentage(float p)
    {
        percent += p;

        imageProgress.fillAmount = percent;
        // The cast truncates, so 0.999 shows "99%".
        textPercent.text = ((int)(percent * 100)) + "%";
    }
}
