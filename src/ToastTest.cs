/*
 * Polls the H, J, K and L keys each frame and, on a press, sends the ToastMessage singleton a
 * numbered test toast in a different category; the K toast also carries a web address and link
 * text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToastTest : MonoBehaviour
{
    /// <summary>
    /// Shared counter, post-incremented as each toast is built, so presses across all four keys get
    /// 0, 1, 2 in order.
    /// </summary>
    private int cnt;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.H))
        {
            ToastMessage.Instance.ShowMessage(MessageCategory.Warning, "Warning Test, One Two Three: "+cnt++, 3);
        }
        if (Input.GetKeyDown(KeyCode.J))
        {
            ToastMessage.Instance.ShowMessage(MessageCategory.Success, "Success " + cnt++, 3);
        }
        if (Input.GetKeyDown(KeyCode.K))
        {
            ToastMessage.Instance.ShowMessage(MessageCategory.Info, "WEBLINK test " + cnt++, 3,"http://www.vendor-site.example", "LINK TEXT");
        }
        if (Input.GetKeyDown(KeyCode.L))
        {
            ToastMessage.Instance.ShowMessage(MessageCategory.Error, "Lorem ipsum dolor sit amet, consetetur sadipscing elitr, sed diam nonumy eirmod tempor invidunt ut labore et dolore magna aliquyam erat, sed diam voluptua" + cnt++, 3);
        }
    }
}
