/*
 * Wraps one AudioSource tagged with a sound type, so GameplaySound can pick an idle one and play a
 * clip at a chosen place.
 */
using UnityEngine;

using com.syvefen.core.log;



namespace com.syvefen.fra.gamePlay.objects {
	public class FRASoundSource : MonoBehaviour {

		public GameplaySound.ESound SoundType;
		public AudioSource Source;

		private void Awake() {
			if (Source == null) {
				// Falls back to an AudioSource on the same object when none is assigned.
				Source = this.GetComponent<AudioSource>();
			}
		}

		public bool IsAvailable() {
			// A source counts as free whenever it is not playing.
			return !Source.isPlaying;
		}

		public void PlaySound(AudioClip clip, Transform overrideLocation = null) {
			Loggers.Sound.Trace("Set Sound Clip");
			Source.clip = clip;
			PlaySound(overrideLocation);
		}

		public void PlaySound(Transform overrideLocation = null) {
			// set to either overriding location or parent's location
			if (overrideLocation != null) {
				Loggers.Sound.Trace("Override location: {0}", overrideLocation);
				transform.position = overrideLocation.position;
			}
			else {
				transform.localPosition = Vector3.zero;
			}

			Loggers.Sound.Trace("Play sound.");
			// A disabled source still gets its clip and position but plays nothing.
			if (Source.enabled) {
				Source.Play();
			}
		}

	}

}
