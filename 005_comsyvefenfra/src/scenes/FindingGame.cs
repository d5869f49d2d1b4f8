/*
 * The concrete finding scene for regular matches. It loads the two-versus-two pregame scene when
 * the player's party is set to that mode, and the regular pregame scene otherwise. It shows server
 * errors as a dialogue in which every button returns to the main menu.
 */
using com.syvefen.fra.model;
using com.syvefen.fra.network.message;
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using LoadableScene = com.syvefen.fra.utils.ChangeScene.LoadableScene;

namespace com.syvefen.fra.scenes
{
    public class FindingGame : FindingBase
    {
		public FindingGame() { }

        public override LoadableScene GetPregameScene()
        {
            PartyModule partyModule = PartyModule.Instance;
            if (partyModule.InParty() && partyModule.GetParty().GameMode == GameMode.TwoVersusTwo)
            {
                return LoadableScene.preGame2v2;
            }
            else
            {
                return LoadableScene.preGame;
            }
        }

        protected override void DisplayErrorMessage(int errorCode)
        {
            string title = string.Empty;
            string message = string.Empty;
            // The dialogue has a title only, so code 7 gives "Error 7" and an empty body.
            title = "Error " + errorCode;
            ModalDialogue.Create(title, message, GotoMainMenu, GotoMainMenu, GotoMainMenu);
        }
    }
}
