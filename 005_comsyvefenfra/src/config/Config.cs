/*
 * Loads the five game configuration documents and prepares them in a fixed order. The documents
 * come from JSON under the persistent data folder when every expected downloaded file exists, and
 * from packaged resources otherwise. The constructor deserializes each document through ReadJson
 * and GetText. Only if all of them pass CheckIntegrity does it run their Init steps, which feed
 * powerup products into the store and powerup data into award challenges. The static flags
 * ConfigReadComplete and CorruptConfigFiles report the outcome, and Reload rebuilds the instance.
 */
using com.syvefen.core.log;
using com.syvefen.fra.utils;
using Newtonsoft.Json;
using System.IO;
using UnityEngine;

namespace com.syvefen.fra.config
{
	public class Config
	{
		private static Config _instance;
		public StoreConfiguration StoreConfig { get; private set; }
		public PowerupConfiguration PowerupConfig { get; private set; }
		public AwardConfiguration AwardConfig { get; private set; }
		public MapConfiguration MapConfig { get; private set; }
		public PlayerIconConfiguration IconConfig { get; private set; }
		public string CurrentVersion{ get; private set; }
		public static bool ConfigReadComplete;
		public static bool CorruptConfigFiles = false;

		private ConfigFileLocation _location;

		private Config( )
		{
			ConfigReadComplete = false;
			
			// All six downloaded files must exist before the downloaded set is used, so a partial
			// download falls back entirely to the packaged files rather than mixing the two
			// sources.
			_location = HasDownloadedFiles( ) ? ConfigFileLocation.Downloaded : ConfigFileLocation.Package;
			
			Loggers.Config.Info( "Config.Init with {0} files", _location );

			StoreConfig = ReadJson<StoreConfiguration>( _location, StoreConfiguration.Path );
			PowerupConfig = ReadJson<PowerupConfiguration>( _location, PowerupConfiguration.Path );
			AwardConfig = ReadJson<AwardConfiguration>( _location, AwardConfiguration.Path );
			MapConfig = ReadJson<MapConfiguration>( _location, MapConfiguration.Path );
			IconConfig = ReadJson<PlayerIconConfiguration>( _location, PlayerIconConfiguration.Path );

			// The && chain stops at the first document that is null or invalid, and then no Init
			// call runs at all.
			if ( CheckIntegrity( StoreConfig ) && CheckIntegrity( PowerupConfig ) && CheckIntegrity( AwardConfig ) &&
			    CheckIntegrity( MapConfig ) && CheckIntegrity( IconConfig ) )
			{
				StoreConfig.Init( );
				PowerupConfig.Init( );
				// StoreConfig.Init must come first, because its Process step retypes every product
				// then in All as an accessory; powerup products added afterwards keep their
				// POWERUP type.
				PowerupConfig.InitStore( StoreConfig );
				AwardConfig.Init( );
				AwardConfig.GenerateDailyChallengesForPowerUps( PowerupConfig.powerups );
				MapConfig.Init( );
				IconConfig.Init( );

				if ( _location == ConfigFileLocation.Package )
				{
					CurrentVersion = ApplicationConfig.LocalConfigVersion;
				}
				else
				{
					CurrentVersion = ReadJson<DownloadedVersion>( _location, DownloadedVersion.Path ).downloadedVersion;
				}
				CorruptConfigFiles = false;
			}
			else
			{
				CorruptConfigFiles = true;
				// The documents stay as deserialized, possibly null and never initialized, and a
				// version of "0" marks the failed load.
				CurrentVersion = "0";	
			}
			
			Loggers.Config.Debug( "Config.Init done. version {0}", CurrentVersion );
			ConfigReadComplete = true;
		}
		
		private static object _creationLock = new object();
		public static Config Instance
		{
			get
			{
				// The outer test skips the lock once an instance exists, and the inner test stops
				// two callers that both saw null from each building a Config.
				if( _instance == null )
				{
					lock( _creationLock )
					{
						if( _instance == null )
						{
							_instance = new Config( );
						}
					}
				}

				return _instance;
			}
		
		}

		public static void Reload()
		{
			if (_instance == null)
			{
				Loggers.Config.Info( "Config loading." );
			}
			else
			{
				Loggers.Config.Info( "Config reloading." );
			}

			lock( _creationLock )
			{
				// There is no null check here, so each call rereads every file and replaces the
				// instance, while code holding the old reference keeps the old data.
				_instance = new Config( );
			}
		}

		private bool CheckIntegrity( ConfigFile configFile )
		{
			if( configFile != null && configFile.IsValid( ) )
			{
				return true;
			}

			return false;
		}

		private static bool HasDownloadedFiles( )
		{
			return FileExists( GetPath( ConfigFileLocation.Downloaded, StoreConfiguration.Path ) ) &&
				FileExists( GetPath( ConfigFileLocation.Downloaded, PowerupConfiguration.Path ) ) &&
				FileExists( GetPath( ConfigFileLocation.Downloaded, MapConfiguration.Path ) ) &&
				FileExists( GetPath( ConfigFileLocation.Downloaded, PlayerIconConfiguration.Path ) ) &&
				FileExists( GetPath( ConfigFileLocation.Downloaded, DownloadedVersion.Path ) ) &&
				FileExists( GetPath( ConfigFileLocation.Downloaded, AwardConfiguration.Path ) );
		}

		private static bool FileExists( string path )
		{
			FileInfo file = new FileInfo( path );
			return file.Exists;
		}

		private static T ReadJson<T>( ConfigFileLocation fileLocation, string filename )
		{
			string json = GetText( fileLocation, filename );
			return JsonConvert.DeserializeObject<T>( json );
		}

		public static string WriteJson<T>( T file, string path )
		{
			// FileMode.Create truncates any existing file, so the new JSON replaces it; the same
			// text is returned to the caller.
			string json = JsonConvert.SerializeObject( file, Formatting.Indented );
			using ( FileStream fs = new FileStream( path, FileMode.Create ) )
			{
				using ( StreamWriter writer = new StreamWriter( fs ) )
				{
					writer.Write( json );
				}
			}

			Debug.Log( "SAVING JSON " + path );

			return json;
		}

		private static string GetText( ConfigFileLocation fileLocation, string filename )
		{
			string path = GetPath( fileLocation, filename );
			if ( fileLocation == ConfigFileLocation.Package )
			{
				return Resources.Load<TextAsset>( path ).text;					
			}
			
			return File.ReadAllText(path);
		}
		
		public static string GetPath( ConfigFileLocation fileLocation, string filename )
		{
			if( fileLocation == ConfigFileLocation.Package )
			{
                // Resources paths take no extension, while the downloaded path below appends
                // .json.
                return "config/" + filename;
			}
			
			return Application.persistentDataPath + "/config/" + filename + ".json";
		}

		public static string GetWritePath(string filename)
		{
			return Application.persistentDataPath + "/config/" + filename;
		}
	}
}
