/*
 * Stores the local time in pauseTime whenever the application is paused.
 */
using UnityEngine;

namespace com.syvefen.fra.utils{
	public class PauseDebugger : MonoBehaviour {
		System.DateTime pauseTime;

		void OnApplicationPause(bool paused)
		{
			if (paused)
				pauseTime = System.DateTime.Now;
			else
			{
				System.DateTime now = System.DateTime.Now;
			}
		}
	}
}
