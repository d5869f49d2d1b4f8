/*
 * Moves a RectTransform's anchored position between two points by a clamped fraction.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes.postGame
{
	public class PostGameTransition
	{
		public RectTransform ToMove;
		public Vector3 StartPosition;
		public Vector3 EndPosition;

		public void Lerp(float perc)
		{
			perc = Mathf.Clamp01(perc);

			ToMove.anchoredPosition3D = Vector3.Lerp(StartPosition, EndPosition, perc);
		}
	}
}
