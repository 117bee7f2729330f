/*
 * Holds static settings shared across the UI: window sizes, info labels, help links, the rules and
 * messages for target names, default target sizes, the allowed size range and the alert color.
 * GetFormatedTargetName builds the numbered default names that the image and QR loaders propose.
 */
using UnityEngine;

public class Commons
{
    public static Vector2 DefaultWindowSize = new Vector2(1440, 960);
    public static Vector2 MinimumWindowSize = new Vector2(640, 480);
    public static string InfoUpdateText = "Update :" + "\u0020" + "21.05.06";
    public static string InfoVersionText = "v" + "\u0020" + "1.1.0";
    public static string InfoLicenseFilePath = "license";

    public static string DocumentationURL = "http://track.cyvitra.com";
    public static string CyvitraURL = "https://cyvitra.com";
    public static string CyvitraSupportURL = "http://cyvitra.com/support";

    public static string NameFormatNotice = "Target names can only consist of following characters:" + "\u0020\u0020\u0020\u0020\u0020\u0020" + "\"a-z\", \"A-Z\", \"0-9\", \"_\"" + "\u0020";
    /// <summary>
    /// Allows one or more ASCII letters, digits or underscores and nothing else, so an empty name
    /// fails.
    /// </summary>
    public static string NameRegex = "^[a-zA-Z0-9_]+$";
    public static int NameMaxLength = 26;
    /// <summary>
    /// Built once, when the class is initialized, from the value NameMaxLength has at that moment;
    /// changing NameMaxLength later does not change this text.
    /// </summary>
    public static string NameLenghtNotice = "Target name is too long. Maximum is " + NameMaxLength + " characters!";

    public static float ImageTargetDefaultWidth = 10;
    public static string ImageTargetDefaultName = "ImageTarget";

    public static float QRTargetDefaultWidth = 10;
    public static string QRTargetDefaultName = "QRTarget";

    public static float minSize = 0.1f;
    public static float maxSize = 10000;
    public static string QRcodeGeneratorListHeader = "QR Code Target ";

    /// <summary>
    /// Alert 대상에 대한 체크 컬러
    /// </summary>
    public static Color alertColor = Color.red;

    public static string GetFormatedTargetName(string name, int index)
    {
        // D3 pads the index to at least three digits: ("QRTarget", 7) gives "QRTarget_007", while
        // 1234 keeps all four digits.
        return name + "_" + index.ToString("D3");
    }

}
