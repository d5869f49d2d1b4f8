/*
 * A clan list row that expands into a details panel when toggled and shrinks back when toggled
 * again. Toggle takes a details object from a shared pool and parents it under the layout element.
 * It then sets up the action buttons and fills in stats. Update runs a per-frame height animation
 * between StandardSize and ExpandedLegendarySize from countdown timers. Until leaderboard stats
 * arrive, the details show a spinning sawblade instead of the stats container, and SetStats swaps
 * the two. The promote, demote, kick and add-friend buttons call into the Clan scene object in
 * ToSend, then snap the row shut with HardClose.
 */
namespace com.syvefen.fra.ui {
	using UnityEngine;
	using UnityEngine.UI;

	using com.syvefen.fra.utils;
	using com.syvefen.fra.model;
	using com.syvefen.fra.config;
	using com.syvefen.fra.scenes;

	public class ClanMemberElement : MonoBehaviour {

		public const float SecondsToExpand = 0.150f;
		public const float SecondsToShrink = 0.100f;
		public const float StandardSize = 70;
		public const float ExpandedLegendarySize = 250;

		public ClanMember ClanMemberData;
		/// <summary>
		/// When null, expanding shows the sawblade spinner. SetStats stores the value here, so a
		/// later expand fills the stats at once.
		/// </summary>
		public RankedPlayerDetails LeaderboardDetails;
		public bool Expanded = false;
		bool playAnimation = false;
		/// <summary>
		/// Countdown in seconds for the expand animation, reduced by Time.deltaTime each frame
		/// until it reaches zero or below.
		/// </summary>
		float _secondsTilExpanded;
		/// <summary>
		/// Countdown in seconds for the shrink animation, handled the same way as the expand timer.
		/// </summary>
		float _secondsTilShrunk;
		public LayoutElement ExpandedLayoutElement;
		/// <summary>
		/// True while a height animation is running. It is cleared when the active timer runs out,
		/// or by HardClose.
		/// </summary>
		bool _changeElementSizeAnimation = false;

		public Color DetailedPrimaryColor;
		public Color DetailedSecondaryColor;
		public Color LegendaryPrimaryColor;
		public Color LegendarySecondaryColor;

		public CanvasGroup CanvasGroup;
		public Text PlacementLabel;
		public Text UsernameLabel;
		public Text ClanLabel;
		public Text RankingLabel;
		public Text LevelLabel;

		public Image Prestige;
		public Image PlayerIcon;
		public SpriteMapper SpriteMapper;

		public RankedClanDetails Details;
		public Image CellBackground;
		public Sprite UnselectedBackground;
		public Sprite SelectedBackground;
		public Image OnlineStatus;
		public Image ClanSupporter;

		/// <summary>
		/// Height the expand animation eases from. The shown code only ever sets it to
		/// StandardSize.
		/// </summary>
		private float startValue = StandardSize;
		public scenes.Clan ToSend;

		/// <summary>
		/// Flips the expanded state and returns the new state. On expand, CheckAndCreateDetails
		/// must run first, because UpdateButtons and SetStats both dereference Details. On
		/// collapse, the details are hidden at once and only the row height animates back down.
		/// </summary>
		public bool Toggle()
		{
			Expanded = !Expanded;
			playAnimation = Expanded;
			if(Expanded)
			{
				CheckAndCreateDetails();
				UpdateButtons();

				if(LeaderboardDetails != null)
				{
					SetStats(LeaderboardDetails);
				}

				_secondsTilExpanded = ClanMemberElement.SecondsToExpand;
				Details.gameObject.SetActive(true);
				// The sawblade shows only while no stats are cached, and the stats container shows
				// exactly when the sawblade doesn't.
				Details.Sawblade.enabled = LeaderboardDetails == null;
				Details.StatsContainer.SetActive(!Details.Sawblade.enabled);
			}
			else
			{
				_secondsTilShrunk = ClanMemberElement.SecondsToShrink;
				startValue = StandardSize;
				HideDetails();
			}
			_changeElementSizeAnimation = true;

			return Expanded;
		}

		/// <summary>
		/// Reparents with worldPositionStays false so the pooled object takes the local layout.
		/// Blanking both labels keeps the previous row's stats from showing before SetStats runs.
		/// </summary>
		void CheckAndCreateDetails()
		{
			Details = (RankedClanDetails) scenes.Clan.ClanMemberDetails.GetNextDetails();
			Details.transform.SetParent(ExpandedLayoutElement.gameObject.transform, false);
			Details.LeftLabels.text = string.Empty;
			Details.RightLabel.text = string.Empty;
		}

