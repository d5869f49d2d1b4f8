/*
 * Click hook that loads SceneToOpen through ChangeScene.LoadScene, passing the component's
 * Additive and Android back-button flags.
 */
namespace com.syvefen.fra.ui
{
	using UnityEngine;
	using com.syvefen.fra.utils;

	public class OpenSceneOnClick : MonoBehaviour
	{
		public ChangeScene.LoadableScene SceneToOpen;
		public bool Additive;
		public bool RemoveOnAndroidBackButton;

		public void OnClick()
		{
			ChangeScene.LoadScene(SceneToOpen, Additive, RemoveOnAndroidBackButton);
		}
	}
}
