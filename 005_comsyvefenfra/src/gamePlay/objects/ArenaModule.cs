/*
 * Hands out level scene names from the stored arena set, one per request, and positions each
 * loaded module at the slot that asked for its scene. ArenaModulePoint calls CreateArena to claim
 * a scene name. The loaded module's Awake then finds the point whose loaded scene matches its own
 * and takes that point's x position. The static counter and flag are shared by all modules and
 * reset when any module is destroyed.
 */
using UnityEngine;
using System.Linq;
using com.syvefen.fra.model;
using com.syvefen.core.log;

using com.syvefen.fra.powerups;

namespace com.syvefen.fra.gamePlay.objects {
	public class ArenaModule : MonoBehaviour

	{
		public static int NumAdded = 0;
		public string ModuleScene {
			get;
			set;
		}
		static bool _scenesLoaded = false;
		public static void LoadScenes() {

			if(_scenesLoaded) {
				return;
			}
			
			_scenesLoaded = true;
			
		}
		
		static bool _hasLoadedExtras = false;
		public GameObject[] LoadOncePerTheme;
		public void Awake() {
			
			ModuleScene = gameObject.scene.name;
			
			UpdateConnection();
			
			// The static flag limits these extras to one instantiation across all modules until a
			// module is destroyed.
			if(!_hasLoadedExtras && LoadOncePerTheme != null && LoadOncePerTheme.Length > 0) {
				
				for(int i = 0; i < LoadOncePerTheme.Length; i++) {
					GameObject go = (GameObject)GameObject.Instantiate(LoadOncePerTheme[i]);
					go.transform.SetParent(this.transform);
				}
				
				_hasLoadedExtras = true;
			}
			
		}
		
		void OnDestroy() {
			// Resetting here makes the next CreateArena call start again from the first entry of
			// the set.
			NumAdded = 0;
			_hasLoadedExtras = false;
		}
		
		public static string CreateArena()
		{
			string levelToLoad = string.Empty;
			if(GameController.Instance == null)
				return levelToLoad;

			if(!GameController.Instance.IsRandomSeedAvailable())
				return levelToLoad;

			// Once every entry has been handed out, each further call returns an empty string.
			// Example: a set of three yields entries 0, 1 and 2, then empty.
			if(NumAdded >= Storage.Instance.ArenaState.ArenaSet.Count)
				return levelToLoad;

			{
				levelToLoad = Storage.Instance.ArenaState.ArenaSet[NumAdded];
				NumAdded ++;
			}
			
			
			return levelToLoad;
			
		}

		public void Start () 
		{
			
		}
		
		public void Update () 
		{
			
		}
		
		void UpdateEditor()
		{
			
		}
		
		void UpdateConnection()
		{
			for(int i = 0; i < ArenaModulePoint.ArenaPoints.Count; i++)
			{
				ArenaModulePoint p = ArenaModulePoint.ArenaPoints[i];
				if(p.IsModuleReady(ModuleScene))
				{
					// Only the point's x is used; y and z are set to zero.
					Vector3 pos = new Vector3(p.transform.position.x, 0, 0);
					transform.position = pos;
					// Both shared lists are re-sorted by x after the module moves, so they stay in
					// left-to-right order.
					ArenaModulePoint.ArenaPoints.Sort();
					Checkpoint.Checkpoints.Sort();
				}
			}
		}

	}
}
