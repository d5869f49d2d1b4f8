/*
 * Runs the onboarding version of the daily challenge panel, taking its challenges from the stored
 * onboarding state. A cell click goes to RequestClaimDailyChallenge, which queues a
 * ClaimOnboardingChallengeRequest. The claim result comes back through
 * ReceiveClaimDailyChallenges, which maps the challenge id to a slot and calls StartClaim.
 * StartClaim plays coin and XP animations from that slot's icon under an input-blocking overlay.
 * It also arms _claimTimer and _claimSlot, which UpdateClaim counts down before rebuilding the
 * list and closing the overlay.
 */
namespace com.syvefen.fra.ui
{
	using UnityEngine;
	using com.syvefen.core.log;
	using com.syvefen.fra.config;
	using com.syvefen.fra.model;
	using com.syvefen.fra.analytics;
	using com.syvefen.fra.network.entrypoint;
	using com.syvefen.fra.network.message.challenge;
	using com.syvefen.fra.scenes;
	using Loggers = com.syvefen.core.log.Loggers;

	public class OnboardingDailyChallenge : DailyChallenge
	{
		public override void Awake()
		{
			base.Awake();
			// RemoveAllListeners drops listeners added from code, including any added by
			// base.Awake, so a click runs only Button_Expand. Listeners assigned in the inspector
			// are not removed by it.
			_expandButton.onClick.RemoveAllListeners();
			_expandButton.onClick.AddListener(Button_Expand);
		}

		public override void ReceiveClaimDailyChallenges(int challengeIdToClaim, RewardContainer rewards)
		{
			Loggers.Game.Info("Claimed onboarding {0}", challengeIdToClaim);
			// Slot 0 means no match, since StartClaim accepts only 1.._challenges.Count. It then
			// skips the animation but still arms the timer, so the list is still rebuilt. Example:
			// cells with slots 1, 2, 3 holding ids 10, 20, 30 and a claim of 20 give slot 2.
			int slot = 0;
			for (int i = 0; i < _challenges.Count; i++)
			{
				Loggers.Game.Info("Challenge {0}: slot {1} challenge {2}", i, _challenges[i].Slot, _challenges[i].GetChallenge());
				if (_challenges[i].GetChallenge() == challengeIdToClaim)
				{
					slot = _challenges[i].Slot;
					Loggers.Game.Info("Found slot {0} with challenge {1} to claim at index {2}", slot, challengeIdToClaim, i);
					break;
				}
			}
			if (slot == 0)
			{
				Loggers.Game.Info("Could not find slot with challengeid {0}", challengeIdToClaim);
			}
			StartClaim(3f, slot, rewards);
		}

		protected override void UpdateClaim()
		{
			// Zero means no claim is pending. The inner block runs once, on the frame the
			// countdown set by StartClaim reaches or passes zero, and the timer is then reset to
			// zero.
			if (_claimTimer > 0f)
			{
				_claimTimer -= Time.deltaTime;
				if (_claimTimer <= 0f)
				{
					DailyChallenges todaysChallenges = CreateOnboardingDailyChallenge();

					// close the overlay turning off lock.  If a challenge is revealed, continue to keep lock around transition.
					ForceClickOverlay.ForceCloseOverlay();

					if (todaysChallenges != null)
					{
						long expiring = Storage.Instance.DailyChallengeState.SecondsUntilNextUnlock;
						// The slot claimed in StartClaim is passed to the rebuild. Click handlers
						// are then set again, as in RefreshDailyChallenges, so cells send claims
						// through the onboarding request.
						UpdateChallenges(todaysChallenges, expiring, true, _claimSlot);
						foreach (var cell in _challenges)
						{
							cell.OnClick = RequestClaimDailyChallenge;
							cell.GetValueToSend = cell.GetChallenge;
						}
					}

					// If only claimed one challenge don't display the all other challenge client is not even showing
					if (todaysChallenges != null && todaysChallenges.Keys.Count <= 1)
					{
						_expandButton.gameObject.SetActive(false);
					}

					_claimTimer = 0f;
				}
			}
		}

