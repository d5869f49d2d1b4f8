using UnityEngine;

namespace com.syvefen.fra.utils
{
	/// <summary>
	/// Deactivates RootObject once Lifetime seconds have passed; a Lifetime of zero or less means
	/// it never hides.
	/// </summary>
	public class DeactivateAfterDelay : MonoBehaviour
	{
		private float _startTime;
		public GameObject RootObject;
		public float Lifetime = 3.0f;
		// Use this for initialization
		
		void Awake ()
		{
			_startTime = 0;
		}

		/// <summary>
		/// Restarts the timer, for example when the pooled object is shown again.
		/// </summary>
		public void Reset()
		{
			_startTime = 0;
		}
		// Update is called once per frame
		void Update () {
        
			_startTime += Time.deltaTime;
			if (Lifetime > 0 && _startTime > Lifetime)
			{
				RootObject.SetActive(false);
			}
		}
	}
}
