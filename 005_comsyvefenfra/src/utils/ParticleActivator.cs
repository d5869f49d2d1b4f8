/*
 * Starts and stops a particle effect as the inherited Active state changes. On first activation it
 * instantiates the Particles prefab once as a child of this object.
 */
using UnityEngine;

namespace com.syvefen.fra.utils{
	public class ParticleActivator: VisualActivator {

		public GameObject Particles;

		private ParticleSystem _particles;

		private bool _isPlaying = false;

		public bool SmoothOff = false;
		private bool _forceOff = false;

		private void Update()
		{
			if (SmoothOff)
			{
				if (_particles != null && _isPlaying)
				{
					float lifetime = _particles.startLifetime;

					//Note why is there a dependency between the Particle System and the PU's.
					float timedLife = MyPowerup.MaxLifetime - MyPowerup.LifeTime;

					if (lifetime > MyPowerup.MaxLifetime)
					{
						//Tearing can not be fixed in Unity.. 
						Debug.LogWarning("Particle system can not handle SmoothOff, lifetime too long");
					}

					// With SmoothOff, the effect turns off once MaxLifetime minus LifeTime is
					// below the particle lifetime. With MaxLifetime 10 and a startLifetime of 2,
					// that happens once LifeTime is above 8.
					if (timedLife < lifetime)
					{
						// _forceOff is never cleared, so the effect stays off afterwards even if
						// Active is set true again.
						_forceOff = true;
						Active = false;
					}
				}
			}
		}


		protected override void OnActiveChange()
		{
			bool isActive = Active;
			if (_forceOff)
			{
				isActive = false;
			}

			if (isActive)
			{
				if (!_isPlaying)
				{
					if (Particles != null)
					{
						if (_particles == null)
						{
							_particles = GameObject.Instantiate(Particles).GetComponent<ParticleSystem>();
							_particles.transform.position = transform.position;
							_particles.transform.parent = transform;
						}

						if (_particles != null)
						{
							_particles.Play();
						}
						else
						{
							Debug.LogWarning("Particle could not be created");
						}
					}

					// Marked as playing even when no Particles prefab is set, so the next
					// deactivation only clears the flag.
					_isPlaying = true;
				}
			}
			else
			{
				if (_isPlaying)
				{
					if (_particles != null)
					{
						_particles.Stop();
					}
					_isPlaying = false;
				}
			}
		}
	}
}
