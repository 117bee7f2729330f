/*
 * Shows a picture and its heatmap; the picture's button asks the system to open the file at
 * pathRaw through a file URL.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrackImageItem : MonoBehaviour
{
    public RawImage imageRaw;
    public Button buttonRaw;
    public RawImage imageHeatmap;
    public string pathRaw;

    private void Awake()
    {
        buttonRaw.onClick.AddListener(OpenImageFile);
    }

    private void OpenImageFile()
    {
        Application.OpenURL("file:///" + pathRaw);
    }
}
