/*
 * A pooled death effect: InitAfterlife places it at the player, starts a spectre that grows, flies
 * with the player's velocity and shrinks away after Lifetime, then deactivates the object. Update
 * drives one timer that feeds both the lifetime and the grow steps. All live instances register in
 * the static Pool, and Ready tells a caller when one can be reused.
 */
using System.Collections.Generic;
using UnityEngine;

namespace com.syvefen.fra.gamePlay
{
	public class Afterlife : MonoBehaviour 
	{
		/// <summary>
		/// Shared parent object, created by the first instance to wake; tombstones are moved under
		/// it so they stay visible after their afterlife is deactivated.
		/// </summary>
		public static GameObject Heaven;
		public GameObject Visual;
		public bool VisualSpectreInitialRotation;
		public GameObject Spectre;
		private Rigidbody2D _spectreBody;
		public GameObject Tombstone;
		public SpriteRenderer TombstoneRenderer;
		
		public float Lifetime = 10f;
		public float SpectreScaleTime = 1f;
		public float SpectreScaleEndTime = 1f;
		
		public Vector3 SpectreStartingSize = Vector3.one * 0.5f;
		
		private bool _done = true;
		private float _timer;
		
		/// <summary>
		/// Each instance adds itself in Awake and removes itself in OnDestroy.
		/// </summary>
		public static List<Afterlife> Pool = new List<Afterlife>();
		
		public bool Ready
		{
			get
			{
				if (_done)
				{
					// An instance is not reusable while its tombstone is still on screen, or while
					// the main player's x is still to the left of it.
					if (TombstoneRenderer && TombstoneRenderer.isVisible)
						return false;
					if (GameController.MainPlayer)
						if (GameController.MainPlayer.transform.position.x < this.transform.position.x)
							return false;
					return true;
				}
				return false;
			}
		}

		private void Awake()
		{
			if (!Heaven)
			{
				Heaven = new GameObject();
				Heaven.name = "Heaven";
			}
			
			if (Tombstone)
			{
				TombstoneRenderer = Tombstone.GetComponent<SpriteRenderer>();
			}
			
			Pool.Add(this);
		}

		private void OnDestroy()
		{
			Pool.Remove(this);
		}

		void Start () 
		{

		}

		public void InitAfterlife(Player p, Vector3?overridePosition, DeathAnimation anim)
		{
			gameObject.SetActive(true);
			
			_timer = 0f;
			_done = false;
			if (overridePosition.HasValue)
			{
				this.transform.position = overridePosition.Value;
			}
			else
			{
				// The player passed in is read even when the position is overridden, for its
				// velocity.
				this.transform.position = p.transform.position;
			}

			if (Spectre)
			{
				Spectre.transform.localPosition = Vector3.zero;
				// Start small only when there is a grow phase; otherwise start at full size.
				if (SpectreScaleTime > 0f)
				{
					Spectre.transform.localScale = this.SpectreStartingSize;
				}
				else
				{
					Spectre.transform.localScale = Vector3.one;
				}
				_spectreBody = Spectre.GetComponent<Rigidbody2D>();
				if (_spectreBody)
				{
					_spectreBody.velocity = p.Velocity;
				}
			}

			if (Tombstone)
			{
				Tombstone.transform.SetParent(Heaven.transform);
				Tombstone.transform.position = this.transform.position;
			}
			
			if (Visual)
			{
				if (VisualSpectreInitialRotation)
				{
					Visual.transform.up = p.Velocity;
				}
			}
			
			InitSpecial(anim);
			
			UpdateSpectre();
		}

		private void InitSpecial(DeathAnimation anim)
		{
			switch (anim)
			{
				case DeathAnimation.ELECTRECUTE:
				case DeathAnimation.ELECTROCUTE_TRAP:
					// A negative start makes the grow formula start at zero scale: with scale time
					// 1 and starting size 0.5, timer -1 gives 0, 0 gives 0.5 and 1 gives 1. This
					// also pushes the end of the lifetime back by SpectreScaleTime.
					_timer = -SpectreScaleTime;				
					if (Visual)
					{
						Visual.SetActive(false);
					}

					if (_spectreBody)
					{
						_spectreBody.velocity = Vector2.up * 1f;
					}
					break;
				default:
					if (Visual)
						Visual.SetActive(true);
					break;
			}
		}

		void Update () 
		{
			_timer += Time.deltaTime;
			UpdateLifetime();
			UpdateSpectre();
		}

		private void UpdateLifetime()
		{
			if (_timer < Lifetime)
				return;
			
			if (_done)
				return;
			
			if (Spectre)
			{
				// Linear shrink after Lifetime: with Lifetime 10 and end time 1, timer 10.5 gives
				// scale 0.5.
				Spectre.transform.localScale = Vector3.one * (1f - ((_timer - Lifetime) / SpectreScaleEndTime));
			}
			
			if (_timer >= (this.Lifetime + SpectreScaleEndTime))
			{
				if (Spectre)
				{
					Spectre.transform.localScale = Vector3.zero;
				}
				_done = true;
				gameObject.SetActive(false);
			}
		}

		private void UpdateSpectreScale()
		{
			if (_timer >= Lifetime)
				return;

			if (this.SpectreScaleTime > 0f)
			{
				if (Spectre.transform.localScale.x < 1f)
				{
					var a = _timer;
					if (a > this.SpectreScaleTime)
					{
						a = this.SpectreScaleTime;
					}
					// Grows to twice the starting size over SpectreScaleTime; with size 0.5 and
					// time 1, timer 0.5 gives 0.75. It stops updating once x reaches 1.
					Spectre.transform.localScale = this.SpectreStartingSize + this.SpectreStartingSize * (a/ this.SpectreScaleTime);
				}
			}
		}

		private void UpdateSpectre()
		{
			if (!Spectre)
				return;

			UpdateSpectreScale();

			if (_spectreBody)
			{
				Spectre.transform.up = _spectreBody.velocity;
			}
		}

	}
}
