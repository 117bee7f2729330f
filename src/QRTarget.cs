/*
 * Pairs a QR target's name and size with its generated code texture.
 */
using UnityEngine;

[SerializeField]
public class QRTarget {
    public TargetInfo targetInfo;
    public Texture2D qrcode;
}
