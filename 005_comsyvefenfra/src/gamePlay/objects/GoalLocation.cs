/*
 * Publishes the goal's position in a static field when the object wakes, also in edit mode because
 * of ExecuteInEditMode.
 */
using UnityEngine;

using com.syvefen.fra.powerups;

namespace com.syvefen.fra.gamePlay.objects { 
	[ExecuteInEditMode]
	public class GoalLocation : MonoBehaviour

		
	{
		public static Vector3 Position = new Vector3();
		
		
		public void Awake() {
			
			// The last goal object to wake sets the shared value.
			Position = transform.position;
			
		}
		public void Start ()
		{
		}
		
		public void Update ()
		{
			
			
		}
		
		void UpdateEditor()
		{
			float len = 100;
			Debug.DrawLine((transform.position + (Vector3.up * len)), (transform.position - (Vector3.up * len)), Color.white);
		}


	}
}
