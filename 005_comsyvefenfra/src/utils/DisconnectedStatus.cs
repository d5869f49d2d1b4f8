/*
 * Shows the canvas group while the social server is disconnected or unauthenticated and hides it
 * otherwise; alpha is only written when it is exactly 0 or 1, so values in between set elsewhere
 * are left alone.
 */
using com.syvefen.fra.network.entrypoint;
using UnityEngine;

namespace com.syvefen.fra.utils
{
	public class DisconnectedStatus : MonoBehaviour
	{
		public CanvasGroup CanvasGroup;

		// Update is called once per frame
		private void Update () {
		        
			if (SocialServer.Instance.IsConnected() && SocialServer.Instance.Authenticated)
			{
				if (CanvasGroup.alpha == 1)
				{
					CanvasGroup.alpha = 0;
				}
			}
			else if (CanvasGroup.alpha == 0)
			{
				CanvasGroup.alpha = 1;
			}

		}
	}
}
