/*
 * Plays a delayed Spine elimination animation over a player in the arena. Activate places it at
 * the player and plays a low crowd sound. After Delay, Play starts the "active" animation, and its
 * "touch_avatar" event hides the player, spawns the afterlife with the death sounds and switches
 * to a cheer. Update deactivates the object once it is idle.
 */
using com.syvefen.fra.gamePlay.objects;
using com.syvefen.fra.utils;
using Spine.Unity;
using UnityEngine;

namespace com.syvefen.fra.gamePlay
{
	public class ArenaEliminationAnimation : MonoBehaviour, IArenaEliminationAnimation
	{
		private SkeletonAnimation _skeletonAnimation;
		private MeshRenderer _renderer;
		public float Delay;

		private float _timeSincePlay;
		private bool _active;

		public AudioClip[] DeathSounds;

		public Vector3 Offset;

		private Player _player;
		public Vector3 DeathSpawnOffset;
		public AudioSource AudioSource;
		public AudioClip LowCrowd;
		public AudioClip CrowdCheer;

		private void Awake()
		{
			_skeletonAnimation = GetComponent<SkeletonAnimation>();
			_renderer = GetComponent<MeshRenderer>();
		}

		private void Update()
		{
			if (_active)
			{
				_timeSincePlay += Time.deltaTime;
				if (_timeSincePlay >= Delay)
				{
					Play();
				}
			}

			if (IsAvailable())
			{
				gameObject.SetActive(false);
			}
		}

        private void SpawnDeathAnimation()
        {
            _player.CreateAfterlife(_player.transform.position + DeathSpawnOffset);
			
			for (int i = 0; i < DeathSounds.Length; i++)
			{
				GameplaySound.PlaySound(_player, GameplaySound.ESound.PUSOUND, DeathSounds[i], null);
			}
			
			AudioSource.clip = CrowdCheer;
			AudioSource.Play();
        }

        private void Play()
		{
			_active = false;
			_skeletonAnimation.skeleton.SetToSetupPose();
			var trackEntry = _skeletonAnimation.state.SetAnimation(0, "active", false);
			// A new handler goes on the fresh track entry from each Play, so it fires for that
			// play only.
			Spine.AnimationState.EventDelegate handler = (state, index, e) =>
			{
				if (e.Data.Name == "touch_avatar")
				{
					_player.Spine.HideAllAttachments();
					_player.Spine.PlayArenaDeathEnd();
					SpawnDeathAnimation();
				}
			};
			trackEntry.Event += handler;

			_renderer.enabled = true;
		}
		
		public void Activate(Player player)
		{
			_player = player;
			_renderer.enabled = false;
			_skeletonAnimation.skeleton.SetToSetupPose();
			transform.position = player.transform.position + Offset;
			_timeSincePlay = 0f;
			_active = true;
			AudioSource.clip = LowCrowd;
			AudioSource.Play();
		}

		public bool IsAvailable()
		{
			// Idle means it is not waiting out the delay and Spine track 0 holds no entry, so the
			// object stays active while an animation is still set.
			return !_active && _skeletonAnimation.state.GetCurrent(0) == null;
		}

	}
}