		private void StartClaim(float waitTime, int slotToClaim, RewardContainer rewards)
		{
			Loggers.Game.Info("Try to juice onboarding from {0}", slotToClaim);
			// Needs a slot in 1.._challenges.Count and a non-empty reward. Otherwise there is no
			// analytics call, overlay or animation, but the timer below is still armed.
			if (slotToClaim > 0 && slotToClaim <= _challenges.Count && rewards.ContainsReward())
			{
				FraAnalytics.ClaimedOnboardingChallenge();

				GameObject anchor = GameObject.Find("Canvas/Anchor");

				Transform originTransform = null;
				for (int i = 0; i < _challenges.Count; i++)
				{
					if (_challenges[i].Slot == slotToClaim)
					{
						Loggers.Game.Info("Found index to juice from {0} at index {1}", slotToClaim, i);
						originTransform = _challenges[i].ChallengeIcon.transform;
						break;
					}
				}

				// No overlay is created when no cell has this slot. The overlay made here is
				// KeepAlive and is closed by ForceCloseOverlay in UpdateClaim.
				if (originTransform != null)
				{
					// Create overlay that blocks input for> 3sek so that the claim cant be spammed
					ForceClickOverlay.CreateOverlay(new OverlayParameters { TransparentBackground = true, KeepAlive = true });

					// start the juice animation and do the rewarding
					int coinReward = rewards.SoftCurrencyReward;
					if (coinReward > 0)
					{
						GameObject purse = PlayerAccount.GetCurrencyElement(Product.ECurrency.COINS, false);
						ScrollElement scrollElement = purse.GetComponent<ScrollElement>();
						CurrencyJuiceAnimation.CreateCoinAnimation(anchor.transform, originTransform.transform.position, scrollElement.TargetPosition(), coinReward, Product.ECurrency.COINS);
					}

					int xpPoints = rewards.ExperienceReward;
					if (xpPoints > 0)
					{
						Vector3 xpTargetPosition = PlayerInfoHandler.Instance.GetExperienceTargetPosition();
						ScrollElement.TriggerSpecial(ScrollElement.ESpecialTrigger.PLAYERINFO, 3f);
						CurrencyJuiceAnimation.CreateXpAnimation(anchor.transform, originTransform.transform.position, xpTargetPosition, xpPoints, -2.5f);
						PlayerInfoHandler.Instance.RefreshWithAnimation(1.35f);

						// The '+XP' text starts 0.2 units below the XP target and, through
						// SetDeltaPosition, drifts a further 0.15 down over its lifetime.
						PopupText pt = PopupText.CreateTextPopupInScreenSpace(anchor.transform, xpTargetPosition - new Vector3(0f, 0.2f, 0f), "+" + xpPoints, Color.blue, Color.black);
						pt.SetDeltaPosition(new Vector3(0f, -0.15f, 0f));
					}
				}
			}

			_claimSlot = slotToClaim;
			_claimTimer = waitTime;
		}

		public override void RefreshDailyChallenges()
		{
			DailyChallenges todaysChallenges = CreateOnboardingDailyChallenge();
			// Unlike UpdateClaim, this passes zero expiry, false and slot 0 instead of the stored
			// unlock time and the claimed slot.
			UpdateChallenges(todaysChallenges, 0, false, 0);

			foreach (var cell in _challenges)
			{
				cell.OnClick = RequestClaimDailyChallenge;
				cell.GetValueToSend = cell.GetChallenge;
			}

			OnboardingSceneModifier modifier = FindObjectOfType(typeof(OnboardingSceneModifier)) as OnboardingSceneModifier;
			if (modifier)
			{
				modifier.CheckIfShouldShowOverlay();
			}

			// If only claimed one challenge don't display the all other challenge client is not even showing
			if (todaysChallenges.Keys.Count <= 1)
			{
				_expandButton.gameObject.SetActive(false);
			}
		}

		public override void RequestClaimDailyChallenge(int id)
		{
			// Nothing is queued when ShowDisconnectAlert returns true.
			if (MainMenu.ShowDisconnectAlert())
			{
				return;
			}

			Loggers.Game.Info("Trying to claim {0}", id);
			SocialServer.Instance.QueueRequest(new ClaimOnboardingChallengeRequest(id));
		}

		private DailyChallenges CreateOnboardingDailyChallenge()
		{
			// With no onboarding state an empty DailyChallenges is returned, so callers see zero
			// keys and hide the expand button.
			if (Storage.Instance.OnboardingState != null)
			{
				return Storage.Instance.OnboardingState.CreateChallenges();
			}
			else
			{
				return new DailyChallenges();
			}
		}
	}
}
