using UnityEngine;

namespace com.syvefen.fra.utils {
	public class SpinImage : MonoBehaviour {

		void Start () {
		
		}
		
		// Update is called once per frame
		void Update () {
			// Turns at 125 degrees per second; the negative sign reverses the set direction.
			transform.Rotate(VectorUtils.SawbladeLoadingIconRotateDir * Time.deltaTime * -125);
		}
	}
}
