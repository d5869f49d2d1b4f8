/*
 * Shows one clan's details, picked through the static fields before the scene loads: either an
 * open clan from a list or a clan from an invite. Awake fills the banner with what is already
 * known and asks the social server for the full clan info. While that request is pending, the
 * detail group stays hidden and Update spins the sawblade icon; SuccessCallback then fills every
 * label and reveals the group. JoinClan checks the player's level and clan status, then sends a
 * join request or accepts the invite. OnDestroy clears the statics so a later visit starts empty.
 */
using System;
using com.syvefen.core.log;
using com.syvefen.core.network.json;
using com.syvefen.fra.config;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message.clan;
using com.syvefen.fra.spine;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes.clan
{
	public class InspectClan : BaseScene
	{
		// Have two static variables so we can set which open clan or clan invite we should inspect from outside of this scene
		public static OpenClanState OpenClanToInspect;
		/// <summary>
		/// If both fields are set, the open clan wins, because Awake and JoinClan check it first.
		/// </summary>
		public static ClanInviteDetails ClanInviteInspect;
		// To label what should happen when the player accepts the invite. 
		public static Action OnAcceptClanInvite;
		public ClanEmblem Banner;
		public Button JoinOpenClan;

		public Text MemberLabel;
		public Text RatingLabel;
		public Image LocalIcon;

		public Text LocalPlacement;
		public Text GlobalPlacement;
		public Text[] MemberLeagueCountLabels;
		public Text SupporterLabel;
		public Text WinsLabel;
		public Text WinRateLabel;
		public Text FoundedBy;
		public Text ClanLeaderLabel;
		public GameObject HiddenGroup;
		public Image SawbladeIcon;
		public GameObject Avatar;

		private SpineSetupController _spineAvatarController;

		protected override void Awake()
		{
			base.Awake();
			// Stays inactive until GetClanInfoResponse arrives; while it is inactive, Update
			// rotates the sawblade as a loading indicator.
			HiddenGroup.SetActive(false);

			if (OpenClanToInspect != null)
			{
				Banner.SetEmblem(OpenClanToInspect.Emblem);
				Banner.SetClanName(OpenClanToInspect.Name);
				Banner.SetClanLevel(OpenClanToInspect.Level);
				// The list entry's member count is shown at once and is later overwritten by the
				// server's value.
				MemberLabel.text = string.Format("{0} / 50 CLAN MEMBERS", OpenClanToInspect.Members);
				RatingLabel.text = OpenClanToInspect.Rating.ToString();
				SocialServer.Instance.SendRequest(new GetClanInfoRequest(OpenClanToInspect.Id));
			}
			else if(ClanInviteInspect != null)
			{
				// Changing the join open clan button to a accept button instead og join open clan. 
				JoinOpenClan.transform.Find("Text").GetComponent<Text>().text = "ACCEPT INVITE";
				Banner.SetEmblem(ClanInviteInspect.ClanState.Emblem);
				Banner.SetClanName(ClanInviteInspect.ClanState.Name);
				// The invite branch sets no level, member or rating text; those labels keep their
				// scene values until the response fills them.
				SocialServer.Instance.SendRequest(new GetClanInfoRequest(ClanInviteInspect.ClanState.Id));
			}
			
			_spineAvatarController = Avatar.GetComponentInChildren<SpineSetupController>();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Static fields outlive the scene, so without this reset a later visit could show this
			// clan again.
			OpenClanToInspect = null;
			ClanInviteInspect = null;
			OnAcceptClanInvite = null;
		}

		public void JoinClan()
		{
			// The level gate is waived for any account whose prestige is above zero.
			if (Storage.Instance.PlayerAccount.GetLevel() < Clan.MinInviteClanLevel && Storage.Instance.PlayerAccount.Prestige <= 0)
			{
				ModalDialogue.CreateForceYes("Too low level", "You must be level 6 to join a clan");
				return;
			}

			if (Storage.Instance.PlayerAccount.IsInClan())
			{
				ModalDialogue.CreateForceYes("In Clan", "Please leave your current clan before joining this one");
				return;
			}

			if (OpenClanToInspect != null)
			{
				SocialServer.Instance.SendRequest(new JoinOpenClanRequest(OpenClanToInspect.Id));
			}
			else if (ClanInviteInspect != null)
			{
				SocialServer.Instance.SendRequest(new AcceptClanRequest(ClanInviteInspect));
				if (OnAcceptClanInvite != null)
				{
					OnAcceptClanInvite();
				}
			}
		}

		void Update()
		{
			if (!HiddenGroup.activeSelf)
			{
				// Multiplying by Time.deltaTime keeps the spin speed the same at any frame rate.
				SawbladeIcon.transform.Rotate(VectorUtils.SawbladeLoadingIconRotateDir * Time.deltaTime * -125);
			}
		}

		public override void SuccessCallback(Response response)
		{
			if (response is GetClanInfoResponse)
			{
				HiddenGroup.SetActive(true);
				SawbladeIcon.enabled = false;
				GetClanInfoResponse msg = (GetClanInfoResponse)response;
				ClanInfoResponse clanInfo = msg.ClanInfo;

				// Ranks below 1 or above 5000 show as "5000+". A rank of 0 or 7000 gives "5000+",
				// while 42 gives "42".
				bool isLocalRankOutsideRange = clanInfo.LocalRanking < 1 || clanInfo.LocalRanking > 5000;
				string localRanking = isLocalRankOutsideRange ? "5000+" : clanInfo.LocalRanking.ToString();
				bool isGlobalRankOutsideRange = clanInfo.GlobalRanking < 1 || clanInfo.GlobalRanking > 5000;
				string globalRanking = isGlobalRankOutsideRange ? "5000+" : clanInfo.GlobalRanking.ToString();

				LocalPlacement.text = localRanking;
				GlobalPlacement.text = globalRanking;

				string countryCode = CountryConfiguration.GetCountry(clanInfo.Country).StringCode;

				LocalIcon.sprite = Resources.Load<Sprite>("Images/flags/" + countryCode);

				SupporterLabel.text = string.Format("SUPPORTERS: {0}", clanInfo.NumberOfSupporters);
				WinsLabel.text = string.Format("WINS: {0}", clanInfo.ClanBattleWins);
				// With no games played the rate is 0 instead of a division by zero. For example,
				// 30 wins out of 40 games gives 75.
				float winRate = clanInfo.ClanBattleGames > 0 ? ((float)clanInfo.ClanBattleWins / (float)clanInfo.ClanBattleGames) * 100 : 0f;
				WinRateLabel.text = string.Format("WIN RATE: {0}%", ClanUiUtils.GetPercentageString(winRate));

				// CreationTime counts seconds since the Unix epoch in UTC, so 86400 is shown as
				// 02.01.1970.
				DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(clanInfo.CreationTime);

				FoundedBy.text = string.Format("FOUNDED {0} BY {1}", dt.ToString("dd.MM.yyyy"), clanInfo.CreatorName);
				ClanLeaderLabel.text = string.Format("CLAN LEADER: {0}", clanInfo.LeaderName);
				MemberLabel.text = string.Format("{0} / 50 CLAN MEMBERS", clanInfo.NumberOfMembers);
				RatingLabel.text = clanInfo.Rating.ToString();
				Banner.SetClanLevel(clanInfo.Level);

				ClanUiUtils.UpdateLeagueDistributionLabels(MemberLeagueCountLabels, clanInfo.LeagueDistribution);

				// A null outfit leaves the avatar as it was set up.
				if(clanInfo.LeaderOutfit != null)
					_spineAvatarController.SetOutfit(clanInfo.LeaderOutfit);
			}
		}
	}
}
