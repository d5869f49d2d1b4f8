using UnityEngine;

namespace com.syvefen.fra.utils
{
	/// <summary>
	/// Destroys its own game object after lifetime seconds of scaled time.
	/// </summary>
	public class DestroyAfterDelay : MonoBehaviour
	{
		private float startTime;
		public float lifetime = 3.0f;
		// Use this for initialization
		
		void Awake ()
		{
			startTime = 0;
		}

		// Update is called once per frame
		void Update () {
        
			startTime += Time.deltaTime;
			if (startTime > lifetime)
			{
				Destroy(gameObject);
			}
		}
	}
}
