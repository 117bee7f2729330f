using UnityEngine;

/// <summary>
/// Base of the scene's managers. Instance is looked up on first use and cached; it stays null while the
/// scene holds no active T.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
            }

            return _instance;
        }
    }
}
