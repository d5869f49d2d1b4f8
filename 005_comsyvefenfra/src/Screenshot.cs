/*
 * A Unity component whose Awake, Start and Update hooks have empty bodies.
 */
using UnityEngine;

namespace com.syvefen.fra
{
	public class Screenshot : MonoBehaviour {

		public void Awake() {

		}

		public void Start() {
			
		}
		
		public void Update()
		{
		}
	}
}
