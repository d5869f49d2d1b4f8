/*
 * Component for a crate list cell that holds references to its name and number Text labels.
 */
namespace com.syvefen.fra.ui {
	using UnityEngine;
	using UnityEngine.UI;
	using com.syvefen.fra.config;
	using com.syvefen.fra.model;

	public class CrateCell : MonoBehaviour {
		public Text Name;
		public Text Num;

		void Start () {
			
		}
		
		void Update () {
			
		}

		public void OnClick()
		{
		}
	}
}
