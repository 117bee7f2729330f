/*
 * Runs a small toast's life cycle: show tween on Start, then a dismiss from the close button, from
 * a positive time, or from Destroy. Each dismiss plays the tween with false before removing the
 * object.
 */
using Make.Tween;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ToastMessageObject : MonoBehaviour
{
    [SerializeField]
    TweenBase tweenUIMoveTo;

    public Image Background;
    public Image Icon;
    public TextMeshProUGUI Message;
    public TextMeshProUGUI Link;

    public Button close;
    public float time = 2.0f;

    void Start()
    {
        tweenUIMoveTo.Play(true);

        close.onClick.AddListener(() => StartCoroutine(DestroyMessage()));


        if (time > 0)
        {
            StartCoroutine(DestroyMessage(time));
        }
    }

    public void Destroy(float time = 0)
    {
        StartCoroutine(DestroyMessage(time));
    }

    IEnumerator DestroyMessage(float time = 0)
    {
        yield return new WaitForSeconds(time);
        tweenUIMoveTo.Play(false);

        // Waiting the tween's Duration keeps the object alive until that tween has finished.
        yield return new WaitForSeconds(tweenUIMoveTo.Duration);
        Destroy(gameObject);
    }
}
