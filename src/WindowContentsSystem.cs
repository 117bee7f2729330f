using UnityEngine;

// 컨텐츠 창을 조작하는 시스템들
// Like ) 창 크기 조절, 창 이동, 창 종료 , 창 최소화, 창 최대화
public class MoveWindow : MonoBehaviour
{
}
public class MonitorManager : MonoBehaviour
{
}
public class ReSizeWindow : MonoBehaviour
{
}
public class WindowManager : MonoBehaviour
{
}
