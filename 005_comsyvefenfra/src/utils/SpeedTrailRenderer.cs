/*
 * Awake stores the starting world position and the attached Rigidbody2D; the class has no other
 * behaviour.
 */
using UnityEngine;

namespace com.syvefen.fra.utils {
	public class SpeedTrailRenderer : MonoBehaviour {

		public Vector3 Speed = Vector3.zero;
		public float maxSpeed;
		private Vector3 lastPos;
		private Vector3 currentPos;
		private Rigidbody2D body;

		// Use this for initialization
		void Awake() {
			lastPos = transform.position;
			body = GetComponent<Rigidbody2D>();
		}
	}
}
