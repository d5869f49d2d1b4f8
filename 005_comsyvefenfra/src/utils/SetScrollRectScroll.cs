/*
 * Click handler that asks SceneController to scroll to ScrollTarget, passing true.
 */
using UnityEngine;
using com.syvefen.fra.globals;

namespace com.syvefen.fra.utils {
	public class SetScrollRectScroll : MonoBehaviour {

		void Start () {
		}

        public float ScrollTarget;
		public void OnClick() {
			SceneController.Instance.SetScrollRectScroll(ScrollTarget, true);
		}
		
		void Update () {
		
		}
	}
}
