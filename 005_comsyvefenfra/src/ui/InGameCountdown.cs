/*
 * Drives the pre-game countdown from a shared start time in Storage, so it shows the same time
 * remaining on every update. The time left is CountdownStartTime minus now, plus CountdownTime in
 * seconds. For example, 3000 ms with start equal to now gives 3.0. A tick sound plays each time
 * the whole seconds change. The text shows 3, 2, 1 and then "GO!", after which the object hides
 * itself one second later. Done is static, shared by all instances, and is reset only in
 * OnDestroy.
 */
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.UI;
using com.syvefen.fra.model;

namespace com.syvefen.fra.ui
{
	public class InGameCountdown : MonoBehaviour
	{
		public static bool Done = false;

		private const int MAX_COUNT = 3;

		private Text _countdown;
		
		public AudioSource SoundCountdown;
		public AudioSource SoundGo;

		private float _deactivateTimer;

		private int _lastSound = -1;

		private bool _ignoreFirstSound = true;
		
		public void Awake()
		{
			_countdown = GetComponent<Text> ();
		}

		private void OnDestroy()
		{
			Done = false;
		}

		public void Start()
		{
		}

		private void PlayCountdownSound(int sound)
		{
			if (sound > 0)
			{
				// The first whole-second change is silent.
				if (_ignoreFirstSound)
				{
					_ignoreFirstSound = false;
					return;
				}


				if (SoundCountdown 
					&& SoundCountdown.enabled)
				{
					SoundCountdown.Play();
				}
			}
			else
			{
				if (SoundGo 
					&& SoundGo.enabled)
				{
					SoundGo.Play();
				}
			}
		}

		private void UpdateSounds(float t)
		{
			if (Done)
				return;
			
			var floorTime = Mathf.FloorToInt(t);

			// Whole seconds above 4 produce no sound and do not update _lastSound.
			if(floorTime > (MAX_COUNT + 1))
				return;
			
			if (floorTime != _lastSound)
			{
				// Sounds run before UpdateText sets Done, so the GO sound at second 0 still plays.
				PlayCountdownSound(floorTime);
				_lastSound = floorTime;
			}

		}
		
		private void UpdateText(float t)
		{
			if (Done)
				return;
			
			if(t > MAX_COUNT + 0)
				return;

			if (t > 0f)
			{
				// The "0" format rounds, so 2.6 shows as 3.
				_countdown.text = t.ToString("0");
			}
			else if (!Done)
			{
				_countdown.text = "GO!";
				Done = true;

				_deactivateTimer = 1f;

				CoolMoments.Get().AddNextFrame(CoolMoments.NotVeryCool(), MomentType.Generic, 0f);
			}
		}

		/// <summary>
		/// Forces the same end state as the countdown reaching zero, unless it is already done.
		/// </summary>
		public void SetGo()
		{
			if (Done)
				return;
			if (SoundGo && SoundGo.enabled)
			{
				SoundGo.Play();
			}
			
			_countdown.text = "GO!";
			Done = true;
			
			_deactivateTimer = 1f;
			
			CoolMoments.Get().AddNextFrame(CoolMoments.NotVeryCool(), MomentType.Generic, 0f);
		}

		private void UpdateDeactivate()
		{
			if (_deactivateTimer > 0f)
			{
				_deactivateTimer -= Time.deltaTime;
				if (_deactivateTimer <= 0f)
				{
					gameObject.SetActive(false);
				}
			}
		}
		
		public void Update()
		{
			var countdownTime = Storage.Instance.GameStateData.CountdownTime / 1000f;
			var countdownStartTime = Storage.Instance.GameStateData.CountdownStartTime;

			var delta = countdownStartTime - System.DateTime.UtcNow;
					
			var time = (float)delta.TotalSeconds + countdownTime;

			UpdateSounds(time);
			UpdateText(time);

			UpdateDeactivate();
		}
	}
}
