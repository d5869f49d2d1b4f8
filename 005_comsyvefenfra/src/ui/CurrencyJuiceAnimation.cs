/*
 * Spawns currency sprites that fly from a start point to an end point on a wavy, optionally arced
 * path. The static Create*Animation factories turn an amount into a particle count and instantiate
 * the animator prefab. LoadCoinParticleResources must run first, since it loads that prefab. The
 * factories then put it on the UIOverlay layer and call Init, which creates every particle hidden
 * at scale zero. Update releases particles on a time accumulator, moves each one for its travel
 * time and then destroys it. Once both lists are empty, it destroys the animator itself. A sound
 * starts late in the oldest live particle's flight and stops on destroy.
 */
namespace com.syvefen.fra.ui {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using com.syvefen.fra.config;
	using com.syvefen.fra.model;
	using com.syvefen.fra.utils;
	using UnityEngine;
	using UnityEngine.UI;

	public class CurrencyJuiceAnimation : MonoBehaviour {
		[Header("Prefabs")]
		public GameObject CoinParticle;
		public GameObject GemParticle;
		public GameObject RatingParticle;
		public GameObject XpParticle;
		[Header("Arc settings")]
		public bool TravelInArc;
		public float ArcScale;
		/// <summary>
		/// These ranges serve only as min/max pairs for random offsets added to the start and end
		/// positions.
		/// </summary>
		public RangeAttribute StartOffsetXRange = new RangeAttribute(-0.5f, 0.5f);
		public RangeAttribute StartOffsetYRange = new RangeAttribute(-0.25f, 0.25f);
		public RangeAttribute EndOffsetXRange = new RangeAttribute(-0.5f, 0.5f);
		public RangeAttribute EndOffsetYRange = new RangeAttribute(-0.25f, 0.25f);
		public RangeAttribute Amplitude = new RangeAttribute(.15f, .45f);

		/// <summary>
		/// Interval in seconds between releases, compared against summed Time.deltaTime. The
		/// factories pass 1/count.
		/// </summary>
		private float _msBetweenParticles;
		private float _timeToReachGoal;
		/// <summary>
		/// Frame time carried over between frames, so releases keep a steady rate at any frame
		/// rate.
		/// </summary>
		private float _particleAccumulator;
		private Vector3 _startPosition;
		private Vector3 _endPosition;
		/// <summary>
		/// Created but not yet released particles, held at scale zero.
		/// </summary>
		private List<CurrencyJuiceParticle> _particlesToActivate;
		/// <summary>
		/// Particles in flight, updated each frame until their travel time has passed.
		/// </summary>
		private List<CurrencyJuiceParticle> _activatedParticles;
		public SpriteMapper SpriteMapper;
		/// <summary>
		/// Static, so one loaded prefab is shared by every factory call.
		/// </summary>
		static GameObject CoinParticleAnimator;
		private bool _startedSounds = false;
		/// <summary>
		/// Fraction of a particle's flight at which the sound may start.
		/// </summary>
		private float StartSoundsAtParticleLifetimePerc = 0.8f;

		/// <summary>
		/// Loads only while the cached prefab is null, so repeat calls do nothing.
		/// </summary>
		public static void LoadCoinParticleResources() {
			if(CoinParticleAnimator == null)
			{
				Debug.Log("Resources.Load CoinParticleAnimator");
				CoinParticleAnimator = Resources.Load<GameObject>("Prefab/ParticleEffects/CoinParticleAnimator");
			}
		}

		/// <summary>
		/// Currencies without their own prefab fall back to the coin particle.
		/// </summary>
		private GameObject GetCorrectPrefab(Product.ECurrency particleType) {
			switch(particleType) {
				case Product.ECurrency.COINS:
					return this.CoinParticle;
				case Product.ECurrency.GEMS:
					return this.GemParticle;
				case Product.ECurrency.Xp:
					return this.XpParticle;
				case Product.ECurrency.Rating:
					return this.RatingParticle;
				default:
					return this.CoinParticle;
			}
		}

		private void OnDestroy() {
			StopSounds();
		}

