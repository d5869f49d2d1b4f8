/*
 * Handles arena matchmaking on top of FindingBase: it names the arena pre-game scene and turns
 * arena error codes into a message for a dialog that returns to the main menu.
 */
using com.syvefen.fra.analytics;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;

namespace com.syvefen.fra.scenes.arena
{
    public class FindingArena : FindingBase
    {
        public override ChangeScene.LoadableScene GetPregameScene()
        {
            return ChangeScene.LoadableScene.preGameArena;
        }

        protected override void DisplayErrorMessage(int errorCode)
        {
            var message = string.Empty;
            var headline = string.Empty;
            // The arena entry scene is unloaded before any message is chosen, whatever the error
            // code.
            ChangeScene.UnloadScene(ChangeScene.LoadableScene.ArenaEnter);

            // Some codes also correct the locally stored arena state: no active run clears it, no
            // free run sets the count to 0, and an unclaimed run stores a new run model with fixed
            // win and loss counts.
            if (errorCode == ErrorCodes.ArenaClosed)
            {
                message = "Arena Closed";
            }
            else if (errorCode == ErrorCodes.ArenaCantAfford)
            {
                message = "Arena CantAfford";
            }
            else if (errorCode == ErrorCodes.ArenaNoActiveRun)
            {
                message = "Arena NoActiveRun";
                Storage.Instance.ArenaState.ActiveArenaRun = null;
            }
            else if (errorCode == ErrorCodes.ArenaNoFreeRun)
            {
                message = "Arena NoFreeRun";
                Storage.Instance.ArenaState.RemainingFreeRunsThisCycle = 0;
            }
            else if (errorCode == ErrorCodes.ArenaUnclaimedRun)
            {
                message = "Arena ArenaUnclaimedRun";
                Storage.Instance.ArenaState.ActiveArenaRun = new ArenaRunModel();
                Storage.Instance.ArenaState.ActiveArenaRun.SetWinsAndLosses(12,3);
            }
            else
            {
                // Codes without their own case show their numeric value.
                message = "Error " + errorCode;   
            }

            ModalDialogue.CreateForceYes(string.Empty, message, GotoMainMenu);
        }
    }
}
