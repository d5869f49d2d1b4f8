/*
 * Gathers the data of one loaded map scene and writes it back to the map configuration. Init reads
 * the start and goal x positions and every power-up Box in that scene. It then loads the config
 * entry whose key is the scene name parsed as an integer, and ApplyData overwrites that entry's
 * boxes, start, goal and theme with the scene's values. _data is the entry object held by
 * Config.Instance.MapConfig, so the name and min-build handlers change the in-memory config
 * directly. OnExport writes the whole configuration to JSON.
 */
using System;
using System.Collections.Generic;
using com.syvefen.fra.config;
using com.syvefen.fra.gamePlay.objects;
using com.syvefen.fra.map;

using UnityEngine;
using UnityEngine.SceneManagement;

namespace com.syvefen.fra.utils
{
	[ExecuteInEditMode]
	public class MapInfo {
		public float _startX;
		public float _goalX;
		public string Name { get; set; }
		public string ID { get; set; }
		public string Theme {get; set; }

		public String MinBuild 
		{ 
			get { return _data.minBuild.ToString(); }
		}

		/// <summary>
		/// Box positions sorted by x, then by y when x is equal. ApplyData stores them in
		/// _data.boxes under keys 0, 1, 2 and so on, in this order.
		/// </summary>
		public List<Vector3> _boxes = new List<Vector3>();

		/// <summary>
		/// Stays -1 until a numeric scene name or ID is parsed. OnExport refuses any id of 0 or
		/// below.
		/// </summary>
		private int _id = -1;
		private MapConfiguration.MapData _data;
		private Scene scene;
		private bool _dirty = false;

		public MapInfo(Scene scene)
		{
			this.scene = scene;
		}

		//------------------------------
		// Static parts
		//------------------------------
		public static MapConfiguration.MapData FindMapData(string name = null)
		{
			MapConfiguration mapConfiguration = Config.Instance.MapConfig;
			if (mapConfiguration.maps != null)
			{
				int mapId;
				// A null or non-numeric name fails the parse and returns null. An id missing from
				// maps also returns null.
				if (int.TryParse(name, out mapId))
				{
					MapConfiguration.MapData data;
					if (mapConfiguration.maps.TryGetValue(mapId, out data))
						return data;
				}
			}
			return null;
		}


		private void FindPUBoxes()
		{
			_boxes.Clear();

			foreach (Box powerupBox in GameObject.FindObjectsOfType<Box>())
			{
				// FindObjectsOfType searches all loaded scenes, so only boxes belonging to this
				// MapInfo's scene are kept.
				if (powerupBox.gameObject.scene == scene)
					_boxes.Add(powerupBox.transform.position);
			}

			_boxes.Sort((a, b) => a.x == b.x ? a.y.CompareTo(b.y) : a.x.CompareTo(b.x));
		}

		private float FindStartLocation()
		{
			StartLocation[] objects = GameObject.FindObjectsOfType<StartLocation>();
			for (int i = 0; i<objects.Length;++i)
			{
				if (objects[i].gameObject.scene == scene)
					return objects[i].transform.position.x;
			}
			// With no StartLocation in this scene the start is 0. The goal also defaults to 0, and
			// FindTheme returns -1 when it finds no MapTheme.
			return 0.0f;
		}

		private float FindGoalLocation()
		{
			GoalLocation[] objects = GameObject.FindObjectsOfType<GoalLocation>();
			for (int i = 0; i<objects.Length;++i)
			{
				if (objects[i].gameObject.scene == scene)
					return objects[i].transform.position.x;
			}
			return 0.0f;

		}

		private int FindTheme()
		{
			MapTheme[] objects = GameObject.FindObjectsOfType<MapTheme>();
			for (int i = 0; i < objects.Length; ++i)
			{
				if (objects[i].gameObject.scene == scene)
					return (int) objects[i].theme;
			}
			return -1;
		}


		public void Init()
		{
			// get the information from the maps.
			_startX = FindStartLocation();
			_goalX = FindGoalLocation();
			FindPUBoxes();
			// Runs last because ApplyData copies the start, goal and boxes found above into the
			// config entry.
			LoadCurrentSceneMapData();
		}

		private void CheckMapData(com.syvefen.fra.config.MapConfiguration.MapData data)
		{
		}