		/// <summary>
		/// Overrides TravelInArc and the amplitude range whatever the inspector holds, then builds
		/// every particle up front. Rating particles all share one league icon, looked up once from
		/// the player's league.
		/// </summary>
		public void Init(Product.ECurrency particleType, int numberToCreate,
			float msBetweenParticles, float reachTime,
			Vector3 start, Vector3 end, float arc = -2.5f) {
			CurrencyJuiceSounds.JuiceInit(particleType);

			this.TravelInArc = true;
			this.ArcScale = arc;
			this.Amplitude = new RangeAttribute(.07f, .25f);

			this._msBetweenParticles = msBetweenParticles;
			this._timeToReachGoal = reachTime;
			
			this._particlesToActivate = new List<CurrencyJuiceParticle>(numberToCreate);
			this._activatedParticles = new List<CurrencyJuiceParticle>(numberToCreate);
			
			this._startPosition = start;
			this._endPosition = end;

			int league = Storage.Instance.PlayerAccount.League;

			Sprite leagueIcon = null;
			if(particleType == Product.ECurrency.Rating) {
				leagueIcon = SpriteMapper.GetLeagueIcon(league);
			}

			for(int i = 0; i < numberToCreate; i++) {
				CurrencyJuiceParticle particle = GameObject.Instantiate(this.GetCorrectPrefab(particleType)).GetComponent<CurrencyJuiceParticle>();
				if(particleType == Product.ECurrency.Rating) {
					particle.ParticleImage.sprite = leagueIcon;
				}
				// Parenting with worldPositionStays false and then setting the world position
				// places each particle exactly at start.
				particle.transform.SetParent(this.transform, false);
				// Zero scale hides the particle until Update releases it.
				particle.transform.localScale = VectorUtils.SetAllVectorComponentsTo(particle.transform.localScale, 0);
				particle.Amplitude = UnityEngine.Random.Range(this.Amplitude.min, this.Amplitude.max);
				particle.RandomStartOffset = new Vector3(UnityEngine.Random.Range(this.StartOffsetXRange.min, this.StartOffsetXRange.max),
					UnityEngine.Random.Range(this.StartOffsetYRange.min, this.StartOffsetYRange.max), 0f);
				particle.RandomEndOffset = new Vector3(UnityEngine.Random.Range(this.EndOffsetXRange.min, this.EndOffsetXRange.max),
					UnityEngine.Random.Range(this.EndOffsetYRange.min, this.EndOffsetYRange.max), 0f);
				// A random phase in [-2π, 2π] so particles don't wobble in step.
				particle.RandomPiShift = UnityEngine.Random.Range(-Mathf.PI * 2, Mathf.PI * 2);
				particle.transform.position = start;
				particle.ParentAnimation = this;
				this._particlesToActivate.Add(particle);
			}

		}

		/// <summary>
		/// Plays at most once, only for the particle at index 0, and only once it is at least 80%
		/// through its flight.
		/// </summary>
		private void StartSounds(float TimePerc, int particleIndex) {
			if(_startedSounds) { return; }
			if(particleIndex != 0) { return; }
			if(TimePerc < StartSoundsAtParticleLifetimePerc) { return; }
			CurrencyJuiceSounds.PlaySound(true, false);
			_startedSounds = true;
		}

		private void StopSounds() {
			// Stops the sound only if it was started, so destroying before any sound plays calls
			// nothing.
			if(!_startedSounds) { return; }
			CurrencyJuiceSounds.PlaySound(false, false);
		}

