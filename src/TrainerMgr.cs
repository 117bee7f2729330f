/*
 * Coordinates the trainer app: it fills the information dialog, switches between the main panel
 * and an image or QR training session, and stores the save folder. A session starts by creating a
 * fresh manager from a prefab, hiding the main panel and wiring the help button. StopTraining
 * shows the panel again. FlipTexture returns a mirrored copy of a texture.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SFB;
using Action = System.Action;
using UnityEngine.EventSystems;

public class TrainerMgr : Singleton<TrainerMgr>
{
    public GameObject MainPanel;
    public SaveDialog saveDialog;
    public string folderPath;

    [SerializeField] private WindowTitleBar windowTitleBar;

    [Header("TrainingManager")]
    [SerializeField] private ImageTargetMgr prefabImageTargetmgr;
    [SerializeField] private QRTargetMgr prefabQRTargetmgr;
    public ImageTargetMgr imageTargetMgr;
    public QRTargetMgr qrTargetMgr;

    [Header("Information")]
    public GameObject InformationDialog;
    [SerializeField] private TextMeshProUGUI version;
    [SerializeField] private TextMeshProUGUI update;
    [SerializeField] private TextMeshProUGUI license;

    [Header("Others")]
    [SerializeField] private Button buttonHelp;


    void Awake()
	{
		version.text = Commons.InfoVersionText;
		update.text = Commons.InfoUpdateText;
		// The license text is filled only if the resource exists.
		TextAsset licenseFile = Resources.Load<TextAsset>(Commons.InfoLicenseFilePath);
		if (licenseFile != null)
		{
			license.text = licenseFile.text;
		}

        // The folder chosen by SetSaveFolder is saved in PlayerPrefs; the default is used until
        // one is chosen.
        folderPath = PlayerPrefs.GetString("saveFolder", "D:/Track");
    }

    public void OpenUrl(string url)
	{
		Application.OpenURL(url);
	}

	public void StopTraining()
	{
        buttonHelp.gameObject.SetActive(false);
        MainPanel.SetActive(true);
	}

	public void StartImageTraining()
	{
		// Each call creates a new instance and replaces the stored reference.
		imageTargetMgr = Instantiate(prefabImageTargetmgr);
		MainPanel.SetActive(false);
        ActivateHelpButton();
    }

    public void StartQRTraining()
    {
        qrTargetMgr = Instantiate(prefabQRTargetmgr);
        MainPanel.SetActive(false);
        ActivateHelpButton();
    }

    private void ActivateHelpButton()
    {
        // Listeners are cleared first so repeated starts do not stack duplicate handlers.
        buttonHelp.onClick.RemoveAllListeners();
        buttonHelp.onClick.AddListener(() =>
        {
            Application.OpenURL(Commons.DocumentationURL);
        });
        buttonHelp.gameObject.SetActive(true);
    }

   public void SetSaveFolder(Action callback = null)
    {
        StandaloneFileBrowser.OpenFolderPanelAsync("Select Save Folder", folderPath, false, (string[] path) =>
        {
            // An empty result (the picker was cancelled) keeps the old path and skips the
            // callback.
            if(path.Length > 0)
            {
                folderPath = path[0];
                // Example: "C:\Data\Track" becomes "C:/Data/Track".
                folderPath = folderPath.Replace(@"\", @"/");
                Debug.Log("folder path : " + folderPath);
                PlayerPrefs.SetString("saveFolder", folderPath);
                callback?.Invoke();
            }
        });
    }

    public Texture2D FlipTexture(Texture2D original, bool upSideDown = true)
    {
        Texture2D flipped = new Texture2D(original.width, original.height);
        int x = flipped.width;
        int y = flipped.height;
        for (int i = 0; i < x; i++)
        {
            for (int j = 0; j < y; j++)
            {
                // Vertical flip maps row j to y-j-1: with height 4, row 0 goes to row 3. Otherwise
                // the columns are mirrored instead.
                if (upSideDown)
                    flipped.SetPixel(i, y - j - 1, original.GetPixel(i, j));
                else
                    flipped.SetPixel(x - i - 1, j, original.GetPixel(i, j));
            }
        }
        flipped.wrapMode = original.wrapMode;
        // Apply uploads the set pixels; without it the copy would not show the change.
        flipped.Apply();
        return flipped;
    }
}
