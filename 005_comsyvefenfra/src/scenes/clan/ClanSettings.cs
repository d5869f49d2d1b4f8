/*
 * Shows and edits whether a clan is open or invite only and which league it requires to join, and
 * lets the player leave the clan. Start copies the stored clan details into pending fields. The
 * toggle and league buttons change only those fields and the labels, and SaveClanSettings writes
 * them to the local clan details and sends them to the server. Only the clan leader sees the edit
 * and save buttons, and that visibility is rechecked when a promote or state-change clan message
 * arrives.
 */
using com.syvefen.core.log;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message.clan;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes.clan
{
    public class ClanSettings : BaseScene
    {
        
        
        
        //------------------------------------------------------------------------------
        #region Clan Settings Popup
        [Header("Clan Settings Popup")]
        public Button               PrevType;
        public Button               NextType;

        public GameObject           RequirementContainer;
        public Button               PrevRequirement;
        public Button               NextRequirement;

        public Text                 ClanType;

        public Button               SaveButton;

        public Image                LeagueRequiredImage;
        public Image                LeagueRequiredNumeralImage;
        public SpriteMapper         SpriteMapper;

        /// <summary>
        /// Pending values edited by the buttons; a null league means no league is set.
        /// </summary>
        private bool  _newOpenState;
        private int?  _newRequiredLeague;



        //------------------------------------------------------------------------------
        protected override void Start()
        {
            base.Start();
            
            // Without clan details, the fields and labels keep their defaults and the visibility
            // of the edit buttons is not set.
            if (Storage.Instance.PlayerAccount.ClanDetails == null)
            {
                Loggers.Clan.Error("Cannot SetClanOpenClosed for null clan details");
                return;
            }

            _newOpenState           = Storage.Instance.PlayerAccount.ClanDetails.Open;
            _newRequiredLeague      = Storage.Instance.PlayerAccount.ClanDetails.LeagueRequired;

            RefreshClanSettings();
            SetClanOpenClosed();
        }
        
        private void RefreshClanSettings()
        {
            var clanRank = Storage.Instance.PlayerAccount.ClanRank;
            // Any rank other than Leader hides every edit control and the save button.
            var showModifyButtons = clanRank == ClanRank.Leader; 
            PrevType.gameObject.SetActive(showModifyButtons);
            NextType.gameObject.SetActive(showModifyButtons);
            PrevRequirement.gameObject.SetActive(showModifyButtons);
            NextRequirement.gameObject.SetActive(showModifyButtons);
            SaveButton.gameObject.SetActive(showModifyButtons);
        }

        private void SetClanOpenClosed()
        {
            RequirementContainer.SetActive(_newOpenState);

            ClanType.text = _newOpenState ? "OPEN" : "INVITE ONLY";
            // The shield is set only when a league is required; with none, the images keep what
            // they showed before.
            if (_newRequiredLeague != null)
            {
                SpriteMapper.SetLeagueShieldAndNumeral((int)_newRequiredLeague, LeagueRequiredImage, LeagueRequiredNumeralImage);
            }
        }

        public void ToggleOpen()
        {
            _newOpenState = !_newOpenState;
            ClanType.text = _newOpenState ? "OPEN" : "INVITE ONLY";
            RequirementContainer.SetActive(_newOpenState);
            // Switching to invite only clears the league. Switching back to open shows league 0
            // but leaves the field null until Next or Prev is pressed.
            if (!_newOpenState)
            {
                _newRequiredLeague = null;
            }
            else
            {
                var currentLeagueRequired = GetCurrentLeagueRequired();
                RefreshLeagueRequiredLabel(currentLeagueRequired);
            }
        }

        public void NextLeagueRequired()
        {
            var maxLeagueRequired = GetMaxLeagueRequired();
            // GetCurrentLeagueRequired turns null into 0, so the field is never null after this
            // line and the increment always runs.
            _newRequiredLeague = GetCurrentLeagueRequired();

            if (_newRequiredLeague != null) _newRequiredLeague++;

            // Wraps past the player's own league back to 0. Example: with league 3, stepping from
            // 3 gives 4, which wraps to 0.
            if (_newRequiredLeague > maxLeagueRequired)
            {
                _newRequiredLeague = 0;
            }

            RefreshLeagueRequiredLabel(_newRequiredLeague);
        }

        public void PrevLeagueRequired()
        {
            var maxLeagueRequired = GetMaxLeagueRequired();
            _newRequiredLeague = GetCurrentLeagueRequired();
            if (_newRequiredLeague != null) _newRequiredLeague--;
            // Wraps below 0 up to the player's league. Example: with league 3, stepping from 0
            // gives -1, which becomes 3.
            if (_newRequiredLeague < 0)
            {
                _newRequiredLeague = maxLeagueRequired;
            }

            RefreshLeagueRequiredLabel(_newRequiredLeague);
        }

        private void RefreshLeagueRequiredLabel(int? currentLeague)
        {
            if (currentLeague != null)
            {
                SpriteMapper.SetLeagueShieldAndNumeral((int) currentLeague, LeagueRequiredImage, LeagueRequiredNumeralImage);
            }
        }

        private int GetCurrentLeagueRequired()
        {
            return _newRequiredLeague == null ? 0 : (int) _newRequiredLeague;
        }

        private int GetMaxLeagueRequired()
        {
            // The league cycling range runs from 0 up to the editing player's current league.
            return Storage.Instance.PlayerAccount.League;
        }



        //------------------------------------------------------------------------------
        public void SaveClanSettings()
        {
            // The request sends 0 when no league is set, while the local clan details store the
            // nullable value as it is.
            var requiredLeague = _newRequiredLeague;
            if (requiredLeague == null) requiredLeague = 0;
            if (Storage.Instance != null)
            {
                // The local copy is updated right away, before any server response.
                if (Storage.Instance.PlayerAccount != null && Storage.Instance.PlayerAccount.ClanDetails != null)
                {
                    Storage.Instance.PlayerAccount.ClanDetails.Open = _newOpenState;
                    Storage.Instance.PlayerAccount.ClanDetails.LeagueRequired = _newRequiredLeague;
                }
            }
            else
            {
                Debug.LogWarning("Storage.Instance is null!");
            }

            if (SocialServer.Instance != null)
            {
                SocialServer.Instance.SendRequest(new SetClanSettingsRequest(_newOpenState, requiredLeague));
            }
            else
            {
                Debug.LogWarning("SocialServer.Instance is null!");
            }
        }

        #endregion



        //------------------------------------------------------------------------------
        #region Leave

        public void LeaveClan()
        {
            var playerAccount = Storage.Instance.PlayerAccount;
            // A leader may leave only when the member list is missing or has at most one member;
            // otherwise the leader is told to promote someone else first.
            if (playerAccount.ClanRank == ClanRank.Leader && 
                playerAccount.GetClanMembers() != null &&
                playerAccount.GetClanMembers().Count > 1)
            {
                ModalDialogue.CreateForceYes("Cannot Leave", "You are the Clan leader, you cannot leave. Promote someone else to be the new leader first");
            }
            else
            {
                // The leave request is sent only if the player confirms the dialog.
                ModalDialogue.Create("Leave Clan", "Are you sure you want to leave clan?", () => Leave());                
            }
        }

        private void Leave()
        {
            SocialServer.Instance.SendRequest(new Request(FraRequestTypes.Normal.LeaveClan));
        }
        #endregion



        //------------------------------------------------------------------------------
        #region Mandatory methods
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public override void SuccessCallback(Response response)
        {
            base.SuccessCallback(response);
            if (response is ClanMessageResponse)
            {
                var cmr = (ClanMessageResponse) response;
                var message = cmr.Message;
                // Promote and ChangeState events both recheck the leader-only controls; other clan
                // events are ignored.
                if (message.EventType == ClanEvent.Promote)
                {
                    RefreshClanSettings();
                }
                else if (message.EventType == ClanEvent.ChangeState)
                {
                    RefreshClanSettings();
                }
            }
        }

        public override void ErrorCallback(Response response)
        {
            base.ErrorCallback(response);
        }
        #endregion
    }
}
