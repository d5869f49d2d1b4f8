/*
 * Shows one member of a party list and a menu of actions for them. SetInfo stores the player's
 * data, fills the labels, swaps the header for a self label when the row is the local player, and
 * shows one status bubble for the player's state; RefreshWithPlayerState updates only the bubble.
 * Clicking toggles the expandable buttons, whose visibility UpdateButtons recomputes on each
 * expand. The action handlers send social or party messages, or open overlay scenes, using the
 * stored id and data, then collapse the menu.
 */
using System;
using System.Collections.Generic;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message.clan;
using com.syvefen.fra.network.message.friends;
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.UI;
using PlayerState = com.syvefen.fra.network.partyserver.PlayerState;

namespace com.syvefen.fra.scenes
{
public class PlayerInfoPartyHandler : MonoBehaviour
{
    public Text NameText;
    public Text ClanNameText;
    public Text LevelText;
    public Text LeagueText;
    public GameObject PlayerIngame;
    public GameObject PlayerInShop;
    public GameObject PlayerWatchingAd;
    public GameObject PlayerChatting;
    public Image Prestige;
    public Image LeagueBadge;
    public Text ButtonTeamText;
    public Image PlayerIcon;
    public SpriteMapper SpriteMapper;
    public GameObject ExpandableButtons;
    public Button AddFriendButton;
    public Button AddToClanButton;
    public Button ShowPowerupsButton;
    public Button ReportButton;
    public Button ChangeTeamButton;
    public Button LeavePartyButton;
    public CanvasGroup HeaderContent;
    public GameObject SelfNameText;

    private string _playerId;
    private string _username;
    private string _clanName;
    private int _level;
    private int _league;
    private int _prestige;
    private int _icon;
    private List<int> _powerUps;

    private bool _expanded;

    public void SetInfo(string playerId, string username, string clanName, int level, int league, int prestige, int icon, List<int> powerUps, PlayerState playerState)
    {
        // Collapses the menu when the row now shows a different player, so buttons computed for
        // the previous one don't stay open.
        if (this._playerId != playerId)
        {
            SetExpanded(false);
        }

        this._playerId = playerId;

        // _playerId is stored even when NameText is unassigned, so IsSelf and the actions still
        // use the new id.
        if (!NameText)
        {
            return;
        }

        this._username = username;
        this._clanName = clanName;
        this._level = level;
        this._league = league;
        this._prestige = prestige;
        this._icon = icon;
        this._powerUps = powerUps;

        NameText.text = _username;

        ClanNameText.text = _clanName;

        LevelText.text = _level.ToString ();
        LevelText.color = SpriteMapper.GetPrestigeTextColors (prestige);

        // The league label is the League enum member name for that number.
        LeagueText.text = ((League) _league).ToString();
        LeagueText.color = this.SpriteMapper.GetRomanNumeralColor(league);

        LeagueBadge.sprite = this.SpriteMapper.GetLeagueBadge(_league);

        Prestige.sprite = SpriteMapper.GetPrestigeIcon (_prestige);

        Sprite playerIconSprite = SpriteMapper.GetPlayerIcon(_icon);
        PlayerIcon.sprite = playerIconSprite;

        // For the local player, the header becomes invisible and ignores clicks, and a separate
        // self label is shown instead.
        if (IsSelf ()) {
            HeaderContent.alpha = 0;
            HeaderContent.blocksRaycasts = false;
            SelfNameText.SetActive (true);
        } else {
            HeaderContent.alpha = 1;
            HeaderContent.blocksRaycasts = true;
            SelfNameText.SetActive (false);
        }


        HideAllStateBubbles();
        ShowActiveStateBubble(playerId, playerState);
    }

    public void SetInfo(PlayerLobbyState data)
    {
        this.SetInfo(data.playerId, data.username, data.clanName, data.level, data.league, data.prestige, data.icon, data.powerups, data.state);
    }

    private void HideAllStateBubbles() {
        PlayerIngame.SetActive(false);
        PlayerInShop.SetActive(false);
        PlayerWatchingAd.SetActive(false);
        PlayerChatting.SetActive(false);
    }

    /// <summary>
    /// A bubble shows only when the id matches the stored one. A null or different id, or a state
    /// other than these four, leaves all bubbles hidden.
    /// </summary>
    private void ShowActiveStateBubble(string playerId, PlayerState playerState)
    {
        if (playerId == null)
        {
            return;
        }

        if (this._playerId == playerId)
        {
            if (playerState == PlayerState.IN_GAME)
            {
                PlayerIngame.SetActive(true);
            }
            else if (playerState == PlayerState.WATCHING_VIDEO)
            {
                PlayerWatchingAd.SetActive(true);
            }
            else if (playerState == PlayerState.IN_STORE)
            {
                PlayerInShop.SetActive(true);
            }
            else if (playerState == PlayerState.CHATTING)
            {
                PlayerChatting.SetActive(true);
            }
        }
    }

