/*
 * Rebuilds the arena entry area of the menu from nothing each time OnUpdate runs. It destroys the
 * existing children, then picks one layout from party membership, player level and the stored
 * arena run state. The draw methods instantiate prefabs under this transform and wire each button
 * to one of the public press handlers, which load scenes, start a party arena or send an arena
 * game request. OnUpdate reloads _arenaState from Storage, and the draw methods and
 * IsVeryFirstArenaRun read that field, so they depend on OnUpdate having run first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using com.syvefen.fra.model;
using com.syvefen.fra.utils;
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.network.message;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.scenes;

namespace com.syvefen.fra.ui {

    public class ArenaButtonHandler : MonoBehaviour {

        public GameObject OpenButtonPrefab;
        public GameObject FinishedButtonPrefab;
        public GameObject ArenaProgressPrefab;
        public GameObject ArenaRemainingFreeRunsPrefab;
        public GameObject ArenaLvlLockedPrefab;
        public GameObject ArenaPartyMemberPrefab;

        public Text ArenaProgressBarLevelText;
        public Sprite ProgressGoldImage;
        public Sprite ProgressSilverImage;
        public Sprite ProgressBronzeImage;

        /// <summary>
        /// Level passed to IsLevelOrAboveCheckPrestige in both OnUpdate and DrawPartyPanel; when
        /// that check fails, only the locked button is drawn.
        /// </summary>
        public const int MIN_ARENA_ACCESS_LVL = 4;

        // Local
        private ArenaStateData _arenaState;

        /// <summary>
        /// Unity's Destroy takes effect at the end of the frame, so childCount stays stable while
        /// the loop runs. The party branch is tested before the level check, so a player in a party
        /// gets their level checked inside DrawPartyPanel instead.
        /// </summary>
        public void OnUpdate() {
            for(int i = 0; i < transform.childCount; i++) {
                GameObject panel = transform.GetChild(i).gameObject;
                Destroy(panel);
            }
            PartyModule partyModule = PartyModule.Instance;
            _arenaState = Storage.Instance.ArenaState;
            if(partyModule.InParty()) {
                DrawPartyPanel();
            } else if(!Storage.Instance.PlayerAccount.IsLevelOrAboveCheckPrestige(MIN_ARENA_ACCESS_LVL)) {
                DrawLvlLockedButton();
            } else if(_arenaState.HasClaimableActiveArenaRun()) {
                DrawProgressPanel();
                DrawFinishedButton();
            } else {
                DrawOpenPanelWithRemainingRuns();
            }
        }

        private void DrawPartyPanel() {
            if(!Storage.Instance.PlayerAccount.IsLevelOrAboveCheckPrestige(MIN_ARENA_ACCESS_LVL)) {
                DrawLvlLockedButton();
                return;
            }
            PartyModule partyModule = PartyModule.Instance;
            // In a party, the progress panel appears only when a run is active, whether or not it
            // is claimable.
            if(_arenaState.ActiveArenaRun != null) {
                DrawProgressPanel();
            }
            if(partyModule.IsPartyLeader()) {
                DrawPartyLeaderButton();
            } else {
                DrawPartyMemberButton();
            }
        }

        private void DrawOpenPanelWithRemainingRuns() {
            bool inProgress = false;
            if(_arenaState.ActiveArenaRun != null) {
                DrawProgressPanel();
                inProgress = true;
            }
            DrawOpenButton(inProgress);
        }

        private void DrawPartyLeaderButton() {
            GameObject button = Instantiate(OpenButtonPrefab);
            button.transform.SetParent(this.transform, false);
            button.GetComponent<Button>().onClick.AddListener(OnArenaPlayButtonPressed);
        }

        private void DrawPartyMemberButton() {
            GameObject button = Instantiate(ArenaPartyMemberPrefab);
            button.transform.SetParent(this.transform, false);
            button.transform.Find("ArenaStateText").gameObject.SetActive(false);
            button.transform.Find("ArenaInfoText").GetComponent<Text>().text = "WAIT FOR LEADER";
            button.GetComponent<Button>().onClick.AddListener(OnArenaPartyMemberButtonPressed);
        }

        private void DrawLvlLockedButton() {
            GameObject button = Instantiate(ArenaLvlLockedPrefab);
            button.transform.SetParent(this.transform, false);
        }

        /// <summary>
        /// If a run already exists, the button goes straight to play; otherwise it opens the buy
        /// flow.
        /// </summary>
        private void DrawOpenButton(bool inProgress) {
            GameObject button = Instantiate(OpenButtonPrefab);
            button.transform.SetParent(this.transform, false);
            if(inProgress) {
                button.GetComponent<Button>().onClick.AddListener(OnArenaPlayButtonPressed);
            } else {
                button.GetComponent<Button>().onClick.AddListener(OnArenaBuyPopupButtonPressed);
            }
        }

        private void DrawFinishedButton() {
            GameObject button = Instantiate(FinishedButtonPrefab);
            button.transform.SetParent(this.transform, false);
            button.GetComponent<Button>().onClick.AddListener(OnArenaPlayButtonPressed);
        }

        private void DrawProgressPanel() {
            GameObject panel = Instantiate(ArenaProgressPrefab);
            panel.transform.SetParent(this.transform, false);

            // Relies on the progress prefab's child order: child 0 is the score badge and child 1
            // holds the loss markers.
            GameObject score = panel.transform.GetChild(0).gameObject;
            int nbrWins = _arenaState.ActiveArenaRun.GetWins();
            Sprite imageToUse = ProgressBronzeImage;
            // Wins pick the badge: 0 to 3 gives bronze, 4 to 7 silver, 8 or more gold. For
            // example, 5 wins shows silver with the text "Wins 5".
            if(nbrWins >= 8) {
                imageToUse = ProgressGoldImage;
            } else if(nbrWins >= 4) {
                imageToUse = ProgressSilverImage;
            }
            score.GetComponentInChildren<Text>().text = "Wins " + nbrWins;
            score.GetComponent<Image>().sprite = imageToUse;
            GameObject loses = panel.transform.GetChild(1).gameObject;
            int nbrLosses = _arenaState.ActiveArenaRun.GetLosses();
            // The loss count is capped at the three markers, which are children 1 to 3 of the loss
            // panel. With 2 losses, markers 1 and 2 are shown and marker 3 is hidden; the second
            // loop hides any leftover markers whatever the prefab's defaults are.
            nbrLosses = Mathf.Min(3, nbrLosses);
            for(int i = 0; i < nbrLosses; i++) {
                loses.transform.GetChild(i + 1).GetChild(0).gameObject.SetActive(true);
            }
            for(int i = nbrLosses; i < 3; i++) {
                loses.transform.GetChild(i + 1).GetChild(0).gameObject.SetActive(false);
            }
        }

        private bool IsVeryFirstArenaRun() {
            return _arenaState.NumberOfArenaRunsStarted == 0;
        }

        public void OnArenaPlayButtonPressed() {
            // If the disconnect alert is shown, the press does nothing else.
            if(MainMenu.ShowDisconnectAlert()) {
                return;
            }
            PartyModule partyModule = PartyModule.Instance;
            if(partyModule.InParty()) {
                // In a party, starting the arena is handed to PartyModule and no scene is loaded
                // here.
                partyModule.InitiateArena();
                return;
            }
            // A claimable run takes priority and sends the player to rewards. Otherwise a game is
            // requested only if more than one second has passed since the last start click and the
            // finding scene isn't already loaded.
            bool claimFirst = Storage.Instance.ArenaState.HasClaimableActiveArenaRun();
            if(claimFirst) {
                ChangeScene.LoadScene(ChangeScene.LoadableScene.ArenaRewards, true);
            } else if(System.DateTime.UtcNow > Storage.Instance.PlayerAccount.LastStartGameClickTime.AddSeconds(1d) &&
                !SceneIsLoaded.FindingGame()) {
                // The timestamp is stored before the request is sent, so a repeated click within
                // one second is ignored.
                Storage.Instance.PlayerAccount.LastStartGameClickTime = System.DateTime.UtcNow;
                SocialServer.Instance.SendRequest(GetGameServerRequest.RequestArenaGame());
                ChangeScene.LoadScene(ChangeScene.LoadableScene.findingArena, true);
            }
        }

        public void OnArenaBuyPopupButtonPressed() {
            if(MainMenu.ShowDisconnectAlert()) {
                return;
            }
            // A zero count of started runs sends the player to the arena slideshow instead of the
            // buy screen.
            if(IsVeryFirstArenaRun()) {
                ChangeScene.LoadScene(ChangeScene.LoadableScene.SlideshowArena, true);
            } else {
                ChangeScene.LoadScene(ChangeScene.LoadableScene.BuyArena, true);
            }
        }

        public void OnArenaPartyMemberButtonPressed() {
            ModalDialogue.CreateForceYes("Wait for leader to start", "Party leader starts the game", null);
        }

        public void OnArenaClosedButtonPressed() {
            ModalDialogue.CreateForceYes("Closed", "Arena is closed", null);
        }
    } // class
} // namespace
