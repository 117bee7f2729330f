using System.Linq;
using System.Text.RegularExpressions;

public static class Util
{
    /// <summary>
    /// True when the text holds Hangul: syllables or jamo.
    /// </summary>
    public static bool CheckKorean(string text)
    {
        return text.Any(c => (c >= '\uAC00' && c <= '\uD7A3') || (c >= '\u1100' && c <= '\u11FF') || (c >= '\u3130' && c <= '\u318F'));
    }

    /// <summary>
    /// Returns null for a valid target name, else the message that tells what is wrong with it.
    /// </summary>
    public static string CheckTargetName(string name)
    {
        if (!Regex.IsMatch(name, Commons.NameRegex))
        {
            return Commons.NameFormatNotice;
        }

        if (name.Length > Commons.NameMaxLength)
        {
            return Commons.NameLenghtNotice;
        }

        return null;
    }
}
