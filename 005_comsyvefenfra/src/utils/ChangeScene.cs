/*
 * Scene loader for UI buttons: OpenScenes and CloseScene load or unload the LoadableScene set in
 * the inspector, while static helpers load scenes by lowercased enum name or by map id. A static
 * list of added scenes keeps a scene from being loaded twice; a single-mode load clears it before
 * recording the new scene. Scroll buttons register with SceneController and load their scene
 * additively once it reports a scroll. OverlayToRemove remembers the last overlay flagged to close
 * on the Android back button.
 */
namespace com.syvefen.fra.utils
{
	using com.syvefen.core.log;
	using com.syvefen.fra.globals;
	using com.syvefen.fra.gameServices;
	using UnityEngine;
	using System.Collections;
	using UnityEngine.SceneManagement;
	using System.Collections.Generic;
	using System;

	public class ChangeScene : MonoBehaviour
	{
		// *! Keep in sync with platform_ui_scene_t
		public enum LoadableScene
		{
			/// <summary>
			/// Each value's name, lowercased, is the Unity scene name that gets loaded; NONE is 0,
			/// so the &gt; 0 checks below treat it as no scene chosen.
			/// </summary>
			NONE,
			mainMenu,
			findingGame,
			preGame,
			inGame,
			postGame,
			preGameArena,
			postGameArena,
			customGameSettings,
			clan,
			leaderboard,
			vault,
			shop,
			createUser,
			loadingAssets,
			settings,
			screenshot,
			prestige, // LEAGUE_UP
			icons,
			freegems,
			createclan,
			CreateEmblem,
			Friends,
			SpinningWheel,
			ForestMap1,
			TemplateMap,
			configUpdate,
			ForestMap2,
			Achievements,
			EndlessDesert,
			findingArena,
			updateApp,
			Arena_template,
			shop_animals,
			shop_clothing,
			shop_powerups,
            shop_skins,	
			shop_other,		
			onboarding,
			OnboardingMap,
			addFriend,
			GemTopUp,
			PowerupInfo,
			LevelUp,
			Chat,
			ArenaRewards,
			InspectPowerups,
			ReportOverlay,
			LeagueUp,
			CustomGameLevel,
			ArenaEnter,
			DailyLogin,
			scroll,
			BuyArena,
			ClanInvite,
			preGame2v2,
			InspectClan,
			postgame_smacktalk,
			SlideshowArena,
			SpinningWheelClan,
			StarterpackPopup,
			ItemReward,
			RecoverIap,
			TopPlayersHelp,
			LeagueUpInfo,
			LinkDevice,
			banned,
			outfitsPanel,
			maintenance,
			ClanSettings,
			CrateInfo,
			WebView,
			CoolMoments
		}

		public enum PersistantOverlays
		{
			NONE,
			menuBar,
		}

		[Header("Change these when using open scene")]
		public LoadableScene sceneToEnter;
		public LoadSceneMode mode;


		[Header("Change these when using close scene")]
		public LoadableScene sceneToExit;

		[Header("Android overlay logic")]
		public bool CloseOnAndroidBackButton = false;
		public static LoadableScene OverlayToRemove;
		private bool _clone ;
		public bool Clone {
			get { 
				return _clone;  
			}
			// Setting Clone to true removes this button from SceneController.ScrollInfo; setting
			// it back to false does not add it again.
			set { 
				_clone = value;
				if (_clone) {
					//Dont exist in scrollInfo
					SceneController.Instance.ScrollInfo.Remove(this);
				}
			
			}
				
		}

		[Header("Scrolling Change")]
		public float Scroll;
		public float ScrollSpeed;
		public bool IsScrollButton;

		[Header("Background Scroll Target")]
		public Vector3 BackgroundTarget = Vector3.zero;
		//---------------------
		private void Awake()
		{
			// Registration happens only in Awake, so IsScrollButton must already be set in the
			// inspector; a value set afterwards is not seen here.
			if (IsScrollButton)
				SceneController.Instance.RegisterScroll(this);
		}

		//---------------------
		private IEnumerator LoadScenesDelayed()
		{
			yield return null;
			LoadSceneAsync(this.sceneToEnter, true);
		}

		//---------------------
		public void OnDestroy()
		{
			StopAllCoroutines();
		}

		//---------------------
		private void Start()
		{
		}
		
		//---------------------
		private void Update()
		{
			
		}

		//---------------------
		//NOTE: This can be called from the PersistantScene to close it. 
		public void CloseScene()
		{
			if (sceneToExit > 0)
			{
				ChangeScene.UnloadScene(sceneToExit);
			}
			else
			{
				Debug.LogError("CloseScene(): Set sceneIndex : sceneToExit.Count == 0");
			}

		}

		public static void LoadMainMenu()
		{
			//Avoid creating a blank main menu every time we click the button. 
			LoadScene(LoadableScene.mainMenu,false);


		}
        /// <summary>
        /// Scenes believed loaded through these helpers; LoadScene and LoadSceneAsync refuse any
        /// scene already listed, single loads reset the list, and UnloadScene removes from it.
        /// Arena and map loads clear it because they load scenes outside the enum.
        /// </summary>
        private static List<LoadableScene> _addedScenes = new List<LoadableScene>();
		private static bool _loadingAllMenuScenes = false;
		public static void LoadArena(int mapId)
		{
			// Map scenes are named by the id's decimal text, e.g. mapId 12 loads scene "12";
			// ToLower leaves the digits unchanged.
			var map = mapId.ToString().ToLower();
			MapName.LoadArena(map);
		    Loggers.Scene.Debug("Loading map {0}", map);
			SceneManager.LoadScene (map, LoadSceneMode.Single);
		    _addedScenes.Clear();
		}

