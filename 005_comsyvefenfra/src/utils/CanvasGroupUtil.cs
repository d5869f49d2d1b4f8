/*
 * Extension that shows or hides a CanvasGroup fully by setting alpha, interactability and raycast
 * blocking together.
 */
namespace com.syvefen.fra.utils
{
	using UnityEngine;


	public static class CanvasGroupUtil
	{

		public static void ToggleCanvasGroup(this CanvasGroup group, bool active)
		{
			group.alpha = active ?  1f : 0f;
			group.interactable = active;
			group.blocksRaycasts = active;
		}
	}
}
