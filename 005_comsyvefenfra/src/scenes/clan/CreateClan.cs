/*
 * Collects a name, an open or invite-only state and a required league for a new clan, then sends
 * the create request. The state starts as invite only, and the league cycles from 0 up to the
 * player's league, which is read once in Start.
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
    public class CreateClan : BaseScene
    {
        public InputField   Name;
        private bool        _open;
        public Text         OpenLabel;
        private int         _requiredLeague;
        public Text         LeagueRequiredLabel;
        public GameObject   LeagueRequiredPanel;
        private int         _myLeague;

        protected override void Start()
        {
            // Cached once here as the upper bound for league cycling.
            _myLeague = Storage.Instance.PlayerAccount.League;
            Loggers.Clan.Info("My league {0}", _myLeague);
        }

        public void ToggleOpen()
        {
            _open = !_open;
            OpenLabel.text = _open ? "OPEN" : "INVITE ONLY";
            LeagueRequiredPanel.SetActive(_open);
        }

        public void NextLeagueRequired()
        {
            var maxLeagueRequired = GetMaxLeagueRequired();
            // Wraps past the player's league back to 0. Example: with league 2, Next from 2 gives
            // 3, which wraps to 0, and Prev from 0 gives -1, which wraps to 2.
            _requiredLeague++;
            if (_requiredLeague > maxLeagueRequired)
            {
                _requiredLeague = 0;
            }

            RefreshLeagueRequiredLabel();
        }

        public void PrevLeagueRequired()
        {
            var maxLeagueRequired = GetMaxLeagueRequired();
            _requiredLeague--;
            if (_requiredLeague < 0)
            {
                _requiredLeague = maxLeagueRequired;
            }

            RefreshLeagueRequiredLabel();
        }

        private void RefreshLeagueRequiredLabel()
        {
            // The label shows the League enum name for the number.
            LeagueRequiredLabel.text = ((League) _requiredLeague).ToString();
        }

        private int GetMaxLeagueRequired()
        {
            return _myLeague;
        }

        protected void Update()
        {
        }


        public void SendCreateClanMessage(ClanEmblem emblemToCreate)
        {
            var clanName = Name.text;
            var clanEmblem = new Emblem(emblemToCreate);
            // An invite-only clan sends null for the league, even if a league was chosen while the
            // clan was set to open.
            var requiredLeague = _open ? _requiredLeague : (int?)null;
            SocialServer.Instance.SendRequest(new CreateClanRequest(clanName, clanEmblem, _open, requiredLeague));
        }

        public override void ErrorCallback(Response response)
        {
            base.ErrorCallback(response);
            // The dialog is shown only for a failed create response; other errors get only the
            // base handling.
            if (response is CreateClanResponse)
            {
                ModalDialogue.CreateForceYes("Error", "Something went wrong when trying to create clan. Please try different name");
            }
        }
    }
}
