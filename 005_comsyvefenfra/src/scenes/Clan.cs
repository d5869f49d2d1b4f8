/*
 * Drives the clan screen, which shows one of three states depending on the player's account: a
 * level lock, a join-or-create view, or the full clan view with stats, challenge progress, a
 * member list and a leader avatar. Data reaches it in two ways: requests sent through
 * SocialServer, and responses handled in SuccessCallback and ErrorCallback, which read the stored
 * account data and redraw the matching widgets. Details and member lists are requested at most
 * once a minute, and cached copies are redrawn in between. The emblem editor, name field and
 * league picker build the values that SendCreateClanMessage sends. Member rows share a per-player
 * cache that later leaderboard responses fill in.
 */
using System;
using System.Collections.Generic;
using com.syvefen.core.network.json;
using com.syvefen.fra.analytics;
using com.syvefen.fra.config;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message;
using com.syvefen.fra.network.message.clan;
using com.syvefen.fra.network.message.friends;
using com.syvefen.fra.network.message.ranking;
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.scenes.clan;
using com.syvefen.fra.spine;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using com.syvefen.core.log;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes
{
    /// <summary>
    /// Scene component wired to its UI in the inspector. Start must run before the response
    /// callbacks, because it resolves the avatar controller and sets up the shared details holder.
    /// </summary>
    public class Clan : BaseScene
    {
        // CREATE or EDIT CLAN INFO
        [Header("JoinOpenClan")] public GameObject JoinOpenClanHeader;
        /// <summary>
        /// Header shown while the create-clan form is open. OnEnterScene uses its active state to
        /// decide whether currency is forced visible.
        /// </summary>
        [Header("CreateClan")] public GameObject CreateClanHeader;
        /// <summary>
        /// Clan name typed in the creation form. It is checked in RefreshClanInputText, drawn on
        /// the banner by UpdateClanBannerName and sent as is by SendCreateClanMessage.
        /// </summary>
        public InputField Name;
        public Text OpenLabel;
        /// <summary>
        /// Shield and numeral images that RefreshLeagueRequiredLabel fills for the currently chosen
        /// required league.
        /// </summary>
        public Image RequiredLeague;
        public Image RequiredLeagueNumeral;
        public GameObject LeagueRequiredPanel;
        /// <summary>
        /// Price text and currency icon for creating a clan, filled once from the store config in
        /// SetCreateClanPriceLabel.
        /// </summary>
        public Text PriceLabel;
        public Image PriceCurrencyIcon;
        public Sprite CoinIcon;
        public Sprite GemIcon;
        public Sprite SkullIcon;
        /// <summary>
        /// Emblem that belongs to the creation form. The editor copies from it when opened and
        /// writes back into it on Done, and its values are what SendCreateClanMessage sends.
        /// </summary>
        public ClanEmblem ClanEmblem;

        /// <summary>
        /// Smaller previews that every emblem editor step refreshes from ClanEmblemCreation, so all
        /// sizes show the same pending design.
        /// </summary>
        public ClanEmblem PreviewSmall;
        public ClanEmblem PreviewSmaller;

        /// <summary>
        /// Enabled only while the typed name passes the length check in RefreshClanInputText.
        /// </summary>
        public Button CreateClanButton;

        public Text ClanNameFeedbackLabel;

        /// <summary>
        /// Whether the clan is open. The create form's ToggleOpen flips it, and it is also
        /// overwritten from server data in SetClanOpenClosed, so both the form and the details view
        /// share it.
        /// </summary>
        private bool _open;
        /// <summary>
        /// Chosen or received required league. The picker cycles it between 0 and _myLeague, and
        /// SetClanDetails overwrites it from the server's value.
        /// </summary>
        private int _requiredLeague;

        /// <summary>
        /// The player's own league, read once in Start. It is the upper bound for the
        /// required-league picker.
        /// </summary>
        private int _myLeague;

        // STATE MANAGERS

        public GameObject ClanLockedOnLevelGameObject;
        /// <summary>
        /// The four top-level groups. DeselectAllGroups hides them all before SetUpClanState turns
        /// one on; the emblem group is opened separately on top.
        /// </summary>
        public GameObject JoinClanGameObject;
        public GameObject NormalClanGameObject;
        public GameObject EmblemGroupGameObject;

        // CLAN DETAILS FOR CLAN MEMBERS
        public Transform ClanMemberList;
        /// <summary>
        /// Row prefab instantiated once per member by CreateAndUpdateClanMembersWithInfo. It must
        /// carry a ClanMemberElement, a Button and children named PositionText and Text.
        /// </summary>
        public GameObject ClanMemberPrefab;
        /// <summary>
        /// Container for open-clan rows. CreateOpenClansList destroys and rebuilds its children on
        /// each non-empty GetOpenClans response.
        /// </summary>
        [Header("Tabs")] public Transform OpenClansList;
        public GameObject OpenClanPrefab;
        /// <summary>
        /// Two tabs of the clan view. ShowClanMainPage and ShowClanMembersPage keep exactly one of
        /// them active.
        /// </summary>
        public GameObject ClanMainPage;
        public GameObject ClanMembersPage;

        // HEADER SNIPPET
        [Header("Clan Logo")] public Text HeaderLabel;
        /// <summary>
        /// Second copy of the clan name. SetHeaderText always writes both labels together.
        /// </summary>
        public Text HeaderLabel2;

        public ClanEmblem YourClanEmblem;
        /// <summary>
        /// Disabled-look copy of the clan emblem, kept in step with YourClanEmblem by
        /// SetClanBanners.
        /// </summary>
        public ClanEmblem YourClanEmblemDisabled;

        // CLAN STATS

        [Header("Clan Stats")] public Text ClanRatingLabel;
        /// <summary>
        /// Flag image for the clan's country. _flagSprite holds the last loaded sprite so
        /// UpdateLocalFlag loads again only when the country changes.
        /// </summary>
        public Image LocalImage;
        private Sprite _flagSprite;

        public Text LocalPlacement;
        public Text GlobalPlacement;

        public Text MemberCountLabel;
        /// <summary>
        /// One label per league. ClanUiUtils fills them from the league distribution in the clan
        /// details.
        /// </summary>
        public Text[] MemberLeagueCountLabels;

        /// <summary>
        /// Two-versus-two button whose handler is OnPress2V2Button.
        /// </summary>
        public Button TwoVsTwoButton;

        /// <summary>
        /// Panel whose "Content" child holds prebuilt top-member rows. Its height decides how many
        /// rows UpdateTopMembers may show.
        /// </summary>
        public RectTransform TopMembersFrontPage;

        /// <summary>
        /// Open or invite-only label plus a league icon. The icon container is shown only for open
        /// clans.
        /// </summary>
        [Header("Clan Settings")] public Text ClanOpenLabel;
        public GameObject OpenRequirement;
        public Image ClanOpenIcon;
        public Text FoundedByLabel;

        /// <summary>
        /// Supporter count and bonus, written by SetSupporterStatus.
        /// </summary>
        [Header("Clan Xp Bonus")] public Text SupportersLabel;
        public Text SupportersBonusLabel;

        /// <summary>
        /// Clan battle wins and win rate, written at the end of SetClanDetails.
        /// </summary>
        [Header("Clan Battles")] public Text WinsLabel;
        public Text WinRateLabel;

        // CLAN CHALLENGE

        [Header("Clan Challenge")] public GameObject ChallengeContainer;
        public Text ChallengeTierLabel;
        public TimerText ChallengeTimeLeftLabel;
        public Text ChallengeLabel;
        public Image ChallengeBar;

        [Header("Clan Challenge Claim")] public GameObject ClaimContainer;
        public Text ChallengeClaimTierLabel;
        public Text ChallengeClaimLabel;

        /// <summary>
        /// Working emblem used by the editor. Each Next step changes it, and DoneWithEmblemCreation
        /// copies it back into ClanEmblem.
        /// </summary>
        [Header("Emblem")] public ClanEmblem ClanEmblemCreation;

        /// <summary>
        /// Swatch images that mirror each attribute of ClanEmblemCreation so the editor shows the
        /// current choice of every part.
        /// </summary>
        public Image BannerPreview;
        public Image EmblemBackgroundPreview;

        public Image BasePreview;
        public Image BaseColorPreview;

        public Image IconPreview;
        public Image IconColorPreview;

        // MOTD
        [Header("Message of the Day")] public Image LeaderImage;
        public Text LeaderNameLabel;
        public Text MotdLabel;
        public InputField Motd;

        // ICON CACHING AND GETTING
        public SpriteMapper SpriteMapper;

        [Header("Avatar Preview")] public GameObject Avatar;
        /// <summary>
        /// Spine controller found under Avatar in Start. SetUpClanState toggles its GameObject, so
        /// it must be resolved first.
        /// </summary>
        private SpineSetupController _spineAvatarController;

        /// <summary>
        /// PlayerId of the member row that is currently expanded, or null. It decides which
        /// leaderboard response may change the avatar and the row's stats.
        /// </summary>
        private string _clanMemberInFocus;
        
        /// <summary>
        /// Static holder for the reusable details prefab. Start creates it and OnDestroy clears it,
        /// so it lives only while this scene exists.
        /// </summary>
        public static ReusableDetails ClanMemberDetails;
        public GameObject DetailsPrefab;

        /// <summary>
        /// Maps PlayerId to the row GameObject. It is replaced by an empty map on every list
        /// rebuild, and a later duplicate id overwrites the earlier row's entry.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, GameObject> _clanMemberMap =
            new System.Collections.Generic.Dictionary<string, GameObject>();
        /// <summary>
        /// Country code of the last flag load. Starting at the default means the first clan with a
        /// different country triggers a load.
        /// </summary>
        private int _lastCountry = CountryConfiguration.DEFAULT_COUNTRY;

        #region SceneOverwrites

        /// <summary>
        /// Level a player must reach before the clan features unlock, unless they have prestige.
        /// </summary>
        public static readonly int MinInviteClanLevel = 6;
        
        /// <summary>
        /// Puts placeholder text in every stat before data arrives, syncs the editor swatches with
        /// the working emblem and fills the price label. It then resolves the avatar controller
        /// before SetUpClanState, which dereferences it, and finally creates the shared details
        /// holder.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            // reset any values for banners
            ClanEmblem.SetDefaultValues();

            ClanRatingLabel.text = "-";
            LocalPlacement.text = "-";
            GlobalPlacement.text = "-";
            // Member count starts at zero out of the fixed fifty-member cap. SetClanDetails later
            // replaces it with the real count.
            MemberCountLabel.text = 0 + "/50 CLAN MEMBERS";

            ChallengeTierLabel.text = "TIER -";
            ChallengeLabel.text = "NO CLAN CHALLENGE";
            ChallengeBar.fillAmount = 0;
            ChallengeContainer.SetActive(true);

            // The claim labels copy the "no challenge" placeholders, and the claim container stays
            // hidden until a tier to claim arrives.
            ChallengeClaimTierLabel.text = ChallengeTierLabel.text;
            ChallengeClaimLabel.text = ChallengeLabel.text;
            ClaimContainer.SetActive(false);

            ClanOpenLabel.text = string.Empty;
            FoundedByLabel.text = string.Empty;

            SupportersLabel.text = "SUPPORTERS:";
            SupportersBonusLabel.text = "BONUS:";

            WinsLabel.text = "WINS:";
            WinRateLabel.text = "WIN RATE:";

            // Caches the player's league, which later bounds NextLeagueRequired and
            // PrevLeagueRequired.
            _myLeague = Storage.Instance.PlayerAccount.League;


            BannerPreview.color = ClanEmblemCreation.GetBannerColor();
            BasePreview.sprite = ClanEmblemCreation.GetBaseSprite();
            BaseColorPreview.color = ClanEmblemCreation.GetBaseColor();
            IconPreview.sprite = ClanEmblemCreation.GetIconSprite();
            IconColorPreview.color = ClanEmblemCreation.GetIconColor();
            EmblemBackgroundPreview.color = ClanEmblemCreation.GetEmblemBackgroundColor();
            SetClanBanners();


            SetCreateClanPriceLabel();

            _spineAvatarController = Avatar.GetComponentInChildren<SpineSetupController>();

            SetUpClanState();

            ClanMemberDetails = new ReusableDetails()
            {
                PrefabToUse = DetailsPrefab
            };
        }

        /// <summary>
        /// When already in a clan with the main tab visible, refreshes details within the
        /// one-minute throttle and updates the flag. Otherwise it asks for the list of open clans
        /// to join. Currency is forced visible only when the create form is showing and the player
        /// has no clan.
        /// </summary>
        public override void OnEnterScene()
        {
            base.OnEnterScene();

            if (Storage.Instance.PlayerAccount.IsInClan())
            {
                if (ClanMainPage.activeSelf)
                {
                    RequestClanDetailsIfNoRecentRequestSent();
                    UpdateLocalFlag();
                }
            }
            else
            {
                SocialServer.Instance.SendRequest(new Request(FraRequestTypes.Normal.GetOpenClans));
            }

            //Show player coins when creating a clan
            ForceShowCurrency(CreateClanHeader.activeSelf && !Storage.Instance.PlayerAccount.IsInClan());
            // Only the leader may edit the message of the day. OnChangedMotd checks the rank again
            // before sending.
            Motd.interactable = Storage.Instance.PlayerAccount.ClanRank == ClanRank.Leader;

            FraAnalytics.LookedAtScene("clan");
        }

        /// <summary>
        /// Loads the flag sprite named after the country's string code from Resources, and only
        /// when the stored clan country differs from the last one loaded. If the sprite is missing,
        /// the old image stays but the country is still recorded, so no reload is tried until the
        /// country changes again.
        /// </summary>
        private void UpdateLocalFlag()
        {
            ClanDetails state = Storage.Instance.PlayerAccount.ClanDetails;
            if (state != null)
            {
                if (state.Country != _lastCountry)
                {
                    _flagSprite =
                        Resources.Load<Sprite>("Images/flags/" +
                                               CountryConfiguration.GetCountry(state.Country).StringCode);

                    if (_flagSprite != null)
                    {
                        LocalImage.sprite = _flagSprite;
                    }

                    _lastCountry = state.Country;
                }
            }
        }

        /// <summary>
        /// Passes one of two fixed values to the coin and gem scroll elements. True uses the larger
        /// value and false uses zero, and OnLeaveScene always passes false so the forced display
        /// ends with the scene.
        /// </summary>
        private void ForceShowCurrency(bool b)
        {
            int val = b ? 9999 : 0;
            ScrollElement.TriggerSpecial(ScrollElement.ESpecialTrigger.COINS, val);
            ScrollElement.TriggerSpecial(ScrollElement.ESpecialTrigger.GEMS, val);
        }

        public override void OnLeaveScene()
        {
            ForceShowCurrency(false);
            base.OnLeaveScene();
        }

        #endregion

        /// <summary>
        /// Copies the stored clan emblem onto the header emblem and its disabled twin. Nothing
        /// changes when the player has no clan.
        /// </summary>
        private void SetClanBanners()
        {
            if (Storage.Instance.PlayerAccount.IsInClan())
            {
                Emblem emblem = Storage.Instance.PlayerAccount.ClanState.Emblem;
                YourClanEmblem.SetEmblem(emblem.BackgroundColor, emblem.BackgroundEmblemColor, emblem.ShapeSymbol,
                    emblem.ShapeColor, emblem.IconSymbol, emblem.IconColor);
                YourClanEmblemDisabled.SetEmblem(YourClanEmblem);
            }
        }

        /// <summary>
        /// Throttles detail requests. Once the stored next-load time has passed, a new request goes
        /// out; before that, the cached details redraw only the message of the day, the level bar
        /// and the open state. If there are no cached details either, nothing happens.
        /// </summary>
        private void RequestClanDetailsIfNoRecentRequestSent()
        {
            if (DateTime.UtcNow > Storage.Instance.PlayerAccount.ClanNextDetailLoad)
            {
                RequestClanDetails();
            }
            else if (Storage.Instance.PlayerAccount.ClanDetails != null)
            {
                ClanDetails details = Storage.Instance.PlayerAccount.ClanDetails;
                SetMotdText(details.Motd.Text);
                SetClanLevelAndExperience(details.Level, details.Experience);
                SetClanOpenClosed(details.Open, details.LeagueRequired);
            }
        }

        /// <summary>
        /// Sends the details request and pushes the next allowed load one minute ahead. For
        /// example, a call at 12:00:30 blocks the throttled path until 12:01:30. Because it is
        /// static, code outside this scene can also start a refresh.
        /// </summary>
        public static void RequestClanDetails()
        {
            SocialServer.Instance.SendRequest(new Request(FraRequestTypes.Normal.GetClanDetails));
            Storage.Instance.PlayerAccount.ClanNextDetailLoad = DateTime.UtcNow.AddMinutes(1);
        }

        /// <summary>
        /// Same one-minute throttle as for details. Inside the window, the member list is rebuilt
        /// from the last stored members update instead.
        /// </summary>
        private void RequestClanMembersIfNoRecentRequestSent()
        {
            if (DateTime.UtcNow > Storage.Instance.PlayerAccount.ClanNextMembersLoad)
            {
                RequestClanMembers();
            }
            else if (Storage.Instance.PlayerAccount.ClanLatestMembersUpdate != null)
            {
                // reset
                List<ClanMember> members = Storage.Instance.PlayerAccount.ClanLatestMembersUpdate.ClanMembers;
                CreateAndUpdateClanMembersWithInfo(members);
            }
        }

        private void RequestClanMembers()
        {
            SocialServer.Instance.SendRequest(new GetClanMembersRequest());
            Storage.Instance.PlayerAccount.ClanNextMembersLoad = DateTime.UtcNow.AddMinutes(1);
        }

        /// <summary>
        /// Hides every state group, so SetUpClanState can enable exactly one.
        /// </summary>
        private void DeselectAllGroups()
        {
            ClanLockedOnLevelGameObject.SetActive(false);
            JoinClanGameObject.SetActive(false);
            NormalClanGameObject.SetActive(false);
            EmblemGroupGameObject.SetActive(false);
        }

        /// <summary>
        /// Chooses the state in this order: locked, no clan, in a clan. A player below
        /// MinInviteClanLevel with zero prestige is locked; for example level 5 with prestige 0 is
        /// locked, while level 5 with prestige 1 continues. In a clan, an empty member list is
        /// built from the stored update, and stored details, header and banners are applied.
        /// </summary>
        public void SetUpClanState()
        {
            DeselectAllGroups();

            if (Storage.Instance.PlayerAccount.GetLevel() < MinInviteClanLevel &&
                Storage.Instance.PlayerAccount.Prestige == 0)
            {
                ClanLockedOnLevelGameObject.SetActive(true);
                _spineAvatarController.gameObject.SetActive(false);
            }
            else if (Storage.Instance.PlayerAccount.ClanState == null)
            {
                JoinClanGameObject.SetActive(true);
                RefreshClanInputText();
                _spineAvatarController.gameObject.SetActive(false);
            }
            else
            {
                NormalClanGameObject.SetActive(true);

                // Rebuilds the rows only if none exist yet, so returning to this state doesn't
                // destroy a list that is already drawn.
                if (ClanMemberList.childCount <= 0 && Storage.Instance.PlayerAccount.ClanLatestMembersUpdate != null)
                {
                    List<ClanMember> members = Storage.Instance.PlayerAccount.ClanLatestMembersUpdate.ClanMembers;
                    CreateAndUpdateClanMembersWithInfo(members);
                }

                if (Storage.Instance.PlayerAccount.ClanDetails != null)
                {
                    SetClanDetails(Storage.Instance.PlayerAccount.ClanDetails);
                }

                SetHeaderText(Storage.Instance.PlayerAccount.ClanState.Name);
                SetClanBanners();
                _spineAvatarController.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Accepts names from 3 to 15 characters inclusive, with no trimming: "ab" and a
        /// 16-character name are rejected, "abc" is accepted. It sets the feedback text and the
        /// create button to match.
        /// </summary>
        public void RefreshClanInputText()
        {
            string clanText = Name.text;
            bool validText = clanText.Length >= 3 && clanText.Length <= 15;
            ClanNameFeedbackLabel.text = validText ? string.Empty : "PLEASE ENTER A VALID CLAN NAME";
            CreateClanButton.interactable = validText;
            Name.text = clanText;
        }

        private void SetHeaderText(string text)
        {
            HeaderLabel.text = text;
            HeaderLabel2.text = text;
        }

        private void SetMotdText(string text)
        {
            Motd.text = text;
        }

        /// <summary>
        /// Shows the avatar and dresses it in the given outfit. Used for the clan leader's outfit
        /// and for a focused member's details.
        /// </summary>
        private void SetOutFitOnAvatar(Outfit outfit)
        {
            Avatar.SetActive(true);
            _spineAvatarController.SetOutfit(outfit);
        }

        /// <summary>
        /// Shows the experience bar with the given fill, which is expected as a 0 to 1 fraction,
        /// and the level number. A level-up message passes 0 to empty the bar.
        /// </summary>
        private void SetClanLevelAndExperience(int level, double experienceNormalized)
        {
            YourClanEmblem.ExperienceBar.enabled = true;
            YourClanEmblem.ExperienceBar.fillAmount = (float) experienceNormalized;
            YourClanEmblem.SetClanLevel(level);
        }

        /// <summary>
        /// Writes the open flag into _open as well as the UI. The league icon is set only for open
        /// clans, with a missing requirement shown as league 0.
        /// </summary>
        private void SetClanOpenClosed(bool isOpenClan, int? leagueRequired)
        {
            _open = isOpenClan;
            ClanOpenLabel.text = isOpenClan ? "OPEN CLAN" : "INVITE ONLY";
            OpenRequirement.SetActive(isOpenClan);

            if (isOpenClan)
            {
                int league = leagueRequired.HasValue ? leagueRequired.Value : 0;
                ClanOpenIcon.sprite = SpriteMapper.GetLeagueIcon(league);
            }
        }


        /// <summary>
        /// Treats time as Unix seconds in UTC. For example 86400 gives "FOUNDED January 2, 1970"
        /// followed by a line with the name. The month name follows the current culture, because
        /// string.Format is given no provider.
        /// </summary>
        private void SetFoundedBy(string name, long time)
        {
            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(time);
            string day = string.Format("{0:MMMM d, yyyy}", dt);
            FoundedByLabel.text = string.Format("FOUNDED {0}\nBY {1}", day, name);
        }

        #region SEND REQUESTS

        #region CLAN

        #region CLAN SETTINGS

        /// <summary>
        /// Sends the edited message only for the leader. Other ranks' edits stay local until the
        /// next details redraw.
        /// </summary>
        public void OnChangedMotd() {
            string text = Motd.text;
            if (Storage.Instance.PlayerAccount.ClanRank == ClanRank.Leader)
            {
                SocialServer.Instance.SendRequest(new SetClanMotdRequest(text));
            }
        }

        #endregion

        #region TOP MEMBERS

        /// <summary>
        /// Works out how many prebuilt rows fit by dividing the panel height by 35 and truncating,
        /// capped by the number of rows. For example a height of 180 with 8 rows gives 5 usable
        /// rows, and the remaining 3 are hidden. A usable row is filled only if a matching entry
        /// exists and its player is found among clan friends; otherwise it is hidden.
        /// </summary>
        private void UpdateTopMembers(List<RankedPlayer> info) {

            Rect myRect = TopMembersFrontPage.rect;
            Loggers.Clan.Debug("Rect {0}", myRect);


            Transform panelContent = TopMembersFrontPage.transform.Find("Content");
            // Values below one row height give zero, which hides every row in the second loop.
            int numberOfChildrenToClose = Mathf.Min((int)(myRect.height/35f), panelContent.childCount);

            // if we receiving less than what we actually see
            for (int index = 0; index < numberOfChildrenToClose; index++)
            {
                Transform child = panelContent.GetChild(index);
                if (!child.gameObject.activeSelf)
                {
                    child.gameObject.SetActive(true);
                }

                if (info != null && info.Count > index)
                {
                    RankedPlayer member = info[index];
                    Friend clanFriend = Storage.Instance.PlayerAccount.GetClanFriend(member.PlayerId);
                    
                    if (clanFriend != null)
                    {
                        Text placementAndName = child.Find("PlacementAndName").GetComponent<Text>();
                        // current player position + 1 ("Position: 1" = 1 index)
                        placementAndName.text = string.Format("{0}. {1}", (index + 1), clanFriend.Username);
                        Text rating = child.Find("Rating").GetComponent<Text>();
                        rating.text = member.Rating.ToString();
                    }
                    else
                    {
                        child.gameObject.SetActive(false);
                    }
                }
                else
                {
                    child.gameObject.SetActive(false);
                }
            }

            // we might see more than the players in our team
            for (int index = numberOfChildrenToClose; index < panelContent.childCount; index++)
            {
                Transform child = panelContent.GetChild(index);
                if (child.gameObject.activeSelf)
                {
                    child.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// In a party, only the leader may switch mode. The switch is applied to the local settings
        /// and to the whole party, and with fewer than two members the Friends scene opens. Outside
        /// a party, the local mode is set and a party server is requested.
        /// </summary>
        public void OnPress2V2Button()
        {
            PartyModule party = PartyModule.Instance;

            //Only the party leader may change the game mode for the party
            bool showClanFriends = false;
            if (party.InParty()) {
                // If in a party, only leader can change the game mode
                if (!party.IsPartyLeader())
                {
                    ModalDialogue.CreateForceYes("Error", "You are not the Party Leader, so you can't change Game Mode for party", null);
                    return;
                }
    
                // Setting my own game mode
                Storage.Instance.GameStateData.Settings.CurrentGameMode = GameMode.TwoVersusTwo;
                
                // Set for the entire party (Will not matter if you're only in the party by yourself, it will 
                // still move you to this page)
                PartyModule.Instance.SetGameMode(GameMode.TwoVersusTwo);

                // if there are less than 2 people in party, show message as response
                showClanFriends = party.GetParty().Count() < 2;
            }
            else
            {
                // We can assume we have a solo-party 
                Storage.Instance.GameStateData.Settings.CurrentGameMode = GameMode.TwoVersusTwo;
                SocialServer.Instance.SendRequest(new GetPartyServerRequest());
            }

            if (showClanFriends)
            {
                ChangeScene.LoadScene(ChangeScene.LoadableScene.Friends, true, true);       
            }
        }

        #endregion

        #region EMBLEMS

        /// <summary>
        /// Loads the current form emblem into the editor and both previews, then syncs every swatch
        /// so the editor opens showing the existing design.
        /// </summary>
        public void ShowEmblemCreation()
        {
            ClanEmblemCreation.SetEmblem(ClanEmblem);
            PreviewSmall.SetEmblem(ClanEmblem);
            PreviewSmaller.SetEmblem(ClanEmblem);

            EmblemGroupGameObject.SetActive(true);

            BannerPreview.color = ClanEmblemCreation.GetBannerColor();
            BasePreview.sprite = ClanEmblemCreation.GetBaseSprite();
            BaseColorPreview.color = ClanEmblemCreation.GetBaseColor();
            IconPreview.sprite = ClanEmblemCreation.GetIconSprite();
            IconColorPreview.color = ClanEmblemCreation.GetIconColor();
            EmblemBackgroundPreview.color = ClanEmblemCreation.GetEmblemBackgroundColor();
        }

        /// <summary>
        /// Hides the editor without applying. The next ShowEmblemCreation copies ClanEmblem again,
        /// so unapplied changes are dropped.
        /// </summary>
        public void CancelEmblemCreation()
        {
            EmblemGroupGameObject.SetActive(false);
        }

        public void DoneWithEmblemCreation()
        {
            ApplyEmblem();
            EmblemGroupGameObject.SetActive(false);
        }

        /// <summary>
        /// Copies the working emblem into the form emblem, which is what SendCreateClanMessage
        /// reads.
        /// </summary>
        private void ApplyEmblem()
        {
            ClanEmblem.SetEmblem(ClanEmblemCreation);
        }

        #endregion

        #region CLAN CHALLENGES

        /// <summary>
        /// Finds the first tier threshold strictly above progression, and falls back to the last
        /// tier when none is. For example, with tiers [100, 250, 500] and progression 180: index 1,
        /// upper 250, lower 100, relative 80, fill 80/250 = 0.32, labels "Tier 2" and "180/250".
        /// Any progress above the lower bound shows at least a sliver of bar.
        /// </summary>
        private void SetClanChallenge(int challengeId, int progression, long timeRemaining)
        {
            AwardConfiguration.ClanChallengeConstant currentClanChallenge =
                Config.Instance.AwardConfig.ClanChallenges[challengeId];

            // Show bar for next tier
            int index = currentClanChallenge.tiers.Count - 1;

            // Get max tier if completed
            for (int i = 0; i < currentClanChallenge.tiers.Count; i++)
            {
                if (currentClanChallenge.tiers[i] > progression)
                {
                    index = i;
                    break;
                }
            }

            // init
            int upperLimit = currentClanChallenge.tiers[index];
            int lowerLimit = index == 0 ? 0 : currentClanChallenge.tiers[index - 1];

            int relativeTarget = progression - lowerLimit;
            float minimum = relativeTarget > 0 ? 0.01f : 0f;

            ChallengeTierLabel.text = "Tier " + ((index + 1) % 8);
            ChallengeBar.fillAmount = Mathf.Clamp(relativeTarget/(float) upperLimit, minimum, 1);
            ChallengeLabel.text =
                string.Format("{0}/{1} " + currentClanChallenge.postfixText,
                    LargeNumberFormatter.FormatLargeNumber(Mathf.Clamp(progression, 0, upperLimit)),
                    LargeNumberFormatter.FormatLargeNumber(upperLimit));

            ChallengeTimeLeftLabel.SetSecondsRemaining(timeRemaining);
        }

        #endregion

        #region OPEN CLANS

        /// <summary>
        /// Removes old rows before building new ones. A null list leaves the container empty. Each
        /// row opens InspectClan for its clan.
        /// </summary>
        private void CreateOpenClansList(List<OpenClanState> openClans)
        {
            for (int index = OpenClansList.childCount - 1; index >= 0; index--)
            {
                Destroy(OpenClansList.GetChild(index).gameObject);
            }

            if (openClans == null)
            {
                return;
            }

            for (int index = 0; index < openClans.Count; index++)
            {
                // Declared inside the loop, so each click handler captures its own clan and not
                // the last one.
                var openClan = openClans[index];
                GameObject openClanObject = Instantiate(OpenClanPrefab);
                openClanObject.transform.SetParent(OpenClansList, false);

                Button elementButton = openClanObject.GetComponent<Button>();
                elementButton.onClick.RemoveAllListeners();
                elementButton.onClick.AddListener(delegate
                {
                    InspectClan.OpenClanToInspect = openClan;
                    ChangeScene.LoadScene(ChangeScene.LoadableScene.InspectClan, true, true);
                });

                Text labelClanName = openClanObject.transform.Find("CellClanNameText").GetComponent<Text>();
                labelClanName.text = openClan.Name;

                Text labelClanMember = openClanObject.transform.Find("CellClanMemberText").GetComponent<Text>();
                labelClanMember.text = string.Format("{0}/50", openClan.Members);

                ClanEmblem labelClanEmblem = openClanObject.transform.Find("CellClanEmblem/LeagueBadge").GetComponent<ClanEmblem>();
                labelClanEmblem.SetEmblem(ClanEmblemCreation);

                ClanEmblem labelClanLevel = openClanObject.transform.Find("CellClanEmblem/LeagueBadge").GetComponent<ClanEmblem>();
                labelClanLevel.SetEmblem(openClan.Emblem);

                Text labelClanMemberIcon = openClanObject.transform.Find("CellClanMemberIcon/Text").GetComponent<Text>();
                labelClanMemberIcon.text = openClan.Level.ToString();

                Text labelClanRating = openClanObject.transform.Find("CellRatingText").GetComponent<Text>();
                labelClanRating.text = LargeNumberFormatter.FormatLargeNumber(openClan.Rating);
            }
        }

        #endregion

        #region CLAN MEMBER LIST

        /// <summary>
        /// Unity's Destroy is deferred to the end of the frame, so childCount still counts these
        /// rows until then. The per-member cache is cleared at the same time, so no old row
        /// references stay in it.
        /// </summary>
        private void DestroyClanMemberList()
        {
            for (int index = ClanMemberList.childCount - 1; index >= 0; index--)
            {
                Destroy(ClanMemberList.GetChild(index).gameObject);
            }

            _cachedClanMembers.Clear();
        }

        // If calling this method after SendRequest, please check if m is empty to prevent unintended destroys
        private void CreateAndUpdateClanMembersWithInfo()
        {
            if (Storage.Instance.PlayerAccount.ClanLatestMembersUpdate != null)
            {
                List<ClanMember> members = Storage.Instance.PlayerAccount.ClanLatestMembersUpdate.ClanMembers;
                CreateAndUpdateClanMembersWithInfo(members);
            }
        }

        /// <summary>
        /// Resets the map, the cache and the focus, destroys the old rows, then builds one row per
        /// member in list order with position, name and rank data. A null list leaves the list
        /// empty. If the local player is leader, leader stats are set from the account first, and a
        /// later leader entry can replace them.
        /// </summary>
        private void CreateAndUpdateClanMembersWithInfo(List<ClanMember> info)
        {
            _clanMemberMap = new Dictionary<string, GameObject>();
            _cachedClanMembers.Clear();

            DestroyClanMemberList();
            _clanMemberInFocus = null;

            if (info == null)
            {
                return;
            }

            if (Storage.Instance.PlayerAccount.ClanRank == ClanRank.Leader)
            {
                SetLeaderStats(Storage.Instance.PlayerAccount.Username, Storage.Instance.PlayerAccount.Icon);
            }

            string myId = Storage.Instance.PlayerAccount.PlayerId;
            for (int index = 0; index < info.Count; index++)
            {
                ClanMember member = info[index];

                GameObject listElement = Instantiate(ClanMemberPrefab);
                listElement.transform.SetParent(ClanMemberList, false);
                listElement.transform.Find("PositionText").GetComponent<Text>().text = (index + 1).ToString();

                Friend clanFriend = Storage.Instance.PlayerAccount.GetClanFriend(member.PlayerId);
                // Members not found among clan friends get an empty name but still get a row.
                string username = clanFriend != null ? clanFriend.Username : string.Empty;

                listElement.transform.Find("Text").GetComponent<Text>().text = username;

                _clanMemberMap[info[index].PlayerId] = listElement;

                // Uses the friend record when there is one, and falls back to the account when the
                // leader is the local player, so the leader portrait is always filled for one's
                // own clan.
                if (member.Rank == ClanRank.Leader)
                {
                    Friend leaderFriend = Storage.Instance.PlayerAccount.GetClanFriend(member.PlayerId);
                    if (leaderFriend != null)
                    {
                        SetLeaderStats(leaderFriend.Username, leaderFriend.Picture);
                    }
                    else if (Storage.Instance.PlayerAccount.PlayerId.Equals(member.PlayerId))
                    {
                        SetLeaderStats(Storage.Instance.PlayerAccount.Username, Storage.Instance.PlayerAccount.Icon);
                    }
                }

                if (_clanMemberMap.ContainsKey(member.PlayerId))
                {
                    GameObject element = _clanMemberMap[member.PlayerId];
                    // Places the row at its list position among its siblings, in line with the
                    // position text.
                    element.transform.SetSiblingIndex(index);

                    ClanMemberElement clanElement = element.GetComponent<ClanMemberElement>();
                    clanElement.ClanMemberData = member;

                    SetClanListElementInfo(member, clanFriend, element, clanElement, index, myId);
                }
            }
        }

        /// <summary>
        /// Per-member record of the row, its element and, once fetched, the leaderboard details and
        /// receive time. It is cleared on every list rebuild.
        /// </summary>
        private Dictionary<string, CachedRankingResult> _cachedClanMembers = 
            new Dictionary<string, CachedRankingResult>();

        /// <summary>
        /// Registers the row in the cache and fills its placement, icon, online color, supporter
        /// mark, rating, rank and level. The local player uses account data, friends use friend
        /// data, and other members get a grey status and no supporter mark. It then wires the click
        /// handler.
        /// </summary>
        private void SetClanListElementInfo(ClanMember member, Friend clanFriend, GameObject element, ClanMemberElement clanElement,
            int i, string myId)
        {
            _cachedClanMembers[member.PlayerId] = new CachedRankingResult()
            {
                ListElement = element,
                Element = clanElement
            };

            clanElement.PlacementLabel.text = (i + 1).ToString();

            clanElement.ShowCanvasGroup();

            if (member.PlayerId == myId)
            {
                clanElement.SetPlayerIcon(Storage.Instance.PlayerAccount.Icon);
                clanElement.OnlineStatus.color = Color.green;
                clanElement.ClanSupporter.enabled = Storage.Instance.PlayerAccount.ClanSelfXpBoostTimeLeft > 0;
            }
            else if (clanFriend != null)
            {
                clanElement.SetPlayerIcon(clanFriend.Picture);
                clanElement.OnlineStatus.color = clanFriend.GetOnlineStateColor();
                clanElement.ClanSupporter.enabled = clanFriend.IsSupporter();
            }
            else
            {
                //Not active clan mate
                clanElement.OnlineStatus.color = Color.grey;
                // Not supporter if not friend
                clanElement.ClanSupporter.enabled = false;
            }
            clanElement.RankingLabel.text = LargeNumberFormatter.FormatLargeNumber(member.Rating);
            clanElement.ClanLabel.GetComponent<Text>().text = member.Rank.ToString();

            // Setting stats correctly
            clanElement.SetLevelAndPrestige(member.Level, member.Prestige);

            //Add onclick event
            RemoveListenerAndSetAction(element.GetComponent<Button>(), delegate
            {
                // Toggle reports whether the row is now expanded. Collapsing, or clicking the
                // already focused member again, needs no further work.
                bool focused = clanElement.Toggle();

                //If we are expanding, close all others
                if (!focused || _clanMemberInFocus == member.PlayerId)
                {
                    return;
                }
                
                // Runs before focus moves on, so it closes the previously focused row with
                // animation, not the one just opened.
                CloseSelectedPlayerDetails(false);
                _clanMemberInFocus = member.PlayerId;

                // Reuses details fetched earlier; otherwise it requests them, and the
                // GetLeaderboardDetails response later fills the cache and dresses the avatar if
                // this member is still in focus.
                if (_cachedClanMembers.ContainsKey(member.PlayerId) && _cachedClanMembers[member.PlayerId].RankedDetailsData != null)
                {
                    RankedPlayerDetails lpd =
                        (RankedPlayerDetails) _cachedClanMembers[member.PlayerId].RankedDetailsData;
                    SetOutFitOnAvatar(lpd.ActiveOutfit);
                } else
                {
                    // Request at elementindex
                    SocialServer.Instance.SendRequest(new GetLeaderboardDetailsRequest(member.PlayerId));
                }
            });

            // Gives the row a reference back to this scene.
            clanElement.ToSend = this;

            if (_cachedClanMembers.ContainsKey(member.PlayerId) && _cachedClanMembers[member.PlayerId].RankedDetailsData != null)
            {
                clanElement.LeaderboardDetails =
                    (RankedPlayerDetails) _cachedClanMembers[member.PlayerId].RankedDetailsData;
            }
        }

        /// <summary>
        /// Collapses the focused row if it is still cached and expanded: instantly when asked,
        /// otherwise through the animated Toggle. It does nothing when no row is focused.
        /// </summary>
        private void CloseSelectedPlayerDetails(bool closeWithoutAnimation)
        {
            if (_clanMemberInFocus == null)
            {
                return;
            }

            ClanMemberElement currentElement = (ClanMemberElement) 
                (_cachedClanMembers.ContainsKey(_clanMemberInFocus) ? (MonoBehaviour) _cachedClanMembers[_clanMemberInFocus].Element : null);
            if (currentElement != null && currentElement.Expanded)
            {
                if (closeWithoutAnimation)
                {
                    currentElement.HardClose();
                }
                else
                {
                    currentElement.Toggle();
                }
            }
        }

        /// <summary>
        /// Sets the leader name and portrait. The icon id is resolved through SpriteMapper.
        /// </summary>
        private void SetLeaderStats(string leaderName, int leaderIcon)
        {
            LeaderNameLabel.text = leaderName;
            LeaderImage.sprite = SpriteMapper.GetPlayerIcon(leaderIcon);
        }

        /// <summary>
        /// Removes every listener already on the button, including any that come from the prefab,
        /// so a click runs only this action.
        /// </summary>
        public void RemoveListenerAndSetAction(Button button, Action action)
        {
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => { action(); });
        }

        #endregion

        #region CLAN HEADER

        /// <summary>
        /// Draws the trimmed name on the form banner. An empty or whitespace-only name shows the
        /// "CLAN NAME" placeholder.
        /// </summary>
        public void UpdateClanBannerName()
        {
            string text = Name.text;
            text = text.Trim();
            if (!string.IsNullOrEmpty(text))
            {
                ClanEmblem.SetClanName(text);
            }
            else
            {
                ClanEmblem.SetClanName("CLAN NAME");
            }
        }

        #endregion

        #region CLAN PAGE

        /// <summary>
        /// Refreshes details under the one-minute throttle and hides forced currency when showing
        /// the main tab.
        /// </summary>
        public void ShowClanMainPage()
        {
            RequestClanDetailsIfNoRecentRequestSent();
            ClanMainPage.SetActive(true);
            ClanMembersPage.SetActive(false);
            
            ForceShowCurrency(false);
        }

        /// <summary>
        /// Refreshes members under the throttle, or rebuilds from the stored update, when showing
        /// the members tab.
        /// </summary>
        public void ShowClanMembersPage()
        {
            RequestClanMembersIfNoRecentRequestSent();
            ClanMainPage.SetActive(false);
            ClanMembersPage.SetActive(true);
        }

        #endregion

        #region CLAN CREATION

        /// <summary>
        /// Create and join headers are shown one at a time, and currency is forced visible only on
        /// the create side.
        /// </summary>
        public void ShowCreateClan()
        {
            JoinOpenClanHeader.SetActive(false);
            CreateClanHeader.SetActive(true);
            ForceShowCurrency(true);
        }

        public void ShowJoinOpenClan()
        {
            JoinOpenClanHeader.SetActive(true);
            CreateClanHeader.SetActive(false);
            ForceShowCurrency(false);
        }

        #region EMBLEM Creation

        /// <summary>
        /// Each editor step moves one emblem attribute by delta, refreshes both previews and
        /// updates the matching swatch.
        /// </summary>
        public void EmblemCreationNextBannerColor(int delta)
        {
            ClanEmblemCreation.NextBannerColor(delta);

            PreviewSmall.SetEmblem(ClanEmblemCreation);
            PreviewSmaller.SetEmblem(ClanEmblemCreation);
            BannerPreview.color = ClanEmblemCreation.GetBannerColor();
        }

        public void EmblemCreationNextBackgroundEmblemColor(int delta)
        {
            ClanEmblemCreation.NextBackgroundEmblemColor(delta);

            PreviewSmall.SetEmblem(ClanEmblemCreation);
            PreviewSmaller.SetEmblem(ClanEmblemCreation);
            EmblemBackgroundPreview.color = ClanEmblemCreation.GetEmblemBackgroundColor();
        }

        public void EmblemCreationNextBaseSprite(int delta)
        {
            ClanEmblemCreation.NextBaseSprite(delta);

            PreviewSmall.SetEmblem(ClanEmblemCreation);
            PreviewSmaller.SetEmblem(ClanEmblemCreation);
            BasePreview.sprite = ClanEmblemCreation.GetBaseSprite();
        }

        public void EmblemCreationNextBaseColor(int delta)
        {
            ClanEmblemCreation.NextBaseColor(delta);

            PreviewSmall.SetEmblem(ClanEmblemCreation);
            PreviewSmaller.SetEmblem(ClanEmblemCreation);
            BaseColorPreview.color = ClanEmblemCreation.GetBaseColor();

            // The base sprite swatch also takes the new color, so the swatch shows the tinted
            // shape.
            BasePreview.color = BaseColorPreview.color;
        }

        public void EmblemCreationNextIconSprite(int delta)
        {
            ClanEmblemCreation.NextIconSprite(delta);

            PreviewSmall.SetEmblem(ClanEmblemCreation);
            PreviewSmaller.SetEmblem(ClanEmblemCreation);
            IconPreview.sprite = ClanEmblemCreation.GetIconSprite();
        }

        public void EmblemCreationNextIconColor(int delta)
        {
            ClanEmblemCreation.NextIconColor(delta);

            PreviewSmall.SetEmblem(ClanEmblemCreation);
            PreviewSmaller.SetEmblem(ClanEmblemCreation);
            IconColorPreview.color = ClanEmblemCreation.GetIconColor();
            // The icon sprite swatch also takes the new color, in the same way as for the base.
            IconPreview.color = IconColorPreview.color;
        }

        #endregion

        #endregion

        #region INVITE TO CLAN

        /// <summary>
        /// Relies on the order of ClanRank values: any rank below Admin sees a refusal dialogue,
        /// and all others open the invite scene.
        /// </summary>
        public void InviteToClan()
        {
            if (Storage.Instance.PlayerAccount.ClanRank < ClanRank.Admin)
            {
                ModalDialogue.CreateForceYes("CANNOT INVITE", "YOU CANNOT INVITE OTHER MEMBERS, NEED HIGHER CLAN RANK",
                    null);
            }
            else
            {
                ChangeScene.LoadScene(ChangeScene.LoadableScene.ClanInvite, true, true);
            }
        }

        #endregion

        #region RANK

        public void AddFriend(ClanMember memberInfo)
        {
            SocialServer.Instance.SendRequest(new FriendRequest(memberInfo.PlayerId));
        }

        /// <summary>
        /// Raises the member's rank by one enum step. When that step reaches Leader, two
        /// confirmation dialogues are chained and only confirming the second sends the request; any
        /// other step sends at once.
        /// </summary>
        public void Promote(ClanMember memberInfo)
        {
            ClanRank targetRank = memberInfo.Rank + 1;

            // show modal dialogue if target rank is Leader
            if (targetRank == ClanRank.Leader)
            {
                ModalDialogue.Create("New Leader Promotion",
                    "WARNING! This will " +
                    "make the player the " +
                    "<b>NEW leader</b>. Are you sure?",
                    delegate
                    {
                        ModalDialogue.Create("New Leader Promotion",
                            "You will not longer be the leader of the clan. You lose leader privileges. Still sure?",
                            delegate
                            {
                                SocialServer.Instance.SendRequest(new ChangeClanRankRequest(memberInfo.PlayerId,
                                    targetRank));
                            }, null, null);
                    },
                    null, null);
            }
            else
            {
                SocialServer.Instance.SendRequest(new ChangeClanRankRequest(memberInfo.PlayerId, targetRank));
            }
        }

        /// <summary>
        /// Lowers the rank by one enum step and sends the request without a dialogue.
        /// </summary>
        public void Demote(ClanMember memberInfo)
        {
            ClanRank targetRank = memberInfo.Rank - 1;
            SocialServer.Instance.SendRequest(new ChangeClanRankRequest(memberInfo.PlayerId, targetRank));
        }

        /// <summary>
        /// Asks for confirmation using the member's friend name. If the member isn't found among
        /// clan friends, no dialogue appears and nothing is sent.
        /// </summary>
        public void Kick(ClanMember memberInfo)
        {
            Friend f = Storage.Instance.PlayerAccount.GetClanFriend(memberInfo.PlayerId);
            if (f != null)
            {
                ModalDialogue.Create("Kick " + f.Username, "Are you sure you want to kick your clan member?",
                    delegate
                    {
                        SocialServer.Instance.SendRequest(new KickPlayerFromClanRequest(memberInfo.PlayerId));
                    }, null, null);
            }
        }

        #endregion

        #endregion

        #endregion

        // INCOMING MESSAGES

        private void SetClanDetails(ClanDetails details)
        {
            // Redraws the whole main page from one details object. The member count is taken from
            // the clan friends list, not from the details. The league picker is synced to the
            // clan's requirement, with a missing requirement treated as 0.
            ClanRatingLabel.text = details.Rating.ToString();

            SetMotdText(details.Motd.Text);
            SetClanLevelAndExperience(details.Level, details.Experience);

            MemberCountLabel.text = string.Format("{0}/50 CLAN MEMBERS", Storage.Instance.PlayerAccount.GetClanMembers().Count);

            // If the leader isn't found among friends, the portrait keeps its previous sprite, and
            // the name label is cleared further down.
            Friend leaderFriend = Storage.Instance.PlayerAccount.GetClanFriend(details.LeaderPlayerId);
            string leaderFriendName = string.Empty;
            if (leaderFriend != null)
            {
                SetLeaderStats(leaderFriend.Username, leaderFriend.Picture);
                leaderFriendName = leaderFriend.Username;
            }

            ClanUiUtils.UpdateLeagueDistributionLabels(MemberLeagueCountLabels, details.LeagueDistribution);

            GlobalPlacement.text = details.GlobalRanking.ToString();
            LocalPlacement.text = details.LocalRanking.ToString();

            SetFoundedBy(details.CreatorName, details.CreationTime);

            _requiredLeague = details.LeagueRequired ?? 0;
            SetClanOpenClosed(details.Open, details.LeagueRequired);
            RefreshLeagueRequiredLabel();

            // update clan leader
            LeaderNameLabel.text = leaderFriendName;
            SetOutFitOnAvatar(details.LeaderOutfit);

            // Update wins
            WinsLabel.text = WinsLabel.text = string.Format("WINS: {0}", details.ClanBattleWins);
            // Guards against zero games. For example 3 wins in 4 games gives 75, and 0 games gives
            // 0.
            float winRate = details.ClanBattleGames > 0
                ? ((float) details.ClanBattleWins/details.ClanBattleGames)*100f
                : 0f;
            WinRateLabel.text = string.Format("WIN RATE: {0}%",
                ClanUiUtils.GetPercentageString(winRate));

            SetSupporterStatus();
            UpdateTopMembers(details.TopPlayers);

            SetClanChallenge(details.ClanChallengeId, details.ClanChallengeProgress, details.ClanChallengeTimeRemaining);

            SetClaimableClanChallenge(details.ClanChallengeTierToClaim);
        }

        /// <summary>
        /// Counts supporters among clan friends and updates the supporter mark on rows that are
        /// already cached. Each supporter adds 2 percent, so 3 supporters show "BONUS: 6%". With no
        /// friends both labels show 0.
        /// </summary>
        private void SetSupporterStatus()
        {
            List<Friend> friends = Storage.Instance.PlayerAccount.GetClanMembers();

            int amount = 0;
            
            // only toggle when friend is in list of members >> reset happens in CreateAndUpdateClanMembersWithInfo()
            if (friends != null && friends.Count > 0)
            {
                for (int i = 0; i < friends.Count; i++)
                {
                    Friend f = friends[i];
                    bool isSupporter = f.IsSupporter();
                    if (isSupporter)
                    {
                        amount++;
                    }

                    if (_cachedClanMembers.ContainsKey(f.PlayerId))
                    {
                        ((ClanMemberElement) _cachedClanMembers[f.PlayerId].Element).ClanSupporter.enabled = isSupporter;
                    }
                }
            }
            
            SupportersLabel.text = string.Format("SUPPORTERS: {0}", amount);
            SupportersBonusLabel.text = string.Format("BONUS: {0}%", amount*2);
        }

        /// <summary>
        /// A positive tier shows the claim panel in place of the progress panel, sets its label
        /// and, when a main menu exists, adds a clan notification. Zero or less shows progress
        /// only.
        /// </summary>
        private void SetClaimableClanChallenge(int clanChallengeTierToClaim)
        {
            ClaimContainer.SetActive(clanChallengeTierToClaim > 0);
            ChallengeContainer.SetActive(clanChallengeTierToClaim <= 0);

            if (clanChallengeTierToClaim > 0)
            {
                ChallengeClaimTierLabel.text = "Tier " + ((clanChallengeTierToClaim)%8);
                ChallengeClaimLabel.text = "Completed Challenge:";

                MainMenu mainMenu = MainMenu.Instance();
                if (mainMenu)
                {
                    mainMenu.CreateClanNotification();
                }
            }
        }

        /// <summary>
        /// Swaps back to the progress panel and removes the "Clan" notification before opening the
        /// clan wheel scene.
        /// </summary>
        public void ShowClanSpinningWheel()
        {
            ClaimContainer.SetActive(false);
            ChallengeContainer.SetActive(true);
            
            NotificationManager.DestroyNotification("Clan");
            ChangeScene.LoadScene(ChangeScene.LoadableScene.SpinningWheelClan, true, true);
        }

        /// <summary>
        /// Updates the screen for each kind of response. Most branches read data the account
        /// storage already holds and redraw from it, or send the follow-up requests the new state
        /// needs.
        /// </summary>
        public override void SuccessCallback(Response response)
        {
            if (response is CreateClanResponse)
            {
                ForceShowCurrency(false);
                SetUpClanState();
                // SetUpClanState doesn't restore the form choices, so the open state and league
                // chosen in the form are applied again before fresh details arrive.
                SetClanOpenClosed(_open, _requiredLeague);
                RefreshLeagueRequiredLabel();

                RequestClanDetails();
            }
            // Responses only sent from singleton from server
            else if (response is LeaveClanResponse)
            {
                // After leaving, rows and cache are cleared, the no-clan state is shown and open
                // clans are requested for the join view.
                DestroyClanMemberList();
                SetUpClanState();
                _open = false;
                SocialServer.Instance.SendRequest(new Request(FraRequestTypes.Normal.GetOpenClans));
            }
            else if (response is AcceptClanResponse)
            {
                SetUpClanState();
                SocialServer.Instance.SendRequest(new GetClanMembersRequest());
                RequestClanDetails();
            }
            else if (response is JoinOpenClanResponse)
            {
                SetUpClanState();
                SocialServer.Instance.SendRequest(new GetClanMembersRequest());
                RequestClanDetails();
            }
            else if (response is GetClanMembersResponse)
            {
                List<ClanMember> members = Storage.Instance.PlayerAccount.ClanLatestMembersUpdate.ClanMembers;
                CreateAndUpdateClanMembersWithInfo(members);
            }
            else if (response is GetClanDetailsResponse)
            {
                ClanDetails details = Storage.Instance.PlayerAccount.ClanDetails;
                SetClanDetails(details);
                UpdateLocalFlag();
            }
            else if (response is GetOpenClansResponse)
            {
                GetOpenClansResponse gocr = (GetOpenClansResponse) response;
                List<OpenClanState> openClans = gocr.OpenClans;
                // An empty or null result leaves the current open-clan rows as they are.
                if (openClans != null && openClans.Count > 0)
                {
                    CreateOpenClansList(openClans);
                }
            }
            else if (response is ClanMessageResponse)
            {
                ClanMessageResponse gcer = (ClanMessageResponse) response;
                ClanMessage message = gcer.Message;

                if (message.EventType == ClanEvent.Create)
                {
                    /*This is handled in CreateClanResponse*/
                }
                else if (message.EventType == ClanEvent.Join)
                {
                    /*This is handled in AcceptClanResponse*/
                    SocialServer.Instance.SendRequest(new GetClanMembersRequest());
                }
                else if (message.EventType == ClanEvent.Leave)
                {
                    CreateAndUpdateClanMembersWithInfo();
                }
                else if (message.EventType == ClanEvent.Kick)
                {
                    // When the kicked player is the local player, the screen resets as after
                    // leaving, but no open-clan list is requested. For anyone else, the member
                    // list is rebuilt.
                    string excludedPlayer = message.Arguments[1];
                    if (excludedPlayer != null && excludedPlayer.Equals(Storage.Instance.PlayerAccount.PlayerId))
                    {
                        DestroyClanMemberList();
                        SetUpClanState();
                        _open = false;
                    }
                    else
                    {
                        CreateAndUpdateClanMembersWithInfo();
                    }
                }
                else if (message.EventType == ClanEvent.Promote)
                {
                    CreateAndUpdateClanMembersWithInfo();
                }
                else if (message.EventType == ClanEvent.Demote)
                {
                    CreateAndUpdateClanMembersWithInfo();
                }
                else if (message.EventType == ClanEvent.Levelup)
                {
                    if (message.Arguments != null && message.Arguments.Count > 0)
                    {
                        int level = int.Parse(message.Arguments[0]);
                        SetClanLevelAndExperience(level, 0);
                    }
                }
                else if (message.EventType == ClanEvent.Motd)
                {
                    if (message.Arguments != null && message.Arguments.Count > 1)
                    {
                        string motdText = message.Arguments[0];
                        SetMotdText(motdText);
                    }
                }
                else if (message.EventType == ClanEvent.ChangeState)
                {
                    // Keeps the known league requirement, taken from stored details and otherwise
                    // from _requiredLeague. It writes the new open flag back into the stored
                    // details so cached redraws inside the throttle window show it.
                    bool isOpenClan = bool.Parse(message.Arguments[0]);
                    int? requiredLeague;

                    if (Storage.Instance.PlayerAccount.ClanDetails != null)
                    {
                        requiredLeague = Storage.Instance.PlayerAccount.ClanDetails.LeagueRequired;
                    }
                    else
                    {
                        requiredLeague = _requiredLeague;
                    }

                    SetClanOpenClosed(isOpenClan, requiredLeague);
                    if (Storage.Instance.PlayerAccount.ClanDetails != null)
                    {
                        Storage.Instance.PlayerAccount.ClanDetails.Open = isOpenClan;
                    }
                }
                else if (message.EventType == ClanEvent.Prize)
                {
                    // nothing
                }
                else if (message.EventType == ClanEvent.SupporterChange)
                {
                    SetSupporterStatus();
                }
            }
            else if (response is GetLeaderboardDetailsResponse)
            {
                GetLeaderboardDetailsResponse glr = (GetLeaderboardDetailsResponse) response;
                
                // Responses for players no longer in the cache, for example after a list rebuild,
                // are ignored. The avatar and the expanded stats change only for the member in
                // focus.
                if (_cachedClanMembers.ContainsKey(glr.Player.PlayerId))
                {
                    _cachedClanMembers[glr.Player.PlayerId].ReceivedAt = DateTime.UtcNow;
                    _cachedClanMembers[glr.Player.PlayerId].RankedDetailsData = glr.Player;

                    if (glr.Player.PlayerId == _clanMemberInFocus)
                    {
                        SetOutFitOnAvatar(glr.Player.ActiveOutfit);
                    }

                    ClanMemberElement element = (ClanMemberElement) _cachedClanMembers[glr.Player.PlayerId].Element;
                    element.LeaderboardDetails = glr.Player;
                    
                    if (_clanMemberInFocus == glr.Player.PlayerId)
                    {
                        element.SetStats(glr.Player);
                    }
                }
            }
            else if (response is SetPlayerStateResponse)
            {
                SetPlayerStateResponse res = (SetPlayerStateResponse) response;
                string playerId = res.FriendStateChange.PlayerId;
                
                // Only cached members get their online dot recolored, and only if a friend record
                // exists for them.
                if (_cachedClanMembers.ContainsKey(playerId))
                {
                    var friend = Storage.Instance.FriendsState.GetFriendForId(playerId, true);
                    if (friend != null)
                    {
                        ((ClanMemberElement) _cachedClanMembers[playerId].Element).OnlineStatus.color = friend.GetOnlineStateColor();
                    }
                }
            }
            else if (response.RequestType == 126
                     && Storage.Instance.PlayerAccount.ClanDetails != null
                )
            {
                // For this request type, reapplies the open state and league stored in the
                // details, when details exist.
                Debug.Log("Setting settings in main page " +
                          Storage.Instance.PlayerAccount.ClanDetails.Open +
                          " " +
                          Storage.Instance.PlayerAccount.ClanDetails.LeagueRequired);

                SetClanOpenClosed(Storage.Instance.PlayerAccount.ClanDetails.Open,
                    Storage.Instance.PlayerAccount.ClanDetails.LeagueRequired);
            }
        }

        #region CLAN CHALLENGE

        #endregion

        #region LEAGUE REQUIREMENTS

        /// <summary>
        /// Flips the form's open flag. The league picker is visible only for open clans.
        /// </summary>
        public void ToggleOpen()
        {
            _open = !_open;
            OpenLabel.text = _open ? "OPEN" : "INVITE ONLY";
            LeagueRequiredPanel.SetActive(_open);
        }

        /// <summary>
        /// Cycles upward through 0 to the player's own league. For example, with league 3, stepping
        /// up from 3 wraps to 0.
        /// </summary>
        public void NextLeagueRequired()
        {
            int max = GetMaxLeagueRequired();
            _requiredLeague++;
            if (_requiredLeague > max)
            {
                _requiredLeague = 0;
            }

            RefreshLeagueRequiredLabel();
        }

        /// <summary>
        /// Cycles downward. With league 3, stepping down from 0 wraps to 3.
        /// </summary>
        public void PrevLeagueRequired()
        {
            int max = GetMaxLeagueRequired();
            _requiredLeague--;
            if (_requiredLeague < 0)
            {
                _requiredLeague = max;
            }

            RefreshLeagueRequiredLabel();
        }

        private void RefreshLeagueRequiredLabel()
        {
            SpriteMapper.SetLeagueShieldAndNumeral(_requiredLeague, RequiredLeague, RequiredLeagueNumeral);
        }

        private int GetMaxLeagueRequired()
        {
            return _myLeague;
        }

        /// <summary>
        /// Checks affordability locally before sending. The required league is sent only for open
        /// clans and is null otherwise. The form emblem is copied into a new Emblem for the
        /// request.
        /// </summary>
        public void SendCreateClanMessage()
        {
            Product p = Config.Instance.StoreConfig.CreateClan;
            if (!Storage.Instance.PlayerAccount.CanBuy(p.GetCurrency(), p.GetPrice()))
            {
                ModalDialogue.CreateForceYes("CANNOT AFFORD", "You cannot afford to create a clan", null);
                return;
            }

            string clanName = Name.text;
            Emblem emblem = new Emblem(ClanEmblem);
            int? leagueRequired = _open ? _requiredLeague : (int?) null;

            SocialServer.Instance.SendRequest(new CreateClanRequest(clanName, emblem, _open, leagueRequired));
        }

        #endregion

        /// <summary>
        /// Sets the coin or gem icon according to the product's currency; any other currency leaves
        /// the icon as it is. The price comes from the same store product.
        /// </summary>
        private void SetCreateClanPriceLabel()
        {
            Product p = Config.Instance.StoreConfig.CreateClan;
            if (p.GetCurrency() == Product.ECurrency.COINS)
            {
                PriceCurrencyIcon.sprite = CoinIcon;
            }
            else if (p.GetCurrency() == Product.ECurrency.GEMS)
            {
                PriceCurrencyIcon.sprite = GemIcon;
            }

            PriceLabel.text = p.GetPrice().ToString();
        }

        /// <summary>
        /// After the base handling, an open-clan join error with code 125 shows the requirements
        /// dialogue. Every create failure shows the same generic advice to try a different name.
        /// </summary>
        public override void ErrorCallback(Response response)
        {
            base.ErrorCallback(response);

            if (response is JoinOpenClanResponse)
            {
                if (response.ErrorCode == 125)
                {
                    ModalDialogue.CreateForceYes("Error", "You do not fullfill the clan requirements to join this clan",
                        null);
                }
            }
            else if (response is CreateClanResponse)
            {
                ModalDialogue.CreateForceYes("Error",
                    "Something went wrong when trying to create clan. Please try different name", null);
            }
        }

        /// <summary>
        /// Clears the static details holder so it isn't kept after the scene is gone. Start creates
        /// it again the next time.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            ClanMemberDetails = null;
        }
    }
}
