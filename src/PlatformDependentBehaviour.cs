/*
 * Runs once in Awake and acts only when a checked platform flag matches the running platform. It
 * can then hide the object, destroy it, and invoke any configured UnityEvent methods.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlatformDependentBehaviour : MonoBehaviour
{
    [Header("Platform | Action will be executed on:")]
    public bool UnityEditor;
    public bool Windows;
    public bool Linux;
    public bool iOS;

    [Header("Action | Select an Action or set Methods")]
    public bool hide = false;
    public bool remove = false;
    public UnityEvent actions;

    void Awake()
    {
        // The action runs when a flag matches the platform the app runs on.
        if((UnityEditor && Application.isEditor)
            || (Windows && Application.platform == RuntimePlatform.WindowsPlayer)
            || (Linux && Application.platform == RuntimePlatform.LinuxPlayer)
            || (iOS && Application.platform == RuntimePlatform.IPhonePlayer))
        {
            DoAction();
        }
    }

    /// <summary>
    /// The options do not exclude each other: every enabled step runs, in the order hide, remove,
    /// then actions.
    /// </summary>
    private void DoAction()
    {
        if (hide)
        {
            gameObject.SetActive(false);
        }

        if(remove)
        {
            // Destroy takes effect at the end of the frame, so the actions below still run.
            Destroy(gameObject);
        }

        if(actions != null)
        {
            actions.Invoke();
        }
    }
}
