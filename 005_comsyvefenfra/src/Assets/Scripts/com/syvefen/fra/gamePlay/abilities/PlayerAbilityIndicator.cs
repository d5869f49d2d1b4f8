/*
 * Drives an ability's on-screen markers: an indicator prefab spawned above the owner only when the
 * owner is the main player, and a Bullseye shown on whichever player the main player's Roulette
 * value selects. Awake hides the Bullseye and Start creates the indicator. Every Update runs the
 * base logic and then re-evaluates the Bullseye.
 */
using UnityEngine;
using com.syvefen.fra.gamePlay.abilities;
using com.syvefen.fra.gamePlay;
using com.syvefen.fra.model;
using Spine.Unity;

namespace Assets.Scripts.com.syvefen.fra.gamePlay.abilities
{
	public class PlayerAbilityIndicator : PlayerAbility
	{
		public GameObject IndicatorPrefab;
		GameObject _indicator;
		public Vector3 offset = Vector3.up;
		public GameObject Bullseye;
		bool logErrorOnce = true;

		protected override void Awake ()
		{
			if (Bullseye) {
				Bullseye.SetActive (false);
			}

			base.Awake ();
		}

		protected override void Start ()
		{
			// The indicator is parented to the owner so it moves with them, keeping the offset
			// applied at spawn.
			if (IndicatorPrefab && this.Owner.MainPlayer) {
				_indicator = (GameObject)GameObject.Instantiate (IndicatorPrefab);
				_indicator.transform.position = this.Owner.transform.position + offset;
				_indicator.transform.SetParent (this.Owner.transform);
			}
			base.Start ();
		}

		public override void HideIndicator ()
		{
			if (_indicator != null) {
				_indicator.SetActive (false);
			}
		}

		protected override void Update ()
		{
			base.Update ();
			UpdateBullseye ();
		}

		private void UpdateBullseye ()
		{
			if (this.Owner.IsGhost) {
				if (Bullseye && Bullseye.activeSelf) {
					Bullseye.SetActive (false);
					// Once a ghost's visible Bullseye is hidden, the reference is dropped, so
					// later frames do nothing with it.
					Bullseye = null;
					return;
				}
				return;
			}
			else if (!GameController.MainPlayer || !GameController.MainPlayer.GameStarted) {
				if (Bullseye && Bullseye.activeSelf) {
					Bullseye.SetActive (false);
				}
				return;
			}
			if (GameController.GameMode == GameMode.Onboarding) {
				if (Bullseye && Bullseye.activeSelf) {
					Bullseye.SetActive (false);
				}
				return;
			}

			if (this.Owner == null || GameController.MainPlayer == null) {
				if (logErrorOnce) {
					logErrorOnce = false;
				}
				return;
			}

			// Roulette is wrapped by the player count: with 3 players, a Roulette of 7 gives 7 % 3
			// = 1, which selects the player whose PlayerIdentity is 1.
			bool active = this.Owner.PlayerIdentity == GameController.MainPlayer.Roulette % GameController.Players.Count;
			
			if (GameController.MainPlayer.Roulette == -1) {
				active = false;
			}

			if (!this.Owner.Alive) {
				active = false;
			}

			if (Bullseye) {

				// A BoneFollower is added the first time this player is targeted. It pins the
				// Bullseye to the head_mid bone of the owner's skeleton without following the
				// bone's rotation.
				if (active && !Bullseye.gameObject.GetComponent<BoneFollower> ()) {
					BoneFollower bf = Bullseye.gameObject.AddComponent<BoneFollower> ();
					if (bf) {
						bf.SkeletonRenderer = this.Owner.PlayerModel.GetComponentInChildren<SkeletonRenderer> ();
						bf.boneName = "head_mid";
						bf.followBoneRotation = false;
					}
				}

				if (Bullseye && Bullseye.activeSelf != active) {
					Bullseye.SetActive (active);
				}
			}
		}
	}
}