    public void RefreshWithPlayerState(String playerId, PlayerState playerState)
    {
        HideAllStateBubbles();
        ShowActiveStateBubble(playerId, playerState);
    }

    public void OnClick() {
        SetExpanded(!_expanded);
    }

    /// <summary>
    /// Button visibility is recomputed only when expanding, so it reflects the state at the moment
    /// of opening.
    /// </summary>
    public void SetExpanded(bool expanded) {
        _expanded = expanded;
        ExpandableButtons.SetActive (expanded);
        if (_expanded)
        {
            UpdateButtons();
        }
    }

    private bool IsSelf() {
        return Storage.Instance.PlayerAccount.PlayerId == _playerId;
    }

    private void UpdateButtons() {
        bool isSelf = IsSelf();
        bool isPartyLeader = PartyModule.Instance.IsPartyLeader();
        String sceneName = gameObject.scene.name.ToLower();
        // Lobby detection compares the lowercased scene name with "mainmenu" or "scroll", and
        // leaving is offered only there.
        bool isInLobby = sceneName.Equals("mainmenu") || sceneName.Equals("scroll");

        // Clan invites need the viewer to be in a clan ranked Lieutenant or higher. The target
        // must reach the minimum invite level or have any prestige.
        bool isInClanAndCanInvite = (Storage.Instance.PlayerAccount.ClanState != null && Storage.Instance.PlayerAccount.ClanRank >= ClanRank.Lieutenant) 
            && (_level >= Clan.MinInviteClanLevel || _prestige > 0) ;
        // The player counts as a friend when FriendsState finds an entry for this id.
        bool isAlreadyFriends = Storage.Instance.FriendsState.GetFriendForId(_playerId) != null;

        AddFriendButton.gameObject.SetActive(!isSelf && !isAlreadyFriends);
        AddToClanButton.gameObject.SetActive(!isSelf && isInClanAndCanInvite);
        ShowPowerupsButton.gameObject.SetActive(!isSelf);
        ReportButton.gameObject.SetActive(!isSelf);
        // The change-team button is always hidden by this method.
        ChangeTeamButton.gameObject.SetActive(false);
        LeavePartyButton.gameObject.SetActive(isInLobby && (isSelf || isPartyLeader));
    }

    public void OnAddFriend() {
        SocialServer.Instance.SendRequest(new FriendRequest(_playerId));
        SetExpanded(false);
    }

    public void OnAddClan() {
        SetExpanded(false);
        SocialServer.Instance.SendRequest(new InviteToClanRequest(_playerId));
    }

    public void OnInspectPowerup() {
        // Hands the name and powerups to the overlay through static fields before loading its
        // scene.
        InspectPowerups.PlayerName = _username;
        InspectPowerups.Powerups = _powerUps;
        ChangeScene.LoadScene(ChangeScene.LoadableScene.InspectPowerups);
        SetExpanded(false);
    }

    /// <summary>
    /// The local player leaves through PartyModule. For anyone else, a PLAYER_LEFT message marked
    /// as kicked is sent for the stored id, and the button offering this shows only for the party
    /// leader.
    /// </summary>
    public void OnLeave() {
        if (IsSelf())
        {
            PartyModule.Instance.LeaveParty();
        }
        else
        {
            var msg = new PartyServerMessage() {
                type = MessageType.PLAYER_LEFT,
                playerLeftMessage = new PlayerLeftMessage()
                {
                    playerId = _playerId,
                    wasKicked = true
                }
            };
            PartyModule.Instance.Send(msg);
        }

        SetExpanded(false);
    }

    public void OnChangeTeam() {
        // Flips the team label between 0 and 1 by parsing it, adding one and taking mod 2, so "1"
        // becomes "0". The label must hold a number.
        ButtonTeamText.text = string.Empty + (int.Parse(ButtonTeamText.text) + 1) % 2;
        SetExpanded(false);
    }

    public void OnReport() {
        // Hands the target id to the report overlay through a static field before loading it.
        ReportPlayer.TargetPlayerId = _playerId;
        ChangeScene.LoadScene(ChangeScene.LoadableScene.ReportOverlay);
        SetExpanded(false);
    }
}
}
