/*
 * Runs a large toast's life cycle once ToastMessage has filled its fields. Start plays the tween
 * with true and wires the close button. A positive time starts a timed dismiss, while zero or less
 * leaves the toast up until it is closed.
 */
using Make.Tween;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ToastMessageLargeObject : MonoBehaviour
{
    [SerializeField]
    TweenBase tween;

    public TextMeshProUGUI Title;
    public TextMeshProUGUI Message;

    public Button close;
    public Button OptionButton;
    public float time = 2.0f;

    void Start()
    {
        tween.Play(true);

        close.onClick.AddListener(() => StartCoroutine(DestroyMessage()));

        if (time > 0)
        {
            StartCoroutine(DestroyMessage(time));
        }
    }

    void OnDestroy()
    {
        if (OptionButton != null)
        {
            OptionButton.onClick.RemoveAllListeners();
        }
    }


    public void Destroy(float time = 0)
    {
        StartCoroutine(DestroyMessage(time));
    }

    /// <summary>
    /// After the delay it plays the tween with false and waits its Duration, so the object is
    /// destroyed only once that tween ends.
    /// </summary>
    IEnumerator DestroyMessage(float time = 0)
    {
        yield return new WaitForSeconds(time);
        tween.Play(false);

        yield return new WaitForSeconds(tween.Duration);
        Destroy(gameObject);
    }
}