		/// <summary>
		/// Stops any running animation and snaps to standard height and the unselected sprite,
		/// skipping the shrink. It relies on Details having been set by an earlier expand.
		/// </summary>
		public void HardClose()
		{
			Expanded = false;
			playAnimation = false;
			_changeElementSizeAnimation = false;
			_secondsTilExpanded = 0;
			_secondsTilShrunk = 0;
			Details.gameObject.SetActive(false);
			ExpandedLayoutElement.minHeight = ClanMemberElement.StandardSize;
			CellBackground.sprite = UnselectedBackground;
		}

		/// <summary>
		/// Expanding eases the height and calls ShowDetails every frame while ClanMemberData is
		/// set. Shrinking is linear.
		/// </summary>
		void DoSizeChangeAnimation()
		{
			if(_changeElementSizeAnimation)
			{
				if(Expanded)
				{
					CellBackground.sprite = SelectedBackground;
					_secondsTilExpanded -= Time.deltaTime;

					if(_secondsTilExpanded > 0)
					{
						float expandedSize = ClanMemberElement.ExpandedLegendarySize;
						// Progress runs from 0 to 1: with 0.05 s left of 0.150, it is 1 - 0.333 =
						// 0.667 before easing.
						float perc = CoroutineUtils.EaseOut(1 - (_secondsTilExpanded / ClanMemberElement.SecondsToExpand), 2);
						ExpandedLayoutElement.minHeight = startValue + (expandedSize - startValue)*perc;
					}
					else
					{
						ExpandedLayoutElement.minHeight = ClanMemberElement.ExpandedLegendarySize;
						_changeElementSizeAnimation = false;
					}

					if(ClanMemberData != null)
					{
						ShowDetails();
						playAnimation = false;
					}
				}
				else
				{
					_secondsTilShrunk -= Time.deltaTime;
					if(_secondsTilShrunk > 0)
					{
						// Example: with 0.05 s left of 0.1, the height is 70 + 180 * 0.5 = 160.
						ExpandedLayoutElement.minHeight = ClanMemberElement.StandardSize + ((ClanMemberElement.ExpandedLegendarySize - ClanMemberElement.StandardSize) * (_secondsTilShrunk / ClanMemberElement.SecondsToShrink));

					}
					else
					{
						Details.gameObject.SetActive(false);
						_changeElementSizeAnimation = false;
						ExpandedLayoutElement.minHeight = ClanMemberElement.StandardSize;
						CellBackground.sprite = UnselectedBackground;
					}
				}
			}
		}

		public void Update() 
		{
			DoSizeChangeAnimation();
			// The null checks let Update run before any details have been borrowed.
			if(Details != null && Details.Sawblade != null && Details.Sawblade.enabled)
			{
				// Scaling by deltaTime keeps the spin speed independent of frame rate.
				Details.Sawblade.transform.Rotate(VectorUtils.SawbladeLoadingIconRotateDir*Time.deltaTime * -125);
			}
		}

		public void ShowDetails()
		{
			Details.gameObject.SetActive(true);
		}

		public void HideDetails()
		{
			Details.gameObject.SetActive(false);
		}

		/// <summary>
		/// Builds the colour string used in rich-text colour tags. Color(1, 0.5, 0) gives 255, 127,
		/// 0, which is "#FF7F00".
		/// </summary>
		public static string ToRgbHex(Color c)
		{
			return string.Format("#{0:X2}{1:X2}{2:X2}", ToByte(c.r), ToByte(c.g), ToByte(c.b));
		}

		private static byte ToByte(float f)
		{
			// Clamping then truncating maps 1.2 to 255, -0.1 to 0 and 0.5 to 127.
			f = Mathf.Clamp01(f);
			return (byte)(f * 255);
		}

		internal void ShowCanvasGroup()
		{
			// Alpha, raycast blocking and interactivity change together, so a hidden row neither
			// shows nor takes input.
			CanvasGroup.alpha = 1;
			CanvasGroup.blocksRaycasts = true;
			CanvasGroup.interactable = true;
		}

		internal void HideCanvasGroup()
		{
			CanvasGroup.alpha = 0;
			CanvasGroup.blocksRaycasts = false;
			CanvasGroup.interactable = false;
		}

		public void SetPlayerIcon(int icon)
		{
			PlayerIcon.sprite = SpriteMapper.GetPlayerIcon(icon);
		}

