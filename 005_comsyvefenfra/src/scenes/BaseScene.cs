/*
 * Base for scene root behaviours. It keeps a static list of live scenes, counts input-locking
 * scenes, enables the canvas raycaster on enter, and offers empty hooks for server responses and
 * screenshots. A scene joins Scenes in Start and leaves it in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using com.syvefen.core.network.json;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace com.syvefen.fra.scenes
{
	public class BaseScene : MonoBehaviour
	{
		#region PUBLIC
		public Canvas Canvas;
		public bool InputLock = false;
		/// <summary>
		/// Raised in Awake and lowered in OnDestroy by scenes whose InputLock is set, so it counts
		/// the live locking scenes; changing InputLock in between unbalances it.
		/// </summary>
		public static int InputLockCount = 0;
		protected GraphicRaycaster _graphicRaycater;
		#endregion 

		#region PRIVATE STATIC
		private static readonly List<BaseScene> _scenes = new List<BaseScene>();
		#endregion 

		#region PUBLIC STATIC
		public static List<BaseScene> Scenes
		{
			get
			{ 
				return _scenes;
			}
		}
		#endregion 

		#region Unity Methods
		protected virtual void Start ()
		{
			_scenes.Add(this);

			if (!Canvas)
			{
				Debug.LogError("Did you forget to link the Canvas to the scene file? "+SceneManager.GetActiveScene().name +"   " + name);
			}else{
				_graphicRaycater = Canvas.GetComponent<GraphicRaycaster>();
			}
		}
		protected virtual void Awake()
		{
			if (InputLock)
			{
				InputLockCount++;
			}
		}
		void OnDrawGizmos()
		{
		}
		protected virtual void OnDestroy()
		{
			if (InputLock)
			{
				InputLockCount--;
				if (InputLockCount < 0 ) 
				{
					Debug.LogError("BaseScene::OnDestroy() Wut?");
				}
			}
			_scenes.Remove(this);
		}
		#endregion 

		#region PUBLIC
		public virtual void SuccessCallback(Response response)
		{
		}
		public virtual void OnScroll()
		{
		}
		public virtual void OnEnterScene()
		{
			if (_graphicRaycater)
			{
				_graphicRaycater.enabled = true;
			}
		}
		public virtual void OnLeaveScene()
		{
			if (_graphicRaycater)
			{
			}
		}
		public virtual void ErrorCallback(Response response)
		{
		}
		/// <summary>
		/// Without a linked Canvas it logs an error and changes nothing.
		/// </summary>
		public void SetSortingOrder(int value)
		{
			if (Canvas == null)
			{
				Debug.LogError("Link the Canvas to me to apply sorting order!");
				return;
			}

			Canvas.sortingOrder = value;
		}
		#endregion 

		#region ShareSocial

		public void ShareScreenshot()
		{
			StartCoroutine(TakeScreenshotAndShare());
		}
		/// <summary>
		/// Waits one frame, hides every object tagged ShareButton and calls ReadyForScreenshot. It
		/// then waits for the end of the frame so that ReadPixels copies the finished render. The
		/// PNG is named by UTC ticks in persistentDataPath. After sharing, the same hidden objects
		/// are shown again and RevertAfterScreenshot runs.
		/// </summary>
		public IEnumerator TakeScreenshotAndShare()
		{
			yield return null;

			GameObject[] objs = GameObject.FindGameObjectsWithTag("ShareButton");
			foreach(GameObject o in objs)
			{
				o.SetActive(false);
			}

			ReadyForScreenshot();

			// Wait till the last possible moment before screen rendering to hide the UI
			yield return new WaitForEndOfFrame();

			// Create a texture the size of the screen 
			string fileName = Application.persistentDataPath + "/"+System.DateTime.UtcNow.Ticks+".png";
			Texture2D tex = new Texture2D(Screen.width, Screen.height);

			// Read screen contents into the texture 
			tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
			tex.Apply();

			// Encode texture into PNG 
			System.IO.File.WriteAllBytes(fileName, tex.EncodeToPNG());

			utils.ShareSocialMedia.ShareImage(fileName, string.Empty, string.Empty, string.Empty);

		
			foreach(GameObject o in objs)
			{
				o.SetActive(true);
			}

			RevertAfterScreenshot();
		}

		protected virtual void ReadyForScreenshot()
		{
		}
		protected virtual void RevertAfterScreenshot()
		{
		}


		#endregion
	}

}
