/*
 * Lets a scene be started on its own: Awake registers StartupID with SceneController. Then, if no
 * loaded scene is named main and no Globals object exists, it loads main additively. Unless
 * PersistantOverlay is NONE, it also loads the scene named by that enum value in lower case.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using com.syvefen.fra.globals;
using com.syvefen.fra.model;
using com.syvefen.fra.network.message;

namespace com.syvefen.fra.utils
{
    public class AllowStartFromAnyScene : MonoBehaviour
    {
        public ChangeScene.PersistantOverlays PersistantOverlay;
        public ChangeScene.LoadableScene StartupID;

        public void Awake()
        {

            SceneController.RegisterAutoload(StartupID);

            var mainFound = false;
            for(int i = 0; i < SceneManager.sceneCount; i++)
            {
                if (SceneManager.GetSceneAt(i).name == "main")
                {
                    mainFound = true;
                }
            }

            if (!mainFound && GameObject.Find("Globals") == null) // BOOTSTRAP the project
            {
                SceneManager.LoadScene("main", LoadSceneMode.Additive);
                if (PersistantOverlay != ChangeScene.PersistantOverlays.NONE)
                {
                    SceneManager.LoadScene(PersistantOverlay.ToString().ToLower(), LoadSceneMode.Additive);
                }
            }
        }
    }
}
