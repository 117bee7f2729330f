/*
 * Fills a dropdown with "None" and then each installed printer, and prints a Texture2D to the
 * selected printer through a System.Drawing PrintDocument. Start must run first because it creates
 * the document that Print and OnDestroy use. Each call to Print swaps out the previous page
 * handler, so a job draws only the texture given last. The handler copies the pixels into a bitmap
 * and draws it as a square of the given size in millimetres, with a light grey border. EndPrint
 * only logs whether the job was cancelled.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 印刷機能
/// </summary>
public class PrinterDevices : MonoBehaviour
{
    //印刷機の選択
    [SerializeField]
    private TMP_Dropdown dropdown;

    private System.Drawing.Printing.PrintDocument pDoc;

    private System.Drawing.Printing.PrintPageEventHandler printPageHandler;

    private void Start()
    {
        pDoc = new System.Drawing.Printing.PrintDocument();
        pDoc.EndPrint += PDoc_EndPrint;
        List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();
        options.Add(new TMP_Dropdown.OptionData("None"));
        // Because "None" is added first, the entry at index i+1 names InstalledPrinters[i].
        for (int i = 0; i < System.Drawing.Printing.PrinterSettings.InstalledPrinters.Count; i++)
        {
            var option = new TMP_Dropdown.OptionData(System.Drawing.Printing.PrinterSettings.InstalledPrinters[i]);
            options.Add(option);
        }

        // Fewer than two entries means the list holds only "None".
        if (options.Count < 2)
        {
            Debug.Log("No printer connected");
        }

        dropdown.AddOptions(options);
        // Selects the entry whose text matches the document's default printer name; FindIndex
        // returns -1 when no entry matches.
        dropdown.value = dropdown.options.FindIndex((x) => x.text == pDoc.PrinterSettings.PrinterName);
    }

    private void OnDestroy()
    {
        pDoc.EndPrint -= PDoc_EndPrint;
        // This clears every listener, including those added through SetOnChange.
        dropdown.onValueChanged.RemoveAllListeners();
    }

    /// <summary>
    /// 印刷機を選択するのboxをOnchangeメッセージをセット
    /// </summary>
    public void SetOnChange(UnityAction<int> onChange)
    {
        // The listener receives the new index, where 0 means "None".
        this.dropdown.onValueChanged.AddListener(onChange);
    }

    private void PDoc_EndPrint(object sender, PrintEventArgs e)
    {
        // A cancelled job is logged as a failure and nothing else happens.
        if (e.Cancel)
        {
            Debug.Log("Printing failed. Please try again later.");
            return;
        }
        Debug.Log("Printing succeeded");
    }

    /// <summary>
    /// 印刷
    /// </summary>
    /// <param name="t2d"></param>
    /// <param name="size"></param>
    public void Print(Texture2D t2d, float size)
    {
        // size is the printed side length in millimetres, because the page unit is set to
        // millimetres below.
        if (size <= 0)
        {
            Debug.LogError("error : size is 0");
            return;
        }

        if (t2d == null)
        {
            Debug.LogError("Failed to create texture");
            return;
        }

        // Index 0 is the "None" entry, which names no printer.
        if (dropdown.value == 0)
        {
            Debug.LogError("error : no printer selected");
            return;
        }

        pDoc.PrinterSettings.PrinterName = dropdown.options[dropdown.value].text;
        // Without this step, handlers from earlier calls would also draw their textures on the
        // same page.
        if (printPageHandler != null)
        {
            pDoc.PrintPage -= printPageHandler;
        }
        printPageHandler = (sender, e) =>
        {
            e.Graphics.Clear(System.Drawing.Color.White);
            var data = t2d.EncodeToPNG();

            //ピクセルからビットマップに変換
            System.Drawing.Bitmap image = new System.Drawing.Bitmap(t2d.width, t2d.height);

            for (int y = 0; y < t2d.height; y++)
            {
                // GetPixel needs a CPU-readable texture. Channels from 0 to 1 are scaled by 255
                // and truncated, so 0.5 becomes 127.
                for (int x = 0; x < t2d.width; x++)
                {
                    // Texture2Dからピクセルを取得
                    UnityEngine.Color unityColor = t2d.GetPixel(x, y);

                    // UnityEngineのColorからSystem.Drawing.Colorに変換
                    System.Drawing.Color systemColor = System.Drawing.Color.FromArgb(
                        (int)(unityColor.a * 255), // アルファ値
                        (int)(unityColor.r * 255), // 赤
                        (int)(unityColor.g * 255), // 緑
                        (int)(unityColor.b * 255)  // 青
                    );

                    // Bitmapにピクセルを設定 (UnityのY座標は反転しているので調整)
                    image.SetPixel(x, image.Height - y - 1, systemColor);
                }
            }

            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            e.Graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            // From here on, every coordinate and size is in millimetres.
            e.Graphics.PageUnit = System.Drawing.GraphicsUnit.Millimeter;

            //ゴミ取り線
            System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(221, 221, 221), 0.5f);
            // The border sits 0.5 mm outside the image: with size 50, the image spans 10 to 60 and
            // the border spans 9.5 to 60.5.
            e.Graphics.DrawRectangle(pen, 9.5f, 9.5f, size + 1, size + 1);
            e.Graphics.DrawImage(image, new System.Drawing.RectangleF(10, 10, size, size));
            pen.Dispose();
            image.Dispose();
        };
        pDoc.PrintPage += printPageHandler;

        // The handler never sets HasMorePages, so each job prints a single page.
        pDoc.Print();
    }
}
