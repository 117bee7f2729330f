/*
 * Pairs a display name with a scene name, both set at construction.
 */
using UnityEngine;

namespace SuperScrollView
{
	public class SceneNameInfo
	{
		public SceneNameInfo(string name,string sceneName)
		{
			mName = name;
			mSceneName = sceneName;
		}
		public string mName;
		public string mSceneName;
	}
}
