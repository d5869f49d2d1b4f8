/*
 * Fits a particle system to an x by y area. The emitter radius is half of x, the rate grows with
 * x, the speed with baseRate, and the lifetime is y divided by the speed. An x of 28 gives a rate
 * of 20.
 */
using UnityEngine;

namespace com.syvefen.fra.utils
{
	[System.Serializable]
	public class ParticleArea : MonoBehaviour
	{
		public ParticleSystem ParticleSystem;

		public float BaseEmissionWidth = 14.0f;

		public int BaseEmissionRate = 10;

		public float BaseParticleSpeed = 5.0f;

		public void RefreshSystem(float x, float y, float baseRate)
		{
			var shape = ParticleSystem.shape;
			shape.radius = x/2.0f;

			var emission = ParticleSystem.emission;
			var rateOverTime = x/BaseEmissionWidth*BaseEmissionRate;
			emission.rate = new ParticleSystem.MinMaxCurve(rateOverTime);

			float newSpeed = baseRate/40.0f*BaseParticleSpeed;
			ParticleSystem.startSpeed = newSpeed;
			// With baseRate 40 and y 10, the speed is 5 and the lifetime 2.
			ParticleSystem.startLifetime = y/newSpeed;

		}
	}
}
