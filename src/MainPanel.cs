/*
 * Wires the start screen in Awake: the two trainer buttons start image or QR training through the
 * TrainerMgr singleton. The third button shows a toast whose action opens the main website. The
 * title buttons open the documentation and support pages.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainPanel : MonoBehaviour {

	// 메인 버튼
	[Header("MainButton")]
	[SerializeField] private Button btnImageTrainer;
	[SerializeField] private Button btnQRTrainer;
	[SerializeField] private Button btnCommingSoon;
	// 타이틀 버튼
	[Header("TitleButton")]
	[SerializeField] private Button btnDocuments;
    [SerializeField] private Button btnCommunity;

    void Awake() {
		btnImageTrainer.onClick.AddListener(() => { GoTrainingImageTarget(); });
		btnQRTrainer.onClick.AddListener(() => { GoTrainingQRTarget(); });
        btnCommingSoon.onClick.AddListener(() =>
        {
            ToastMessage.Instance.ShowMessage(MessageCategory.Default, "New Feature Coming Soon", 3f, "", "CYVITRA.COM", () =>
            {
                Application.OpenURL(Commons.CyvitraURL);
            });
        });

        btnDocuments.onClick.AddListener(() => { Application.OpenURL(Commons.DocumentationURL); });
        btnCommunity.onClick.AddListener(() => { Application.OpenURL(Commons.CyvitraSupportURL); });
    }

	void GoTrainingImageTarget() {
		Singleton<TrainerMgr>.Instance.StartImageTraining();		
	}
	void GoTrainingQRTarget() {
		Singleton<TrainerMgr>.Instance.StartQRTraining();		
	}


}
