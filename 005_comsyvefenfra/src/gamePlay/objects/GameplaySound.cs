/*
 * Routes sound requests for a player to that player's sound component and on to a child sound
 * source of the requested type. Each instance registers in a static list and records the Player
 * above it as its owner. The static PlaySound overloads use the first instance with a matching
 * owner. GetSoundObject then takes the first idle source of that type, or the first of the type
 * when all are busy. Child sources are collected in Start, so a request before then finds no
 * source.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using com.syvefen.core.log;

namespace com.syvefen.fra.gamePlay.objects {
	public class GameplaySound : MonoBehaviour

	{
		private Player _owner;
		/// <summary>
		/// Set once in Awake from the parent chain; it stays null when no Player is above.
		/// </summary>
		public Player Owner {
			get {
				return _owner;
			}
			private set {
				_owner = value;
			}
		}

		/// <summary>
		/// Sources assigned in the inspector stay, and Start appends every child source, so one
		/// listed both ways appears twice.
		/// </summary>
		public List<FRASoundSource> Sounds = new List<FRASoundSource>();
		private static List<GameplaySound> GameplaySoundObjects = new List<GameplaySound>();

		// id for gameobject to determine what sound to play
		public enum ESound {
			/// <summary>
			/// Not a real sound; the named sounds start at zero.
			/// </summary>
			SEE_LIST_HERE = -1,
			JUMP,
			SLIDE,
			SLIDEHITHEAD,
			SLAM,
			SLAMBREAK,
			SLAMLAND,
			SPEEDPAD,
			JUMPPAD,
			CANNON,
			LIGHTNING,
			PUSOUND,
			PICKUP,
			WATER,
			GOAL_APPLAUSE,
		}

		private void Awake() {
			GameplaySoundObjects.Add(this);
			Owner = base.GetComponentInParent<Player>();
		}
	
		// Use this for initialization
		private void Start () {
			Loggers.Sound.Trace("Adding child FRASoundSources to SoundsList.");
			Sounds.AddRange(GetComponentsInChildren<FRASoundSource>());
		}

		void OnDestroy() {
			GameplaySoundObjects.Remove(this);
		}

		public static void PlaySound(Player owner, ESound soundToPlay, Transform overrideLocation = null)
		{
			for (int i = 0; i < GameplaySoundObjects.Count; i++) {
				GameplaySound potentialOwner = GameplaySoundObjects[i];
				// Only the first matching instance plays, and a null owner matches instances with
				// no Player above them.
				if (potentialOwner.Owner == owner) {
					potentialOwner.PlaySound(soundToPlay, overrideLocation);				
					break;
				}
			}
		}

		public static void PlaySound(Player owner, ESound soundToPlay, AudioClip audioClip, Transform overrideLocation = null)
		{
			for (int i = 0; i < GameplaySoundObjects.Count; i++) {
				GameplaySound potentialOwner = GameplaySoundObjects[i];
				if (potentialOwner.Owner == owner) {
					potentialOwner.PlaySound(soundToPlay, audioClip, overrideLocation);				
					break;
				}
			}
		}

		private FRASoundSource GetSoundObject(ESound sound) {
			// A fresh list is built on every request.
			List<FRASoundSource> potentialSoundObjects = new List<FRASoundSource>();
			Loggers.Sound.Trace("Search for FRASoundSource for sound {0}", sound);
			for (int i = 0; i < Sounds.Count; i++) {
				FRASoundSource soundSource = Sounds[i];
				if (soundSource.SoundType == sound) {
					potentialSoundObjects.Add(soundSource);					
				}
			}
			Loggers.Sound.Trace("Found {0} FRASoundSource(s) for sound {1}", potentialSoundObjects.Count, sound);

			// With no source of that type, a warning is logged and nothing plays.
			if (potentialSoundObjects.Count < 1) {
				Loggers.Sound.Warn("Could not find FRASoundSource for {0}", sound);
				return null;
			}

			// get first available sound source
			for (int i = 0; i < potentialSoundObjects.Count; i++) {
				FRASoundSource tempSounObject = potentialSoundObjects[i];
				if (tempSounObject.IsAvailable()) {
					Loggers.Sound.Trace("Found available FRASoundSource ({0}/{1}).", i + 1, potentialSoundObjects.Count);
					return tempSounObject;
				}
			}
			Loggers.Sound.Trace("Could not find available FRASoundSource. Using first one");
			// When every source is busy, the first one is restarted with the new sound, cutting
			// off what it was playing.
			return potentialSoundObjects.First();
		}

		public void PlaySound(ESound soundToPlay, AudioClip audioClip, Transform overrideLocation = null) {
			FRASoundSource tempSoundObject = null;

			tempSoundObject = GetSoundObject(soundToPlay);

			if (tempSoundObject != null) {
				// The overrideLocation argument is passed on, so a clip played with an
				// explicit clip plays at that location when one is given.
				tempSoundObject.PlaySound(audioClip, overrideLocation: overrideLocation);
			}
		}

		/// <summary>
		/// Plays whatever clip the chosen source already holds.
		/// </summary>
		public void PlaySound(ESound soundToPlay, Transform overrideLocation = null) {
			FRASoundSource tempSoundObject = null;

			tempSoundObject = GetSoundObject(soundToPlay);

			if (tempSoundObject != null) {
				tempSoundObject.PlaySound(overrideLocation);
			}
		}

	}
}
