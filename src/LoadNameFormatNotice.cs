/*
 * Puts the shared target-name rule into this object's TMP text at start.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// 정보 시스템 스크립트
public class LoadNameFormatNotice : MonoBehaviour
{
    void Start()
    {
        GetComponent<TMP_Text>().text = Commons.NameFormatNotice;
    }
}