		public void Update() {
			// Unity's Destroy takes effect after the current frame, so the rest of this Update
			// still runs on empty lists.
			if(this._particlesToActivate.Count <= 0 && this._activatedParticles.Count <= 0) {
				GameObject.Destroy(this.gameObject);
			}

			DateTime currentTime = DateTime.UtcNow;
			float dt = Time.deltaTime;
			if(this._particlesToActivate.Count > 0) {
				this._particleAccumulator += dt;
				// Several particles can release in one frame: with a 0.02 s interval, a 0.05 s
				// frame releases two and carries 0.01 s.
				while(this._particleAccumulator >= this._msBetweenParticles && this._particlesToActivate.Count > 0) {
					this._particleAccumulator -= this._msBetweenParticles;

					// Releases from the end of the list, so the last particle created flies first.
					CurrencyJuiceParticle particleToActivate = this._particlesToActivate[this._particlesToActivate.Count - 1];
					this._activatedParticles.Add(particleToActivate);
					this._particlesToActivate.RemoveAt(this._particlesToActivate.Count - 1);

					particleToActivate.StartedAt = currentTime;
					particleToActivate.transform.localScale = VectorUtils.SetAllVectorComponentsTo(particleToActivate.transform.localScale, 1);
				}
			}

			if(this._activatedParticles.Count > 0) {
				// Iterating backwards keeps RemoveAt from skipping the next element.
				for(int i = this._activatedParticles.Count - 1; i >= 0; i--) {
					CurrencyJuiceParticle particle = this._activatedParticles[i];
					// Flight time is measured with the wall clock in StartedAt, not with scaled
					// game time.
					double timePassed = (currentTime - particle.StartedAt).TotalSeconds;

					if(timePassed >= this._timeToReachGoal) {
						this._activatedParticles.RemoveAt(i);
						GameObject.Destroy(particle.gameObject);
					} else {
						float timeRatio = (float)(timePassed / this._timeToReachGoal);
						StartSounds(timeRatio, i);

						// The wobble runs two full sine cycles over the trip, shifted by each
						// particle's random phase.
						float sinRatio = Mathf.Sin((Mathf.PI * 4 + particle.RandomPiShift) * timeRatio);
						float distFromCenterLine = sinRatio * particle.Amplitude;
						// The wobble distance is split into x and y with the sine and cosine of
						// this angle. The angle is between the offset start and end position
						// vectors, less 90.
						float angle = Vector3.Angle(this._startPosition + particle.RandomStartOffset, this._endPosition + particle.RandomEndOffset) - 90f;
						float offsetX = -distFromCenterLine * Mathf.Sin(angle);
						float offsetY = distFromCenterLine * Mathf.Cos(angle);

						//Gently interpolate particles scale so that they gradually grow and shrink
						if(timeRatio <= 0.2) {
							float particleScaleRatio = (float) (timeRatio / 0.2);
							particle.transform.localScale = VectorUtils.SetAllVectorComponentsTo(particle.transform.localScale, particleScaleRatio);
						} else if(timeRatio >= 0.8) {
							float particleScaleRatio = 1 - (float) ((timeRatio - 0.8) / 0.2);
							particle.transform.localScale = VectorUtils.SetAllVectorComponentsTo(particle.transform.localScale, particleScaleRatio);
						} else {
							particle.transform.localScale = VectorUtils.SetAllVectorComponentsTo(particle.transform.localScale, 1);
						}

						float arcOffset = 0;
						if(this.TravelInArc) {
							// The arc peaks at mid-trip: at 0.5 the y offset equals ArcScale, so
							// the default -2.5 bends the path downward.
							arcOffset = Mathf.Sin(timeRatio * Mathf.PI) * this.ArcScale;
						}

						particle.transform.position = Vector3.Lerp(this._startPosition + particle.RandomStartOffset, this._endPosition + particle.RandomEndOffset, timeRatio) +
							new Vector3(offsetX, offsetY + arcOffset, 0);
					}
				}
			}
		}

		/// <summary>
		/// Tiers divide large amounts: 5000 becomes 357, and 20000 becomes 1000 after the cap.
		/// Amounts under 25 stay unchanged. A count of 0 makes the interval infinite, and Init
		/// creates no particles, so the animator destroys itself on its first Update.
		/// </summary>
		public static CurrencyJuiceAnimation CreateCoinAnimation(Transform anchor, Vector3 startPosition, Vector3 endPosition, int count, Product.ECurrency currency = Product.ECurrency.COINS) {
			//Calculate a proper number to spawn
			if(count >= 14000) {
				count /= 20;
				if(count > 1000) {
					count = 1000;
				}
			} else if(count >= 8000) {
				count /= 16;
			} else if(count >= 4000) {
				count /= 14;
			} else if(count >= 2000) {
				count /= 12;
			} else if(count >= 1500) {
				count /= 9;
			} else if(count >= 900) {
				count /= 8;
			} else if(count >= 600) {
				count /= 7;
			} else if(count >= 300) {
				count /= 6;
			} else if(count >= 100) {
				count /= 5;
			} else if(count >= 50) {
				count /= 4;
			} else if(count >= 25) {
				count /= 2;
			}

			// Releases are spread over one second and each flight lasts one second, so the whole
			// burst takes about two seconds.
			float timeToRun = 2.0f;
			float timeToReachFinal = 1.0f;
			float averageMsPerParticle = (timeToRun - timeToReachFinal) / count;

			GameObject juiceAnimation = GameObject.Instantiate(CoinParticleAnimator);
			juiceAnimation.transform.SetParent(anchor, false);
			CurrencyJuiceAnimation juiceComponent = juiceAnimation.GetComponent<CurrencyJuiceAnimation>();
			Canvas pCoinJuiceCanvas = juiceComponent.gameObject.GetComponent<Canvas>();
			pCoinJuiceCanvas.sortingLayerName = "UIOverlay";
			juiceAnimation.layer = LayerMask.NameToLayer("UIOverlay");
			juiceComponent.Init(currency, count, averageMsPerParticle, timeToReachFinal, startPosition, endPosition, -2.5f);
			return juiceComponent;
		}

