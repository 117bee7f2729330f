/*
 * Cancels the scale that ScalingParent passes down, so this object keeps its on-screen size.
 */
using UnityEngine;

public class KeepSizeConstant : MonoBehaviour
{
    // 부모로부터 전달된 스케일 초기화
    public GameObject ScalingParent;

    void Update()
    {
        // Example: a parent lossy scale of 2 gives a local scale of 0.5. Z is fixed at 1.
        transform.localScale = new Vector3(1f / ScalingParent.transform.lossyScale.x, 1f / ScalingParent.transform.lossyScale.y, 1f);
    }
}
