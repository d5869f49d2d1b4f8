/*
 * Fades a single music AudioSource in and out in response to the music setting, scene changes and
 * video ads. Awake registers it as the static instance and hooks scene load and unload. The first
 * main menu load starts playback and applies the stored setting; loading a webview or ingame scene
 * fades out, and unloading one fades back in. Mute and UnMute only arm a timer, which Update uses
 * to interpolate the volume.
 */
using com.syvefen.fra.model;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace com.syvefen.fra.audio
{
	public class MusicHandler : MonoBehaviour
	{
		public AudioSource audioSource;

		private bool _musicEnabled;
		private bool _mainMenuLoadOnce;
		private float _volumeChangeTime;
		private float _volumeChangeTimer;
		/// <summary>
		/// Volume the source had at Awake; fade targets are fractions of it.
		/// </summary>
		private float _originalVolume;

		private float _volumChangeStartVolume;
		private float _volumChangeTargetVolume;

		private static MusicHandler _singleton;

		public static MusicHandler Get()
		{
			return _singleton;
		}

		private void Awake()
		{
			_singleton = this;
			_originalVolume = audioSource.volume;
			SceneManager.sceneLoaded += OnSceneLoaded;
			SceneManager.sceneUnloaded += OnSceneUnloaded;
		}

		private void OnSceneUnloaded(Scene scene)
		{
			var validScene = scene.name.Equals("webview") || scene.name.Equals("ingame");
			if (validScene)
			{
				if (_musicEnabled)
				{
					UnMute();
				}
			}
		}

		private void OnDestroy()
		{
			SceneManager.sceneLoaded -= OnSceneLoaded;
			SceneManager.sceneUnloaded -= OnSceneUnloaded;
			_singleton = null;
		}

		private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			if (!_mainMenuLoadOnce && scene.name.Equals("mainmenu"))
			{
				_mainMenuLoadOnce = true;
				// Starts from the inverse of the stored setting, so the following
				// OnUpdateMusicSettings sees a change and applies Mute or UnMute.
				_musicEnabled = !Storage.Instance.Settings.MusicEnabled;
				if (audioSource.enabled)
				{
					audioSource.Play();
				}
				OnUpdateMusicSettings();
			}

			var validScene = scene.name.Equals("webview") || scene.name.Equals("ingame");
			if (validScene)
			{
				if (_musicEnabled)
				{
					Mute();
				}
			}
		}

		public void OnUpdateMusicSettings()
		{
			var enabled = Storage.Instance.Settings.MusicEnabled;
			if (enabled != _musicEnabled)
			{
				_musicEnabled = enabled;
				if (_musicEnabled)
				{
					UnMute();
				}
				else
				{
					Mute();
				}
			}
		}

		private void Mute()
		{
			// The start volume is stored as a fraction so that Update can rescale it. A mute fades
			// over half a second and an unmute over one second.
			_volumChangeStartVolume = audioSource.volume / _originalVolume;
			_volumChangeTargetVolume = 0.0f;
			_volumeChangeTime = 0.5f;
			_volumeChangeTimer = 0.5f;
		}

		private void UnMute()
		{
			audioSource.mute = false;
			_volumChangeStartVolume = audioSource.volume / _originalVolume;
			_volumChangeTargetVolume = 1.0f;
			_volumeChangeTime = 1.0f;
			_volumeChangeTimer = 1.0f;
		}

		public static void OnStartVideoAd()
		{
			if (_singleton)
			{
				_singleton.Mute();
			}
		}

		public static void OnFinishedVideoAd()
		{
			// Ads mute regardless of the setting, but afterwards restore only music the player has
			// enabled.
			if (_singleton && _singleton._musicEnabled)
			{
				_singleton.UnMute();
			}
		}

		private void Update()
		{
			if (!(_volumeChangeTimer <= 0))
			{
				_volumeChangeTimer -= Time.deltaTime;
				// t is elapsed time over duration, clamped by Lerp, so the last frame lands on the
				// target. For example, when unmuting from 0 with an original volume of 0.8, the
				// volume is 0.2 after 0.25 s.
				var newVolume = Mathf.Lerp(_volumChangeStartVolume * _originalVolume,
					_volumChangeTargetVolume * _originalVolume,
					(_volumeChangeTime - _volumeChangeTimer) / _volumeChangeTime);
				audioSource.volume = newVolume;
				// Reaching zero mutes the source; UnMute clears that flag before fading back up.
				if (newVolume <= 0)
				{
					audioSource.mute = true;
				}
			}
		}
	}
}