		//ARENA TEST MODULES //Loaded in addition to arena//
		public static string GetArenaModule(int moduleId)
		{
			return moduleId.ToString();
		}
		public static void LoadModule(string scene)
		{
			MapName.LoadModule(scene);
			// Additive, so a module scene loads on top of the current arena and the added list is
			// left unchanged.
			SceneManager.LoadScene (scene, LoadSceneMode.Additive);
		}

		//SP, Lagacy, dont touch
		public static void LoadMap(int mapId)
		{
			var map = mapId.ToString().ToLower();
			MapName.LoadMap(map);
		    Loggers.Scene.Debug("Loading map {0}", map);
			SceneManager.LoadScene (map, LoadSceneMode.Single);
			_addedScenes.Clear();
		}

		/// <summary>
		/// Overload to quickly add if to remove on Android back button click (backCounts: the back
		/// button closes this overlay).
		/// </summary>
		public static void LoadScene(LoadableScene scene, bool additive, bool backCounts)
		{
			// OverlayToRemove is set even if the load below is refused as a duplicate.
			if (backCounts)
				OverlayToRemove = scene;

			LoadScene(scene,additive);
		}

        public bool LoadSceneAsync(LoadableScene scene, bool additive = false) {
            // The scene is recorded as added as soon as the async load starts, before it finishes,
            // so a second request during loading is refused; false is returned only in that
            // duplicate case.
            if (_addedScenes.Contains(scene)) {
                return false;
            }

            var sceneMode = additive ? LoadSceneMode.Additive : LoadSceneMode.Single;

            Loggers.Scene.Debug("Loading scene async {0}, {1}" ,scene, sceneMode);

            SceneManager.LoadSceneAsync (scene.ToString().ToLower(), sceneMode );

            if (!additive)
                _addedScenes.Clear();
            _addedScenes.Add(scene);

            return true;
        }

        /// <summary>
        /// Loads a scene if it isnt already added.
        /// </summary>
        public static bool LoadScene(LoadableScene scene, bool additive = false)
		{
			// Example: with mainMenu recorded, LoadScene(shop, true) gives [mainMenu, shop]; a
			// later LoadScene(mainMenu) returns false, while LoadScene(leaderboard) resets the
			// list to [leaderboard].
			if (_addedScenes.Contains(scene)) {
				return false;
			}

			LoadSceneMode sceneMode = additive ? LoadSceneMode.Additive : LoadSceneMode.Single;

			Loggers.Scene.Debug("Loading scene {0}, {1}" ,scene, sceneMode);

			SceneManager.LoadScene (scene.ToString().ToLower(), sceneMode );

			if (!additive)
				_addedScenes.Clear();
			_addedScenes.Add(scene);

			return true;

		}

		/// <summary>
		/// Unload the specified scene.
		/// </summary>
		public static void UnloadScene(LoadableScene scene)
		{
			_addedScenes.Remove(scene);
			SceneManager.UnloadScene(scene.ToString().ToLower());
		}

		/// <summary>
		/// Starts the scroll & shows spinner if needed
		/// </summary>
		public void StartScroll()
		{
			//Button does not trigger scroll
			if (!SceneController.Instance.ScrollScene(Scroll)) {
				return;
			}
			LoadScrollScene ();
		}

		public void LoadScrollScene()
		{
			LoadScene (sceneToEnter, true);
		}

		public void LoadScrollSceneIfNeeded(float currentScroll)
		{
			// Matches when Scroll equals the current position rounded up or down, e.g. position
			// 1.4 loads buttons with Scroll 2 or 1; an integer position matches only its own
			// value.
			if (Mathf.Approximately (Mathf.Ceil (currentScroll), Scroll)) {
				LoadScrollScene ();
					return;
			}

			if (Mathf.Approximately (Mathf.Floor (currentScroll), Scroll)) {
				LoadScrollScene ();
			}
		}
	
		//---------------------
		public void OpenScenes()
		{
			if (IsScrollButton) {
				//Scroll to the clicked scene.
				StartScroll();
				return;
			}

			if (sceneToEnter > 0)
			{
				// mainMenu always goes through LoadMainMenu, a single load that ignores mode and
				// the Android back flag.
				bool additive = mode == LoadSceneMode.Additive;
				if (sceneToEnter == LoadableScene.mainMenu) {
					LoadMainMenu();
				}else {
					LoadScene(sceneToEnter, additive, CloseOnAndroidBackButton);
				}



			}
			else
			{
				Debug.LogError("OpenScenes(): Set sceneIndex : sceneToEnter.Count == 0");
			}
		}

        public void OpenNativeAchievementsOverlay()
        {
            GameServicesSingleton.Get().Service().ShowAchievements();
        }
		
	}
	

}
