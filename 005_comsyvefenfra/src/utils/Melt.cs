/*
 * Shrinks an object by setting its scale to the remaining Timer once that drops below one second.
 * It then destroys only this component and leaves the object itself.
 */
using UnityEngine;

namespace com.syvefen.fra.utils{
	public class Melt : MonoBehaviour {
		public float InstantMeltChance = 0.0f;
		public float Timer = 3.0f;
		public bool RandomTimer = false;
		public bool ScaleDown = true;

		private void Start()
		{
			if (InstantMeltChance > 0.0f)
			{
				float rand = UnityEngine.Random.Range(0.0f, 1.0f);
				if (rand<InstantMeltChance)
					Timer = 1.0f; // to get the append to go through the end.
			}

			if (Timer > 1.0f)
			{
				// A Timer of 3 becomes a random value between 1 and 3, so shrinking starts after 0
				// to 2 seconds.
				Timer = UnityEngine.Random.Range(1.0f, Timer);
			}

			if (ScaleDown && Timer < 1.0f)
			{
				Timer = 1.0f;
			}
		}

		private void Update()
		{
			//-- Timer
			Timer -= Time.deltaTime;
			if (Timer < 1.0f)
			{
				// scale by timer
				transform.localScale = Vector3.one*Timer;
			}
			if (Timer <= 0.0f)
			{
				Destroy(this);
			}

		}

	}
}
