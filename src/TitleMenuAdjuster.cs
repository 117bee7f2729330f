/*
 * Moves this object's RectTransform onto its anchor point at zero offset.
 */
using UnityEngine;

public class TitleMenuAdjuster : MonoBehaviour
{	
	public void SetPosXToZero()
	{
		var parent = GetComponent<RectTransform>();
		parent.anchoredPosition = Vector2.zero;
	}
}
