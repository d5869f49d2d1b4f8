/*
 * Lazily created singleton for app-wide settings; its constructor keeps the screen awake and caps
 * the frame rate at 30, and SetServerVersion can lower the minimum build that GetMinBuild reports.
 */
namespace com.syvefen.fra.utils
{
	using System;
	using com.syvefen.fra.config;
	using UnityEngine;

	//-----------------------------------------------------
	public class ApplicationConfig 
	{
	    public const string LocalConfigVersion = "1.7.0";

		private int _minBuild = 93;
	    private int _serverVersion = 0;
		private bool _applyJSONToPowerups = true;
		
		//-----------------------------------------------------
		private ApplicationConfig ()
		{
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			Application.targetFrameRate = 30;
		}

		private static ApplicationConfig _singleton;
		public static ApplicationConfig Instance
		{
			get
			{ 
				if (_singleton == null)
					_singleton = new ApplicationConfig();
				
				return _singleton;
			}
		}

	    public string ServerConfigVersion { get; set; }
	    public bool Bot;

	    public void SetServerVersion(int serverVersion) {
	        // Records the version and calls Config.Reload only when it is below the minimum and
	        // differs from the stored one; with minimum 93, reporting 90 reloads once, while 90
	        // again or 100 does nothing.
	        if (serverVersion < _minBuild && _serverVersion != serverVersion) {
	            _serverVersion = serverVersion;
	            Config.Reload();
	        }
	            
        }

        public int GetMinBuild() {
	        if (_serverVersion > 0) {
	            return Math.Min(_serverVersion, _minBuild);
	        }

	        return _minBuild;
	    }

		public bool ApplyJSONToPowerups()
		{
			if (!_applyJSONToPowerups)
			{	
				Debug.LogWarning("Powerup JSON Data disabled  ApplicationConfig::_applyJSONToPowerups");
			}
			
			return _applyJSONToPowerups;
		}
	}
}
