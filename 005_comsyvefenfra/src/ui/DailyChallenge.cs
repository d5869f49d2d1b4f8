/*
 * Builds the daily challenge list from the stored DailyChallengeState. It makes one
 * DailyChallengeCell per map entry, plus a reward cell once onboarding allows, then sorts the
 * cells and stacks them vertically. Claim requests are queued on the social server. When the claim
 * response arrives, StartClaim plays coin and XP animations behind a click-blocking overlay and
 * arms a timer. Update counts that timer down; when it expires, the overlay is closed and the
 * cells are rebuilt. UpdateChallenges refuses to rebuild while the timer is still running.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using com.syvefen.fra.config;
using com.syvefen.fra.model;
using com.syvefen.fra.network;
using com.syvefen.fra.network.message;
using com.syvefen.fra.network.message.challenge;
using com.syvefen.fra.scenes;
using com.syvefen.fra.utils;
using com.syvefen.fra.analytics;
using com.syvefen.fra.network.entrypoint;

namespace com.syvefen.fra.ui
{

	public class DailyChallenge : MonoBehaviour
	{
		
		private Animator animator;

		/// <summary>
		/// Awake seeds this list from existing children, but every rebuild empties it, so its index
		/// i always matches position i in the sorted challenge list.
		/// </summary>
		protected List<DailyChallengeCell> _challenges = new List<DailyChallengeCell>();

		protected Button _expandButton;
		protected Transform _expandButtonIcon;

		public GameObject DailyChallengeCellPrefab;
		public GameObject DailyRewardCellPrefab;
		public Transform DailyChallengeContainer;

		/// <summary>
		/// A value above zero means a claim animation is playing and blocks rebuilds; _claimSlot
		/// keeps the slot passed to StartClaim.
		/// </summary>
		protected float _claimTimer;
		protected int _claimSlot = -1;

		/// <summary>
		/// Vertical step between stacked cells, so the cell at sorted position 2 ends at y = 256.
		/// </summary>
		private float _challengeSpacing = 128f;

		private bool _expand = false;

		private List<DailyCell> _cellList = new List<DailyCell>();

		public virtual void Awake()
		{
			_challenges.AddRange(GetComponentsInChildren<DailyChallengeCell>().ToArray());
			this.animator = GetComponent<Animator>();

			// Both child paths must exist, or GetComponent on the null result throws and Awake
			// stops before the listener is added.
			_expandButton = this.transform.Find("ExpandButton").GetComponent<Button>();
			_expandButtonIcon = this.transform.Find("ExpandButton/ExpandButtonIcon");

			// Clears runtime listeners first so Button_Expand is registered only once.
			_expandButton.onClick.RemoveAllListeners();
			_expandButton.onClick.AddListener(Button_Expand);
		}

		public virtual void RequestClaimDailyChallenge(int slot)
		{
			// When the disconnect alert is shown, no request is queued and the claim does nothing
			// further here.
			if (MainMenu.ShowDisconnectAlert())
				return;
			
			SocialServer.Instance.QueueRequest(new ClaimDailyChallengeRequest(slot));
		}

		public virtual void ReceiveClaimDailyChallenges(int slotToClaim, RewardContainer rewards)
		{
			// Uses a fixed three-second wait before the list is rebuilt with the new state.
			StartClaim(3.0f, slotToClaim, rewards);
		}

		protected virtual void UpdateClaim()
		{
			if (_claimTimer > 0)
			{
				_claimTimer -= Time.deltaTime;
				// When the timer crosses zero it is already at or below zero, so the _claimTimer
				// guard in UpdateChallenges lets this rebuild through; it is then pinned to
				// exactly zero.
				if (_claimTimer <= 0f)
				{
					DailyChallenges challenges = Storage.Instance.DailyChallengeState.DailyChallenges;
					// Closed even when StartClaim created no overlay, for example when the slot
					// was out of range.
					ForceClickOverlay.ForceCloseOverlay();
					if (challenges != null)
					{
						long timeUntilNext = Storage.Instance.DailyChallengeState.SecondsUntilNextUnlock;
						this.UpdateChallenges(challenges, timeUntilNext, true, _claimSlot);
					}
					_claimTimer = 0f;

				}
			}
		}

		private void StartClaim(float waitTime, int slotToClaim, RewardContainer rewards)
		{
			// Slots are checked as 1 to _challenges.Count, so slot 0 or a reward-free container
			// skips every animation but still arms the timer below.
			if (slotToClaim > 0 &&
				slotToClaim <= _challenges.Count &&
				rewards.ContainsReward())
			{
				FraAnalytics.ClaimedDailyChallenge();

				var canvasAnchor = GameObject.Find("Canvas/Anchor");
				// The daily challenge claim button is disabled after completion,
				// so to play the animation, we need to get the icon instead.
				Transform buttonTransform = null;
				for (int i = 0; i < _challenges.Count; i++)
				{
					if (_challenges[i].Slot == slotToClaim)
					{
						buttonTransform = _challenges[i].ChallengeIcon.transform;
						break;
					}
				}

				// If no cell carries that slot, no overlay or animation is created.
				if (buttonTransform != null)
				{
					OverlayParameters oParams = new OverlayParameters
					{
						TransparentBackground = true,
						KeepAlive = true
					};
					// KeepAlive keeps the overlay up, blocking clicks until UpdateClaim
					// force-closes it.
					ForceClickOverlay.CreateOverlay(oParams);

					int coinsReward = rewards.SoftCurrencyReward;
					if (coinsReward > 0)
					{
						GameObject purse = PlayerAccount.GetCurrencyElement(Product.ECurrency.COINS, false);
						ScrollElement scrollElement = purse.GetComponent<ScrollElement>();

						CurrencyJuiceAnimation.CreateCoinAnimation(
							canvasAnchor.transform,
							buttonTransform.transform.position,
							scrollElement.TargetPosition(),
							coinsReward,
							Product.ECurrency.COINS);
					}

					int xpReward = rewards.ExperienceReward;
					if (xpReward > 0)
					{
						Vector3 xpTargetPosition = PlayerInfoHandler.Instance.GetExperienceTargetPosition();

						CurrencyJuiceAnimation.CreateXpAnimation(
							canvasAnchor.transform,
							buttonTransform.transform.position,
							xpTargetPosition,
							xpReward,
							-2.5f);

						// Delay and trigger reveal
						PlayerInfoHandler.Instance.RefreshWithAnimation(1.35f);

						// Postpopup
						PopupText popup = PopupText.CreateTextPopupInScreenSpace(canvasAnchor.transform, (xpTargetPosition - new Vector3(0f, 0.2f, 0f)), "+" + xpReward,
							new Color(0.0f, 0.0f, 1.0f), new Color(0f, 0f, 0f));
						popup.SetDeltaPosition(new Vector3(0f, -0.15f, 0f));
					}
				}
			}

			// Armed whether or not any animation played, so every response delays the rebuild by
			// waitTime.
			_claimTimer = waitTime;
			_claimSlot = slotToClaim;
		}

		public virtual void RefreshDailyChallenges()
		{
			DailyChallenges challenges = Storage.Instance.DailyChallengeState.DailyChallenges;
			long timeUntilNext = Storage.Instance.DailyChallengeState.SecondsUntilNextUnlock;
			this.UpdateChallenges(challenges, timeUntilNext, false, 0);
		}

		private void ClearDailyChallengeCells()
		{
			// Destroys every child, including an earlier reward cell. Destroy takes effect at the
			// end of the frame, so the old objects still count in childCount until then.
			for (int i = DailyChallengeContainer.childCount - 1; i >= 0; i--)
			{
				Object.Destroy(DailyChallengeContainer.GetChild(i).gameObject);
			}
			_challenges.Clear();
		}

		private void CreateDailyChallengeCells(int cellsToCreate)
		{
			if (DailyChallengeCellPrefab == null)
			{
				// Falls back to a Resources load when the inspector field is empty.
				DailyChallengeCellPrefab = Resources.Load<GameObject>("Prefab/UI/DailyChallengeCell");
			}

			for (int i = 0; i < cellsToCreate; i++)
			{
				var claimCellPrefab = Object.Instantiate(DailyChallengeCellPrefab, DailyChallengeContainer, true);
				DailyChallengeCell cell = claimCellPrefab.GetComponent<DailyChallengeCell>();
				RectTransform rectTransform = claimCellPrefab.GetComponent<RectTransform>();
				// Position is zeroed here because UpdateCellPositions adds offsets to the current
				// y rather than setting it.
				rectTransform.anchoredPosition3D = Vector3.zero;
				claimCellPrefab.transform.localScale = Vector3.one;
				// A cell's claim button calls RequestClaimDailyChallenge with that cell's Slot.
				cell.OnClick = RequestClaimDailyChallenge;
				cell.GetValueToSend = cell.GetSlot;
				_challenges.Add(cell);
			}
		}

		private DailyCell CreateDailyRewardCell()
		{
			if (DailyRewardCellPrefab == null)
			{
				Debug.LogWarning("DailyRewardCellPrefab should be sat through the editor!");
				DailyRewardCellPrefab = Resources.Load<GameObject>("Prefab/UI/DailyRewardCell");
			}
			var generatedPrefab = Object.Instantiate(DailyRewardCellPrefab, DailyChallengeContainer, true);
			DailyRewardCell cell = generatedPrefab.GetComponent<DailyRewardCell>();
			RectTransform rectTransform = generatedPrefab.GetComponent<RectTransform>();
			rectTransform.anchoredPosition3D = Vector3.zero;
			generatedPrefab.transform.localScale = Vector3.one;
			return cell;
		}

		List<DailyChallengeInfo> SortDailyChallengesAndReturnNewList(DailyChallenges dailyChallengesMap)
		{
			var toSort = new List<DailyChallengeInfo>();
			toSort.AddRange(dailyChallengesMap.Values);
			// Ordering comes from DailyChallengeInfo's own comparison; cells are filled in this
			// order.
			toSort.Sort();
			return toSort;
		}

		/// <summary>
		/// Reverse lookup by ==. It returns 0 when nothing matches, which StartClaim treats as out
		/// of range.
		/// </summary>
		int GetSlotForDailyChallengeInfo(DailyChallenges dailyChallengesMap, DailyChallengeInfo info)
		{
			foreach (int slot in dailyChallengesMap.Keys)
			{
				if (dailyChallengesMap[slot] == info)
				{
					return slot;
				}
			}
			return 0;
		}

		bool ShouldCreateDailyReward()
		{
			// The reward cell appears when there is no onboarding state, or once onboarding
			// reaches LvlUpAfterExpedition.
			if ((Storage.Instance.OnboardingState == null) ||
			    (Storage.Instance.OnboardingState.GetCurrentOnboardingState() >= OnboardingState.LvlUpAfterExpedition))
			{
				return true;
			}
			return false;

		}

		protected void UpdateChallenges(DailyChallenges dailyChallengesMap, long time, bool animate, int claimedIndex)
		{
			if (dailyChallengesMap == null)
			{
				return;
			}
			if (DailyChallengeContainer == null)
			{
				Debug.LogError("DAILY CHALLENGE CONTAINER MISSING");
				return;
			}

			// Dont update while in middle of claiming
			if (_claimTimer > 0f)
			{
				return;
			}

			ClearDailyChallengeCells();
			CreateDailyChallengeCells(dailyChallengesMap.Count);
			_cellList.Clear();

			var challenges = SortDailyChallengesAndReturnNewList(dailyChallengesMap);

			int timeCounter = 0;
			for (int i = 0; i < challenges.Count; i++)
			{
				DailyChallengeInfo info = challenges[i];
				if (info.IsClaimed() && info.GetCompletedAtTimestamp() > 0L)
				{
					// Claimed challenges get staggered unlock timers 28800 seconds (8 hours)
					// apart. With time 1000, the first gets 1000, the second 29800 and the third
					// 58600.
					_challenges[i].SetTime(time + (8 * 60 * 60 * timeCounter));
					timeCounter++;
				}
				else
				{
					_challenges[i].SetTime(0);
				}

				_challenges[i].SetChallenge(info);
				_challenges[i].Slot = GetSlotForDailyChallengeInfo(dailyChallengesMap, info);
				_challenges[i].Expand(_expand);
				_cellList.Add(_challenges[i]);
			}
			if (ShouldCreateDailyReward())
			{
				DailyCell rewardCell = CreateDailyRewardCell();
				_cellList.Add(rewardCell);
			}
			// Ready-to-claim cells come first, then higher progress, then the shorter timer.
			// Claimed cells report progress 0, so they fall to the bottom, ordered by unlock time.
			_cellList = _cellList.OrderByDescending(cell => cell.IsReadyToClaim()).ThenByDescending(cell => cell.GetProgress()).ThenBy(cell => cell.CellTime).ToList();
			UpdateCellPositions();
		}

		void UpdateCellPositions()
		{
			for (int i = 0; i < _cellList.Count; i++)
			{
				RectTransform rectTransform = _cellList[i].GetComponent<RectTransform>();
				var anchoredPosition3D = rectTransform.anchoredPosition3D;
				// Correct only on freshly created cells whose y was zeroed; a second call would
				// shift them again.
				anchoredPosition3D.y += i * _challengeSpacing;
				rectTransform.anchoredPosition3D = anchoredPosition3D;
			}
		}

		// Use this for initialization
		public void Start()
		{
			this.RefreshDailyChallenges();
		}
		
		// Update is called once per frame
		public void Update()
		{
			UpdateClaim();
		}

		public void Button_Expand()
		{
			_expand = !_expand;
			if (_expand)
			{
				this.animator.Play("DailyChallengeGuiOpen");
				// A negative y scale flips the arrow icon.
				_expandButtonIcon.localScale = new Vector3(1, -1, 1);
			}
			else
			{
				this.animator.Play("DailyChallengeGuiClose");
				_expandButtonIcon.localScale = Vector3.one;
			}

			// Only challenge cells get the flag; the reward cell is not in _challenges.
			for (int i = 0; i < _challenges.Count; i++)
			{
				_challenges[i].Expand(_expand);
			}
		}

		public int? GetChallengeIdFromSlot(int slotClaimed)
		{
			if (_challenges != null)
			{
				// This matches the cell's Slot field. It returns null when no cell has that
				// slot.
				for (int i = 0; i < _challenges.Count; i++)
				{
					if (_challenges[i].Slot == slotClaimed)
					{
						// A matching cell with no challenge set yields 0, not null.
						return _challenges[i].GetChallenge();
					}
				}
			}
			return null;
		}
	}
}
