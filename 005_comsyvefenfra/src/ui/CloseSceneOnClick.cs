/*
 * Unloads the component's own scene on the Update after OnClick. It parses the scene name
 * case-insensitively into a LoadableScene, and an unmatched name makes Enum.Parse throw.
 */
namespace com.syvefen.fra.ui {
	using com.syvefen.fra.utils;
	using UnityEngine;

	public class CloseSceneOnClick : MonoBehaviour {

		bool _close = false;

		public void OnClick()
		{
			_close = true;
		}

		void Update()
		{
			if(_close)
			{
				ChangeScene.LoadableScene currentScene = (ChangeScene.LoadableScene) System.Enum.Parse(typeof(ChangeScene.LoadableScene), this.gameObject.scene.name, true);
				ChangeScene.UnloadScene(currentScene);
				_close = false;
			}
		}

	}
}
