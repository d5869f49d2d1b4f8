/*
 * Shows one player's name, clan, level, league, prestige and icon, with an expandable row of
 * actions: friend request, clan invite, power-up inspection and report. SetInfo caches the player
 * fields that the action handlers and the button refresh read later. Expanding through OnClick or
 * SetExpanded recomputes which buttons are visible from the stored account, the friends state and
 * this instance's sent flags. Each action handler then invokes OnPressedButton, whether or not it
 * sent anything.
 */
using System;
using System.Collections.Generic;
using com.syvefen.fra.config;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message;
using com.syvefen.fra.network.message.clan;
using com.syvefen.fra.network.message.friends;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes
{
	public class PlayerInfoPostGame : MonoBehaviour
	{
		public Text NameText;
		public Text ClanNameText;
		public Text LevelText;
		public Text LeagueText;
		public Image Prestige;
		public Image LeagueBadge;
		public Image PlayerIcon;
		public SpriteMapper SpriteMapper;
		
		public GameObject ExpandableButtons;
		public Button AddFriendButton;
		public Button AddToClanButton;
		public Button ShowPowerupsButton;
		public Button ReportButton;

		/// <summary>
		/// Invoked at the end of every action handler, including when a repeated press sends no
		/// request.
		/// </summary>
		public Action OnPressedButton;
		
		private string _playerId;
		private string _username;
		private int _prestige;
		private int _icon;
		private int _level;
		private List<int> _powerUps;
		private bool _expanded;
		/// <summary>
		/// These flags are never cleared here, so each request goes out at most once per component,
		/// even after SetInfo switches to another player.
		/// </summary>
		private bool _sentFriendRequest;
		private bool _sentClanRequest;
		private bool _sentReport;

		public void SetInfo(string playerId, string username, string clanName, int level, int league, int prestige, int icon, List<int> powerUps)
		{
			// Collapses only when the id changes, so refreshing the same player keeps the row
			// open; the first call collapses because _playerId starts null.
			if (_playerId != playerId)
			{
				// do not stay expanded when we show new info
				SetExpanded(false);
			}
			
			_level = level;
			_playerId = playerId;
			_username = username;
			_prestige = prestige;
			_icon = icon;
			_powerUps = powerUps;

			NameText.text = _username;
			ClanNameText.text = clanName;
			LevelText.text = level.ToString();
			LevelText.color = SpriteMapper.GetPrestigeTextColors(prestige);
			LeagueBadge.sprite = SpriteMapper.GetLeagueBadge(league);
			// The league number is cast to the League enum and shown by its member name.
			LeagueText.text = ((League)league).ToString();
			LeagueText.color = SpriteMapper.GetRomanNumeralColor(league);
			Prestige.sprite = SpriteMapper.GetPrestigeIcon(_prestige);
			PlayerIcon.sprite = SpriteMapper.GetPlayerIcon(_icon);
		}
		
		public void OnClick()
		{
			SetExpanded(!_expanded);
		}

		public void SetExpanded(bool expanded)
		{
			_expanded = expanded;
			ExpandableButtons.SetActive(expanded);
			if (_expanded)
			{
				UpdateButtons();
			}
		}

		/// <summary>
		/// The clan invite needs the local account in a clan at rank Lieutenant or higher. The
		/// target also needs level at least Clan.MinInviteClanLevel or any prestige, so a level 3
		/// player with prestige 1 qualifies.
		/// </summary>
		private void UpdateButtons()
		{
			var hasClan = Storage.Instance.PlayerAccount.ClanState != null &&
			              Storage.Instance.PlayerAccount.ClanRank >= ClanRank.Lieutenant;
			AddFriendButton.gameObject.SetActive(false);
			AddToClanButton.gameObject.SetActive(hasClan && !_sentClanRequest && 
			                                     (_level >= Clan.MinInviteClanLevel || _prestige > 0));
			ReportButton.gameObject.SetActive(!_sentReport);
			
			AddFriendButton.gameObject.SetActive(true);
			// The friend button ends up visible only if the target is not already a friend and no
			// request was sent from this instance.
			var isAlreadyFriend = Storage.Instance.FriendsState.GetFriendForId(_playerId, false) != null;
			AddFriendButton.gameObject.SetActive(!isAlreadyFriend && !_sentFriendRequest);
		}

		public void OnAddFriend()
		{
			if (!string.IsNullOrEmpty(_playerId) && !_sentFriendRequest)
			{
				// The flag is set before sending, so a second press does nothing except fire
				// OnPressedButton.
				_sentFriendRequest = true;

				SocialServer.Instance.SendRequest(new FriendRequest(_playerId));
			}
			
			if (OnPressedButton != null)
			{
				OnPressedButton();
			}
		}

		public void OnAddClan()
		{
			if (!string.IsNullOrEmpty(_playerId) && !_sentClanRequest)
			{
				_sentClanRequest = true;

				SocialServer.Instance.SendRequest(new InviteToClanRequest(_playerId));
			}
			
			if (OnPressedButton != null)
			{
				OnPressedButton();
			}
		}

		public void OnInspectPowerup()
		{
			// The target's name and power-ups are handed over through static fields on
			// InspectPowerups, assigned before the scene is loaded.
			InspectPowerups.PlayerName = _username;
			InspectPowerups.Powerups = _powerUps;
			ChangeScene.LoadScene(ChangeScene.LoadableScene.InspectPowerups, true, true);
			
			if (OnPressedButton != null)
			{
				OnPressedButton();
			}
		}
		
		public void OnReport()
		{
			if (!_sentReport)
			{
				_sentReport = true;
				// The target id goes through ReportPlayer's static field, set before the overlay
				// loads; the report flag limits this to one overlay per instance.
				ReportPlayer.TargetPlayerId = _playerId;
				ChangeScene.LoadScene(ChangeScene.LoadableScene.ReportOverlay, true, true);
			}
			
			if (OnPressedButton != null)
			{
				OnPressedButton();
			}
		}
	}
}