		/// <summary>
		/// Fills two three-line rich-text blocks: 2v2 games, 2v2 win rate and total games on the
		/// left; kills, best rating and overall win rate on the right. It can be called after
		/// expanding, once stats arrive, but needs Details to be set.
		/// </summary>
		public void SetStats(RankedPlayerDetails details)
		{
			Details.Sawblade.enabled = false;
			Details.StatsContainer.SetActive(true);
			LeaderboardDetails = details;

			string detailedPrimaryColor = ClanMemberElement.ToRgbHex(DetailedPrimaryColor);
			string detailedSecondaryColor = ClanMemberElement.ToRgbHex(DetailedSecondaryColor);

			string leftLabelOne = string.Format("<color={0}>2v2 GAMES:</color> <color={1}>{2}</color>", detailedPrimaryColor, detailedSecondaryColor, LargeNumberFormatter.FormatLargeNumber(details.TwoVsTwoGames));

			// Rates are fractions scaled to percent: 0.42 becomes 42 before formatting, and "%" is
			// appended in the label.
			float winRate = details.GetTwoVsTwoWinRate() * 100;
			string resultWinRate = ClanUiUtils.GetPercentageString(winRate);
			string leftLabelTwo = string.Format("<color={0}>2v2 WINS:</color> <color={1}>{2}%</color>", detailedPrimaryColor, detailedSecondaryColor, resultWinRate);

			string leftLabelThree = string.Format("<color={0}>GAMES:</color> <color={1}>{2}</color>", detailedPrimaryColor, detailedSecondaryColor, LargeNumberFormatter.FormatLargeNumber(details.NumberOfGames));
			string leftLabels = string.Format("{0}\n{1}\n{2}", leftLabelOne, leftLabelTwo, leftLabelThree);
			Details.LeftLabels.text = leftLabels;


			string rightLabelOne = string.Format("<color={0}>KILLS:</color> <color={1}>{2}</color>", detailedPrimaryColor, detailedSecondaryColor, LargeNumberFormatter.FormatLargeNumber(details.Kills));
			string rightLabelTwo = string.Format("<color={0}>BEST RATING:</color> <color={1}>{2}</color>", detailedPrimaryColor, detailedSecondaryColor, LargeNumberFormatter.FormatLargeNumber(details.BestRating));

			float winRateAll = details.WinRate * 100;
			string resultWinRateAll = ClanUiUtils.GetPercentageString(winRateAll);
			string rightLabelThree = string.Format("<color={0}>WIN RATE:</color> <color={1}>{2}%</color>", detailedPrimaryColor, detailedSecondaryColor, resultWinRateAll);

			string rightLabels = string.Format("{0}\n{1}\n{2}", rightLabelOne, rightLabelTwo, rightLabelThree);
			Details.RightLabel.text = rightLabels;
		}

		public void SetLevelAndPrestige(int level, int prestige)
		{
			LevelLabel.text = level + "";
			Prestige.sprite = SpriteMapper.GetPrestigeIcon(prestige);
		}

		void UpdateButtons()
		{
			// Shown only for someone who is neither already a friend nor the local player.
			bool displayAddFriend = Storage.Instance.FriendsState.GetFriendForId(ClanMemberData.PlayerId, false) == null && ClanMemberData.PlayerId != Storage.Instance.PlayerAccount.PlayerId;

			ClanRank playerRank = Storage.Instance.PlayerAccount.ClanRank;
			// Ranks are compared as ordered enum values. Only ranks above Lieutenant may act, and only
			// on members ranked strictly below themselves.
			bool canModifyOthers = playerRank > ClanRank.Lieutenant && playerRank > ClanMemberData.Rank;
			// A member already at Leader can't be promoted further, and one at Member can't be
			// demoted.
			bool canPromote = canModifyOthers && ClanMemberData.Rank < ClanRank.Leader;
			bool canDemote = canModifyOthers && ClanMemberData.Rank > ClanRank.Member;
			bool canKick = canModifyOthers;

			// Promote only available to LEADER & CO-LEADER
			Details.Promote.gameObject.SetActive(canPromote);
			if(canPromote)
			{
				// Each lambda reads the ClanMemberData field when clicked, then closes the row
				// with HardClose instead of animating it shut.
				ToSend.RemoveListenerAndSetAction(Details.Promote, () =>
				{
					ToSend.Promote(ClanMemberData);
					HardClose();
				});
			}

			// Demote only available to LEADER & CO-LEADER
			Details.Demote.gameObject.SetActive(canDemote);
			if(canDemote)
			{
				ToSend.RemoveListenerAndSetAction(Details.Demote, () =>
				{
					ToSend.Demote(ClanMemberData);
					HardClose();
				});
			}

			// Kick only available to LEADER & CO-LEADER
			Details.Kick.gameObject.SetActive(canKick);
			if(canKick)
			{
				ToSend.RemoveListenerAndSetAction(Details.Kick,() =>
				{
					ToSend.Kick(ClanMemberData);
					HardClose();
				});
			}

			// Add friend available to everyone (but not yourself)
			Details.AddFriend.gameObject.SetActive(displayAddFriend);
			if(displayAddFriend)
			{
				ToSend.RemoveListenerAndSetAction(Details.AddFriend, () =>
				{
					ToSend.AddFriend(ClanMemberData);
					HardClose();
				});
			}
		}
	}
}
