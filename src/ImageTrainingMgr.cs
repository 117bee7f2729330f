/*
 * Runs a training pass over every image target held by ImageTargetMgr, with one list item per
 * target and an overall progress bar. StartTraining resets the UI, rebuilds the items and starts
 * the Training coroutine. The coroutine handles one target per frame through the synchronous
 * Training(ImageTarget) call. That call loads and trains the image via LibraryInterface and stores
 * a heatmap texture and score on the target. Cancel sets a flag that is checked between targets,
 * and Done hides the panel and notifies ImageTargetMgr.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Cyvitra;

public class ImageTrainingMgr : MonoBehaviour
{
    [SerializeField]
    private GameObject panelTraining;
    [SerializeField]
    private UnityEngine.UI.ProceduralImage.ProceduralImage progress;
    [SerializeField]
    private TextMeshProUGUI progressText;
    [SerializeField]
    private Button btnRestart;
    [SerializeField]
    private Button btnCancel;
    [SerializeField]
    private Button btnDone;

    [SerializeField]
    private Transform contentRoot;
    [SerializeField]
    private ImageTargetTrainingItem prefabTrainingItem;

    // 처리된 퍼센트 (100이 넘어갈 수 있다)
    private float percent;
    // 퍼센트 단위 값
    private float percentVolume;
    private bool isCancel;

    private List<ImageTargetTrainingItem> imageTargetTrainings = new List<ImageTargetTrainingItem>();

    private void Awake()
    {
        btnDone.onClick.AddListener(() =>
        {
            panelTraining.SetActive(false);
            ImageTargetMgr.Instance.DoneTraining();
        });
        btnCancel.onClick.AddListener(() =>
        {
            // The flag is read only before each target starts, so the target already in progress
            // still finishes.
            isCancel = true;
        });
    }

    public void StartTraining()
    {
        progressText.text = "0%";
        progress.fillAmount = 0;
        isCancel = false;

        foreach (var imageTargetTraining in imageTargetTrainings)
        {
            Destroy(imageTargetTraining.gameObject);
        }
        imageTargetTrainings.Clear();

        percent = 0;
        // Each target adds an equal share. For example, 3 targets give 33.33 each. With no targets
        // this float division gives infinity, but the loop never runs.
        percentVolume = 100f / ImageTargetMgr.Instance.imageTargets.Count;

        foreach (var imageTarget in ImageTargetMgr.Instance.imageTargets)
        {
            var trainingItem = Instantiate(prefabTrainingItem, contentRoot);
            trainingItem.SetImageTarget(imageTarget);
            imageTargetTrainings.Add(trainingItem);
        }

        panelTraining.SetActive(true);
        StartCoroutine(Training());
    }

    IEnumerator Training()
    {
        // Waits one frame so the panel and new items are drawn before the blocking training work
        // begins.
        yield return new WaitForEndOfFrame();

        foreach (var imageTargetTraining in imageTargetTrainings)
        {
            if(isCancel == true)
            {
                panelTraining.SetActive(false);
                break;
            }

            // Shows 1 on success and -1 on failure. A failed target does not stop the loop.
            imageTargetTraining.SetProgress(Training(imageTargetTraining.target) ? 1 : -1);

            percent += percentVolume;
            progressText.text = $"{(int)percent}%";
            progress.fillAmount = percent / 100f;
            yield return new WaitForEndOfFrame();
        }

        // Forces 100% because truncating the sum can fall short. For example, 3 × 33.33 shows as
        // 99.
        if(isCancel == false)
        {
            progressText.text = "100%";
            progress.fillAmount = 1f;
            btnCancel.GetComponent<SelectableUIController>().isInteractable = false;
            btnDone.GetComponent<SelectableUIController>().isInteractable = true;
        }
    }

    // DB 라이브러리
    public bool Training(ImageTarget target)
    {
        // 이미지 타겟 이름 지정 
        LibraryInterface.SetTargetName(target.targetInfo.targetName);
        // The physical size is set only when both dimensions are nonzero, scaled by 1/100. For
        // example, 2000 becomes 20.
        if (target.targetInfo.targetWidth != 0 && target.targetInfo.targetHeight != 0)
        {
            LibraryInterface.SetImageSizePhysical(target.targetInfo.targetWidth / 100f, target.targetInfo.targetHeight / 100f);
        }

        // 이미지 타겟 로드
        LibraryInterface.LoadImage(target.filePath);
        // 로드에 실패했으면 예외 처리
        if (!LibraryInterface.IsImageLoaded())
        {
            Debug.LogError("Can not load image: " + target.filePath);
            // Either failure path enables Restart and leaves the target's heatmap unchanged.
            btnRestart.GetComponent<SelectableUIController>().isInteractable = true;
            return false;
        }
        // 학습 시작 
        if (!LibraryInterface.TrainImage())
        {
            Debug.LogError("Can not train image: " + target.filePath);
            btnRestart.GetComponent<SelectableUIController>().isInteractable = true;
            return false;
        }

        int width = 0;
        int height = 0;

        // 히트맵 얻기
        LibraryInterface.GetImageDimensions(true, ref width, ref height);
        // 차원(넓이, 높이), 채널(R,G,B)
        byte[] buffer = new byte[width * height * 3];
        // 배열안에 히트맵 정보 가져옴
        LibraryInterface.GetImage(buffer, buffer.Length, true);

        // 히트맵 텍스쳐 생성
        Texture2D heatmap = new Texture2D(width, height, TextureFormat.RGB24, false, false);
        // The raw data must be exactly width × height × 3 bytes to match RGB24. The buffer above
        // is sized that way, for example 640×480 gives 921600 bytes.
        heatmap.LoadRawTextureData(buffer);
        heatmap.wrapMode = TextureWrapMode.Clamp;
        heatmap.Apply();

        // 이미지 타겟 히트맵에 텍스처 넣음
        target.heatmap.heatmap = heatmap;
        // 이미지 타겟 히트맵 점수
        target.heatmap.score = LibraryInterface.GetImageTargetScore() * 100;

        return true;
    }
}
