namespace com.syvefen.fra.utils
{
	using UnityEngine;


	public class CanvasGroupUtil
	{
		public CanvasGroupUtil()
		{
		}

		/// <summary>
		/// Hides and disables input together; a hidden group never blocks raycasts for what lies
		/// beneath.
		/// </summary>
		public static void ToggleCanvasGroup(CanvasGroup group, bool active)
		{
			group.alpha = active ?  1f : 0f;
			group.interactable = active;
			group.blocksRaycasts = active;
		}
	}
}
