/*
 * Serializable records for an image target: its file details and texture, the name and physical
 * size set in the import dialog, and a heatmap texture with a score.
 */
using UnityEngine;

[System.Serializable]
public class ImageTarget {

    public string filePath;
    public string fileName;
    public string fileExtension;

    public Texture2D rawimage;

    public TargetInfo targetInfo;
    public Heatmap heatmap;
}

[System.Serializable]
public class TargetInfo
{
    public string targetName;
    public float targetWidth;
    public float targetHeight;
}

[System.Serializable]
public class Heatmap
{
    public Texture2D heatmap;
    public float score;
}
