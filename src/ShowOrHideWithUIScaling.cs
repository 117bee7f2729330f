using UnityEngine;

// 어떤 오브젝트의 외형이 UIScalingMgr에서 정의하는 UIScale에 따라
// 달라져야 하는 경우가 생길 수 있어 만든 컴포넌트.
[DefaultExecutionOrder(100)]
public class ShowOrHideWithUIScaling : MonoBehaviour
{
    /// <summary>
    /// The object stays active only when this flag differs from IsScalingModeEnabled; true with
    /// scaling on hides it.
    /// </summary>
    public bool HideOnAwakeIfScalingEnabled;

    void Awake()
    {
        // 해당 오브젝트가 활성화 상태면 true로 간주되므로, HideOnAwakeIfScalingEnabled에 따라 값을 뒤집는다 (!)
        gameObject.SetActive(!(HideOnAwakeIfScalingEnabled == UIScalingMgr.IsScalingModeEnabled));
    }
}
