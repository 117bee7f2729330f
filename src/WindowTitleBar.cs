using UnityEngine;

public class WindowTitleBar : MonoBehaviour
{
    // 최소화 버튼
    public void ClickMinimizeButton()
    {

    }
    // 최대화 버튼
    public void ClickMaximizeButton()
    {

    }
}
