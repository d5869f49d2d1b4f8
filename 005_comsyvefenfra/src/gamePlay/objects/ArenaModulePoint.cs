/*
 * Marks a slot along the arena where a module scene is placed, kept in a static list sorted by x.
 * Each frame, a point without a scene asks ArenaModule.CreateArena for one. On the next frame it
 * loads that scene and remembers the name, which IsModuleReady matches against the loaded module.
 */
using UnityEngine;
using System.Collections.Generic;
using com.syvefen.fra.model;
using com.syvefen.core.log;
using com.syvefen.fra.utils;

using com.syvefen.fra.powerups;

namespace com.syvefen.fra.gamePlay.objects {
	public class ArenaModulePoint : MonoBehaviour, System.IComparable<ArenaModulePoint>

	{
		public static List<ArenaModulePoint> ArenaPoints = new List<ArenaModulePoint>();
		public string ModuleScene 
		{
			get;
			set;
		}
		string _moduleScene = string.Empty;
		public void Awake() {
			ArenaPoints.Add(this);
			ArenaPoints.Sort();
		}
		
		public void Start () 
		{
			
		}
		
		void OnDestroy() {
			ArenaPoints.Remove(this);
		}
		
		public void Update () 
		{
			UpdateModuleScene();
		}
		
		void UpdateModuleScene()
		{
			// ModuleScene is cleared after loading, so _moduleScene alone records the loaded scene
			// and the load runs once.
			if(!string.IsNullOrEmpty(ModuleScene) && string.IsNullOrEmpty(_moduleScene)) {
				ChangeScene.LoadModule(ModuleScene);
				_moduleScene = ModuleScene;
				ModuleScene = string.Empty;
			}
			
			if(string.IsNullOrEmpty(ModuleScene) && string.IsNullOrEmpty(_moduleScene)) {
				// An empty result leaves both fields empty, so the point asks again on later
				// frames.
				ModuleScene = ArenaModule.CreateArena();
			}
		}
		
		public bool IsModuleReady(string id)
		{
			if(string.IsNullOrEmpty(_moduleScene)) 
				return false;
			
			if(_moduleScene == id)
				return true;
			
			return false;
		}

		public int CompareTo(ArenaModulePoint other) {

			Vector3 pos = transform.position;
			// Only x is compared, so points at equal x end up in no fixed order.
			return pos.x.CompareTo(other.transform.position.x);
		}
		
	}
}
