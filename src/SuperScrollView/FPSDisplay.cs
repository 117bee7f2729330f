/*
 * Shows a smoothed frames-per-second count as a green label in the top-left corner of the screen.
 */
using UnityEngine;

namespace SuperScrollView
{
	public class FPSDisplay : MonoBehaviour
	{
		float deltaTime = 0f;

		GUIStyle mStyle = null;
		void Awake()
		{
			mStyle = new GUIStyle();
			mStyle.alignment = TextAnchor.UpperLeft;
			mStyle.normal.background = null; //将黑色图片替换成背景  
			//定义字体大小  
			mStyle.fontSize = 25;
			//定义字体颜色  
			mStyle.normal.textColor = new Color(0, 1, 0, 1.0f);
		}

		private void Update()
		{
			// Moves the average 10% toward each new frame time: an average of 0.02 and a 0.03
			// frame give 0.021.
			deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
		}

		void OnGUI()
		{
			int w = Screen.width, h = Screen.height;

			//定义矩形的大小  
			Rect rect = new Rect(0, 0, w, h * 2 / 100);


			float fps = 1.0f / deltaTime;

			string text = string.Format("   {0:0.} FPS", fps);

			//显示内容  
			GUI.Label(rect, text, mStyle);
		}
	}
}
