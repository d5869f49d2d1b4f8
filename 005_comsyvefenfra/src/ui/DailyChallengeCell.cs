/*
 * Shows one daily challenge. SetChallenge picks the claimed, claimable or in-progress layout from
 * the DailyChallengeInfo, looks up its config data, and sets texts, chest icon and toss button.
 * Each frame, the progress bar eases toward its target. Once a claimed challenge's timer reaches
 * zero, new challenges are requested if the stored state allows. Claim and toss actions report
 * Slot through the owner's callbacks or direct server requests.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using com.syvefen.fra.config;
using com.syvefen.fra.model;
using com.syvefen.fra.network;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message.challenge;
using com.syvefen.fra.utils;

namespace com.syvefen.fra.ui
{
    public class DailyChallengeCell : DailyCell
    {
        public Sprite ChestSilverClosed;
        public Sprite ChestSilverOpen;
        public Sprite ChestGoldClosed;
        public Sprite ChestGoldOpen;

		public Image Bar;
		public Text Bartext;
		public Text Header;
		public Text Description;
		public GameObject ClosedPanel;
		public Text FullText;
		public TimerText TimerText;
		public GameObject ProgressBarContainer;
		public GameObject ClaimButton;
		public Image ChallengeIcon;

		public Action<int> OnClick;
		/// <summary>
		/// Supplies the argument for OnClick; Button_Claim sends nothing unless both are set.
		/// </summary>
		public Func<int> GetValueToSend;

		public GameObject TossGameObject;

		public int Slot;
		
		private DailyChallengeInfo _info;
		private DailyChallengeData _data;
		private bool _expanded;

		/// <summary>
		/// Fill target from 0 to 1; _scalePerc is the sweep progress, reset by SetChallenge.
		/// </summary>
		private float _targetScale = 0f;
		private float _scalePerc = 0f;

		public void SetChallenge(DailyChallengeInfo info)
		{
			this._info = info;
			_scalePerc = 0f;
			_data = Config.Instance.AwardConfig.GetDailyChallengeData(_info.GetChallengeId());

			if (_info.IsClaimed())
			{
				this.DisplayAsClaimed();
			}
			else if (_info.IsCompleted())
			{
				this.DisplayAsClaimable();
			}
			else
			{
				this.DisplayAsNormal();
			}

			this.UpdateChallengeText();
			this.UpdateIcon();
			this.UpdateToss();
		}

		public void SetTime(long time)
		{
			this.CellTime = time;
			this.TimerText.SetSecondsRemaining(time);
		}

		private void Update()
		{
			CheckForRefresh();
			UpdateBarLerp();
		}

		public void Expand(bool expanded)
		{
			_expanded = expanded;
			UpdateToss();

		}

		private void UpdateToss()
		{
			var active = true;
			if (_info != null)
			{
				active = _info.IsOnboarding();
				active = _info.IsCompleted() ? true : active;
			}
			active = !_expanded ? true : active;
			// The toss button shows only when the cell is expanded, has info, and the challenge is
			// neither onboarding nor completed.
			TossGameObject.SetActive(!active);
		}

		public override bool IsReadyToClaim()
		{
			return _info != null && _info.IsCompleted() && !_info.IsClaimed();
		}

		private void UpdateIcon()
		{
			if (_info != null)
			{
				var challengePoolData = Config.Instance.AwardConfig.GetDailyChallengeData(_info.GetChallengeId());
				// Pool 3 selects the gold chest, any other pool the silver. The chest stays closed
				// until completion.
				bool isGold = challengePoolData.pool == 3;
				var complete = _info.IsCompleted();
				Sprite targetSprite = ChestSilverClosed;
				if (complete)
				{
					if (isGold)
					{
						targetSprite = ChestGoldOpen;
					}
					else
					{
						targetSprite = ChestSilverOpen;
					}
				}
				else if (isGold)
				{
					targetSprite = ChestGoldClosed;
				}
					
				ChallengeIcon.sprite = targetSprite;
			}

		}

		private void UpdateChallengeText()
		{
			Description.text = _data.text.ToUpper();
			Header.text = _data.title.ToUpper();
		}

		private void DisplayAsNormal()
		{
			// For example, progression 3 with goal 5 gives 0.6 and text "3 / 5"; progression 7
			// clamps to 1.
			_targetScale = Mathf.Clamp01((float) this._info.GetProgression() / (float) this._data.goal);
			this.Bartext.text = $"{this._info.GetProgression():0} / {this._data.goal:0}";
		}

		public override float GetProgress()
		{
			if (_info != null && !_info.IsClaimed())
			{
				return Mathf.Clamp01((float)this._info.GetProgression() / (float)this._data.goal);
			}
			return 0f;
		}

		private void DisplayAsClaimable()
		{
			this.ClaimButton.SetActive(true);
			this._targetScale = 1f;
			this.Bartext.text = "COMPLETE";
		}

		private void DisplayAsClaimed()
		{
			// Unity's object check is false for an unassigned or destroyed button, so the layout
			// changes are skipped then.
			if (ClaimButton)
			{
				this.ClaimButton.SetActive(false);
				ChallengeIcon.gameObject.SetActive(false);
				ProgressBarContainer.SetActive(false);
				ClosedPanel.SetActive(true);
				TossGameObject.SetActive(false);
			}

			if (_info != null && this._info.IsOnboarding())
			{
				this.FullText.text = "NEW QUEST AVAILABLE SOON!";
				this.TimerText.enabled = false;
			}
		}

		private void UpdateBarLerp()
		{
			if (_info == null)
				return;
			if (_scalePerc < 1f)
			{

				// A full sweep takes two seconds. At its end the target is stored via
				// SetSavedValue, and GetSavedValue then returns it as the start value of the next
				// sweep.
				_scalePerc += Time.deltaTime / 2f;
				if (_scalePerc >= 1f)
				{
					SetSavedValue();
					_scalePerc = 1f;
				}
				Bar.fillAmount = Mathf.Lerp(GetSavedValue(), _targetScale, _scalePerc);
			}
		}

		private void SetSavedValue()
		{
			if (_data != null)
			{
				_data.saved = _targetScale;
			}
		}
		private float GetSavedValue()
		{
			if (_data == null)
			{
				return 0f;
			}
			return _data.saved;
		}

		public void Button_Claim()
		{
			if (!_info.IsCompleted())
				return;
			if (_info.IsClaimed())
				return;

			if (OnClick != null && GetValueToSend != null)
			{
				OnClick(GetValueToSend());
			}

			// Marked claimed locally right away, so a second click returns early before any server
			// reply.
			this._info.SetClaimed(true);
		}

		public void Button_Toss()
		{
			ModalDialogue.Create("Toss Challenge", "Are you sure you want to toss your Daily Challenge? You will not get any rewards, and must wait for new one",
				() =>
				{
					// Confirming switches to the claimed layout before the toss request is sent
					// for Slot.
					DisplayAsClaimed();
					SocialServer.Instance.SendRequest(new TossDailyChallengeRequest(Slot));
				},
				null, null);

		}

		private void CheckForRefresh()
		{
			if (this._info != null && this._info.IsClaimed() && this.TimerText.GetSecondsRemaining() <= 0L)
			{
				// Runs every frame while the timer is expired; only CanRefreshDailyChallenges
				// gates the request, and the timestamp is updated before sending.
				if (Storage.Instance.DailyChallengeState.CanRefreshDailyChallenges())
				{
					Storage.Instance.DailyChallengeState.RefreshDailyChallengeTimestamp();
					SocialServer.Instance.SendRequest(new GetDailyChallengesRequest());
				}
			}
		}

		public int GetChallenge()
		{
			if (_info == null) return 0;
			return _info.GetChallengeId();
		}

		public int GetSlot()
		{
			return Slot;
		}
	}
}
