/*
 * Checks each frame for the Escape key, which Android reports for the back button. The checks run
 * in a fixed priority order and only the first match acts: the tutorial lock ignores the press,
 * and an open overlay is unloaded. The finding-game screen presses its pan-up button and post-game
 * returns to the main menu. In game the exit popup is toggled, and in the main menu the app quits
 * when already at the main menu page and scrolls back to it otherwise.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using com.syvefen.fra.gamePlay;
using com.syvefen.fra.globals;
using com.syvefen.fra.scenes;
using com.syvefen.fra.ui;

namespace com.syvefen.fra.utils
{
    public class AndroidBackButton : MonoBehaviour
    {
        bool HaveOverlayToClose()
        {
            // An overlay counts as open when the scene named by ChangeScene.OverlayToRemove in
            // lower case is loaded.
            return SceneManager.GetSceneByName(ChangeScene.OverlayToRemove.ToString().ToLower()).isLoaded;
        }

        void Update()
        {
            if(Input.GetKeyDown(KeyCode.Escape))
            {
                Debug.Log("Back button");

                Debug.Log("HaveOverlayToClose " + HaveOverlayToClose());
                Debug.Log("In main menu " + SceneIsLoaded.MainMenu());
                Debug.Log("PostGame " + SceneIsLoaded.PostGame());
                Debug.Log("InGame " + SceneIsLoaded.InGame());

                if(ForceClickOverlay.LockDown)
                {
                    Debug.Log("No back button click while in this tutorial mode");
                } else if (HaveOverlayToClose()) {
                    ChangeScene.UnloadScene(ChangeScene.OverlayToRemove);
                } else if (SceneIsLoaded.FindingGame()) {
                    var button = FindObjectOfType<PanUpButtonHandler>();
                    if (button)
                    {
                        button.OnClick();
                    }
                } else if(SceneIsLoaded.PostGame())
                {
                    ChangeScene.LoadMainMenu();
                } else if (SceneIsLoaded.InGame() ) {
                    // A second back press while the exit popup is showing answers No and closes
                    // it, instead of opening it again.
                    if (GameController.Instance.ExitGameOverlay.activeSelf)
                    {
                        GameController.Instance.OnPressedNoExit();
                    }
                    else
                    {
                        GameController.Instance.ShowExitGamePopup();
                    }
                } else if(SceneIsLoaded.MainMenu()) {
                    if (SceneController.Instance.IsAtMainMenu())
                    {
                        Application.Quit();
                    }
                    else
                    {
                        SceneController.Instance.ScrollToScene(ChangeScene.LoadableScene.mainMenu);
                    }
                }
            }
        }
    }
}