		/// <summary>
		/// Amounts of 25 or more are halved and smaller ones take 75%, rounded: 3 becomes 2. The
		/// start and end offsets are narrowed so the icons stay close to the anchors.
		/// </summary>
		public static CurrencyJuiceAnimation CreateRatingAnimation(Transform anchor, Vector3 startPosition, Vector3 endPosition, int count) {
			if(count >= 25) {
				count = (int) Mathf.Round(count * 0.5f);
			} else {
				count = (int) Mathf.Round(count * 0.75f);
			}

			float timeToRun = 2.0f;
			float timeToReachFinal = 1.0f;
			float averageMsPerParticle = (timeToRun - timeToReachFinal) / count;

			GameObject juiceAnimation = GameObject.Instantiate(CoinParticleAnimator);
			juiceAnimation.transform.SetParent(anchor, false);
			CurrencyJuiceAnimation juiceComponent = juiceAnimation.GetComponent<CurrencyJuiceAnimation>();
			Canvas pCoinJuiceCanvas = juiceComponent.gameObject.GetComponent<Canvas>();
			pCoinJuiceCanvas.sortingLayerName = "UIOverlay";

			juiceComponent.StartOffsetXRange = new RangeAttribute(-0.025f, 0.025f);
			juiceComponent.StartOffsetYRange = new RangeAttribute(-0.0125f, 0.0125f);
			juiceComponent.EndOffsetXRange = new RangeAttribute(-0.125f, 0.125f);
			juiceComponent.EndOffsetYRange = new RangeAttribute(-0.125f, 0.125f);

			juiceAnimation.layer = LayerMask.NameToLayer("UIOverlay");
			juiceComponent.Init(Product.ECurrency.Rating, count, averageMsPerParticle, timeToReachFinal, startPosition, endPosition, 1f);
			// Also triggers the PLAYERINFO special on ScrollElement for 3 seconds.
			ScrollElement.TriggerSpecial(ScrollElement.ESpecialTrigger.PLAYERINFO, 3f);
			return juiceComponent;
		}

		/// <summary>
		/// Scales XP in tiers with rounding: 400 becomes 80, and 10000 becomes 1500, then the cap
		/// brings it to 1000. Unlike the other two factories, it passes the caller's arc through to
		/// Init.
		/// </summary>
		public static CurrencyJuiceAnimation CreateXpAnimation(Transform anchor, Vector3 startPosition, Vector3 endPosition, int count, float arc = -2.5f) {
			//Calculate a proper number to spawn
			if(count >= 500) {
				count = (int) Mathf.Round(count * 0.15f);
				if(count > 1000) {
					count = 1000;
				}
			} else if(count >= 300) {
				count = (int) Mathf.Round(count * 0.2f);
			} else if(count >= 100) {
				count = (int) Mathf.Round(count * 0.25f);
			} else if(count >= 25) {
				count = (int) Mathf.Round(count * 0.5f);
			} else {
				count = (int) Mathf.Round(count * 0.75f);
			}

			float timeToRun = 2.0f;
			float timeToReachFinal = 1.0f;
			float averageMsPerParticle = (timeToRun - timeToReachFinal) / count;

			GameObject juiceAnimation = GameObject.Instantiate(CoinParticleAnimator);
			juiceAnimation.transform.SetParent(anchor, false);
			CurrencyJuiceAnimation juiceComponent = juiceAnimation.GetComponent<CurrencyJuiceAnimation>();
			Canvas pCoinJuiceCanvas = juiceComponent.gameObject.GetComponent<Canvas>();
			pCoinJuiceCanvas.sortingLayerName = "UIOverlay";

			juiceComponent.StartOffsetXRange = new RangeAttribute(-0.025f, 0.025f);
			juiceComponent.StartOffsetYRange = new RangeAttribute(-0.0125f, 0.0125f);
			juiceComponent.EndOffsetXRange = new RangeAttribute(-0.125f, 0.125f);
			juiceComponent.EndOffsetYRange = new RangeAttribute(-0.125f, 0.125f);

			juiceAnimation.layer = LayerMask.NameToLayer("UIOverlay");
			juiceComponent.Init(Product.ECurrency.Xp, count, averageMsPerParticle, timeToReachFinal, startPosition, endPosition, arc);
			ScrollElement.TriggerSpecial(ScrollElement.ESpecialTrigger.PLAYERINFO, 3f);
			return juiceComponent;
		}
	}
}