		private void LoadCurrentSceneMapData()
		{
			bool isfound = false;

			for (int i = 0; i < SceneManager.sceneCount; ++i)
			{
				MapConfiguration.MapData mapData = FindMapData(scene.name);
				if (mapData != null)
				{
					isfound =true;
					CheckMapData(mapData);
					_data = mapData;
					int mapId;
					if (int.TryParse(scene.name, out mapId))
					{
						_id = mapId;
						// Theme reflects the theme stored in config. ApplyData then replaces
						// _data.theme with the scene's MapTheme, and Theme is only refreshed again
						// in OnExport.
						Theme = ((Theme)_data.theme).ToString();
					}
					else
					{
						Debug.Log("Dirty: Parse MapName Failed..");
						SetDirty(true);
					}
					ApplyData();
				}
			}
			
			if (!isfound)
			{
				Debug.Log("Map not found!");
				SetDirty(true);
			}
		}

		private void SetDirty(bool dirty)
		{
			_dirty = dirty;
		}
		public bool GetDirty(){
			return _dirty;
		}

		//------------------------------
		// Events
		//------------------------------
		public void OnIDChange(string input)
		{
			if (string.IsNullOrEmpty(input))
				return;

			// TryParse writes straight into _id, so a non-numeric input leaves _id at 0 and export
			// is refused.
			if (Int32.TryParse(input, out _id))
				GetData(_id);
			else
				Debug.Log("could not int parse " + input);
		}

		private void GetData(int id)
		{
			com.syvefen.fra.config.MapConfiguration mapConfiguration = com.syvefen.fra.config.Config.Instance.MapConfig;
			com.syvefen.fra.config.MapConfiguration.MapData mapData;

			if (mapConfiguration.maps.TryGetValue(id, out mapData))
			{
				_data = mapData;
				_id = id;
			}
			else
			{
				// An id with no config entry gets a fresh MapData, which OnExport later adds to
				// maps under that id.
				_data = new com.syvefen.fra.config.MapConfiguration.MapData();
				Name = String.Empty;
			}

			ApplyData();
		}

		private void ApplyData()
		{
			if (_data != null)
			{
				Name = _data.title;
				ID = _id.ToString();
				if (_data.boxes == null)
				{
					_data.boxes = new System.Collections.Generic.Dictionary<int, MapConfiguration.BoxData>();
				}

				// The stored boxes are replaced, not merged, with the scene's current boxes.
				_data.boxes.Clear();
				for (int ui = 0; ui < _boxes.Count; ++ui)
				{
					MapConfiguration.BoxData boxData = new MapConfiguration.BoxData();
					boxData.x = _boxes[ui].x;
					boxData.y = _boxes[ui].y;
					_data.boxes.Add(ui, boxData);
				}

				_data.start = _startX;
				_data.goal = _goalX;
				_data.theme = FindTheme();

				// Set the minimum build version to the current build version, the
				// on export button still needs to be clicked to save.
				if (_data.minBuild == int.MaxValue)
				{
					_data.minBuild = ApplicationConfig.Instance.GetMinBuild();
				}
			}
		}

		public void OnMapNameChange(string input)
		{
			if (_data != null)
			{
				_data.title = input;
			}
			else
			{
				Debug.LogError("DATA NOT FOUND");
				return;
			}
		}

		public void OnExport()
		{
			if (_id <= 0)
			{
				Debug.LogError("INVALID MAP ID");
				return;
			}

			if (_data == null)
			{
				Debug.LogError("EXPORT  :DATA NOT FOUND");
				return;
			}

			if (string.IsNullOrEmpty(_data.title))
			{
				Debug.LogError("EXPORT : TITLE NOT FOUND");
				return;
			}

			com.syvefen.fra.config.MapConfiguration mapConfiguration = com.syvefen.fra.config.Config.Instance.MapConfig;
			com.syvefen.fra.config.MapConfiguration.MapData data;
			// An id already present keeps its stored entry; _data is added only for a new id.
			if (!mapConfiguration.maps.TryGetValue(_id, out data))
				mapConfiguration.maps.Add(_id, _data);
			Theme = ((Theme)_data.theme).ToString();

			//commit to config
			string filePath = "Assets/Resources/config/mapConfig.json";
			// Writes the entire map configuration, not just this map, and logs the string
			// WriteJson returns.
			string backup = Config.WriteJson(mapConfiguration, filePath);
			SetDirty(false);
			Debug.Log(backup);
		}

		public void SetMinBuild(string minBuildString)
		{
			int minBuildInt;
			// Non-numeric input is ignored. A loaded _data is required here, and the MinBuild
			// getter also reads it.
			if (int.TryParse(minBuildString, out minBuildInt))
			{
				_data.minBuild = minBuildInt;
			}
		}
	}
}
