/*
 * Answers whether particular Unity scenes are currently loaded, looked up by name. Every query
 * goes through IsLoaded, which asks SceneManager for the scene and reads its isLoaded flag.
 * AnyLoaded and AllLoaded apply that check across a list of names, and the remaining methods fix
 * the names for particular screens.
 */
using UnityEngine.SceneManagement;

namespace com.syvefen.fra.utils
{
    public class SceneIsLoaded
    {
        public static bool IsLoaded(string sceneName)
        {
            // GetSceneByName gives an invalid scene when no scene has that name, and its isLoaded
            // is false, so an unknown name reads as not loaded.
            return SceneManager.GetSceneByName(sceneName).isLoaded;
        }

        public static bool AnyLoaded(params string[] sceneName)
        {
            // A null array returns false, and an empty array also returns false because the loop
            // finds nothing.
            if (sceneName == null)
                return false;

            foreach (var name in sceneName)
            {
                if (IsLoaded(name))
                    return true;
            }

            return false;
        }

        public static bool AllLoaded(params string[] sceneName)
        {
            // A null array returns false, but an empty array passes the loop and returns true.
            if (sceneName == null)
                return false;

            foreach (var name in sceneName)
            {
                if (!IsLoaded(name))
                    return false;
            }

            return true;
        }

        public static bool AnyOverlay()
        {
            return AnyLoaded("CoolMoments", "Friends", "LevelUp", "LeagueUp");
        }

        public static bool MainMenu()
        {
            return IsLoaded("mainmenu");
        }

        public static bool Shop()
        {
            return IsLoaded("shop");
        }

        public static bool Friends()
        {
            return IsLoaded("friends");
        }

        public static bool LoadingAssets()
        {
            return IsLoaded("loadingassets");
        }

        public static bool AllMainScenes()
        {
            // True only while all five are loaded at once; with four loaded and "clan" missing the
            // result is false.
            return AllLoaded("shop", "mainmenu", "vault", "clan", "leaderboard");
        }

        public static bool FindingGame()
        {
            return AnyLoaded("findinggame", "findingarena");
        }

        public static bool PreGame()
        {
            return IsLoaded("pregame");
        }

        public static bool PreGame2v2()
        {
            return IsLoaded("pregame2v2");
        }

        public static bool PreGameArena()
        {
            return IsLoaded("pregamearena");
        }

        public static bool PostGame()
        {
            return AnyLoaded("postgame", "postgamearena", "postgameplayer", "postgame2x2");
        }

        public static bool InGame()
        {
            return IsLoaded("ingame");
        }
    }
}
