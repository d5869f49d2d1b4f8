/*
 * Downloads a fixed set of five JSON configuration files for the current server config version,
 * checks each one, writes the valid ones into the persistent "config" folder, and then reloads the
 * loading scene. Start wipes and recreates that folder, and Get starts one web request per file
 * along with a FetchFile coroutine for it. Each coroutine records the file's outcome in the shared
 * _stateMap, keyed by the file name with ".json" added. Update reads that map every frame to drive
 * the progress bar and text. Once no entry is InProgress, it reports success or the first error
 * found, writes the downloaded-version file on full success, and schedules RestartApp two seconds
 * later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using UnityEngine.UI;

using com.syvefen.core.log;

using com.syvefen.fra.config;
using com.syvefen.fra.utils;
using Newtonsoft.Json;

namespace com.syvefen.fra.scenes
{
    public class ConfigUpdate : BaseScene
    {
        /// <summary>
        /// Outcome of one file download. InProgress is the only pending value and Success the only
        /// good one. Update reports any other value as an error.
        /// </summary>
        public enum ConfigFileState
        {
            None = 0,
            InProgress,
            Timeout,
            NetworkError,
            ParseError,
            InvalidFile,
            WriteError,
            Success,
            StatusError,
        }

        [SerializeField]
        private string _configUrl = "https://config-prod.example";
        public Image ProgressBarImage;
        public Text ProgressText;
        public Text StatusText;

        // State
        private bool _done;
        /// <summary>
        /// Read from ApplicationConfig in Awake. It becomes the URL segment between the base URL
        /// and the file name, and it is written to the downloaded-version file after a full
        /// success.
        /// </summary>
        private string _serverConfigVersion;
        /// <summary>
        /// Entries are added by Get and overwritten by FetchFile, so the entry count equals the
        /// number of requests started. Awake must create it before Start calls FetchFiles.
        /// </summary>
        private Dictionary<string, ConfigFileState> _stateMap;

        protected override void Awake()
        {
            base.Awake();
            _serverConfigVersion = ApplicationConfig.Instance.ServerConfigVersion;
            _stateMap = new Dictionary<string, ConfigFileState>();
        }

        protected override void Start()
        {
            base.Start();
            FetchFiles();
        }

        /// <summary>
        /// Deletes the whole config folder recursively, including any earlier downloads. A failure
        /// is only logged and does not stop FetchFiles from going on.
        /// </summary>
        public static void DeleteDownloadedFiles()
        {
            string writeFolderPath = Application.persistentDataPath + "/config/";
            try
            {
                if (new DirectoryInfo(writeFolderPath).Exists)
                    Directory.Delete(writeFolderPath, true);
            }
            catch (Exception)
            {
                Debug.LogError("ConfigUpdate: Failed to delete downloaded files");
            }
        }

        public void FetchFiles()
        {
            string writeFolderPath = Application.persistentDataPath + "/config/";

            Loggers.Config.Debug("ConfigUpdate starting fetch. V: {0}", _serverConfigVersion);
            Loggers.Config.Debug("ConfigUpdate Directory: {0}", writeFolderPath);

            // Wipe the downloaded files
            DeleteDownloadedFiles();

            // Create a download directory
            try
            {
                // If the folder cannot be created, no request is started and the state map stays
                // empty.
                Directory.CreateDirectory(writeFolderPath);
            }
            catch (Exception)
            {
                return;
            }

            // Each Get records its file as InProgress before returning. All five entries therefore
            // exist before the first Update counts them.
            Get<StoreConfiguration>(StoreConfiguration.Path);
            Get<PowerupConfiguration>(PowerupConfiguration.Path);
            Get<AwardConfiguration>(AwardConfiguration.Path);
            Get<MapConfiguration>(MapConfiguration.Path);
            Get<PlayerIconConfiguration>(PlayerIconConfiguration.Path);
            ProgressBarImage.fillAmount = 0.05f;
        }

        // Start request and record step for tracking
        public WWW Get<T>(string path) where T : ConfigFile
        {
            // A Path value such as "maps" becomes "maps.json", so the request goes to base URL +
            // "/" + version + "/maps.json" and the state key is "maps.json".
            path += ".json";

            Loggers.NetworkSocial.Trace("WWW W: {0}", path);
            // The file is recorded as pending before the request is created, so the progress count
            // includes it at once.
            SetState(path, ConfigFileState.InProgress);

            var url = _configUrl + "/" + _serverConfigVersion
                                 + "/" + path;
            Loggers.Config.Trace("Fetching: {0}", url);
            WWW www = new WWW(url);
            StartCoroutine(FetchFile<T>(www, path));
            return www;
        }

        // Handle finished request and start parse
        private IEnumerator FetchFile<T>(WWW www, string path) where T : ConfigFile
        {
            // Yielding the WWW object suspends the coroutine until the request has finished.
            yield return www;

            // Deal with network errors
            if (!string.IsNullOrEmpty(www.error))
            {
                SetState(path, ConfigFileState.NetworkError);
                yield break;
            }

            // Validate request status
            bool statusOk = false;
            // The status header name is matched without regard to case, and any value containing
            // "200" passes. If there are no headers or no status header, the result is StatusError
            // even when a body arrived.
            if (www.responseHeaders.Count > 0)
            {
                foreach (KeyValuePair<string, string> entry in www.responseHeaders)
                {
                    if (entry.Key.ToLower().Equals("status"))
                    {
                        if (entry.Value.Contains("200"))
                            statusOk = true;
                    }
                }
            }
            if (!statusOk)
            {
                SetState(path, ConfigFileState.StatusError);
                yield break;
            }

            Loggers.NetworkSocial.Trace("Received config response from {0}", path);

            // Validate by parsing
            ConfigFile file;
            try
            {
                // Any JsonException thrown while deserializing, including a structure that does
                // not match the config type, is recorded as a parse error.
                file = (ConfigFile)JsonConvert.DeserializeObject<T>(www.text);
            } 
            catch (JsonException)
            {
                SetState(path, ConfigFileState.ParseError);
                yield break;
            }
            // A JSON null deserializes to null, so it is treated the same as a file whose IsValid
            // returns false.
            if (file != null && file.IsValid())
            {
                // Write the file if it appears valid
                try
                {
                    // The response text is stored as received, not re-serialized from the parsed
                    // object.
                    File.WriteAllText(Config.GetWritePath(path), www.text);
                    SetState(path, ConfigFileState.Success);
                }
                catch (Exception)
                {
                    SetState(path, ConfigFileState.WriteError);
                }
            }
            else
            {
                SetState(path, ConfigFileState.InvalidFile);
            }
        }

        /// <summary>
        /// The last state set for a path replaces any earlier one.
        /// </summary>
        private void SetState(string path, ConfigFileState state)
        {
            _stateMap[path] = state;
            Loggers.Config.Trace("Config update File: {0}, State: {1}", path, state);
        }

        private void Update()
        {
            var inProgress = 0;
            var success = 0;
            foreach (var pair in _stateMap)
            {
                if (pair.Value == ConfigFileState.InProgress) inProgress++;
                if (pair.Value == ConfigFileState.Success) success++;
            }
            // Example: 5 entries with 2 still in progress gives a fill amount of 3/5 = 0.6 and the
            // text "3/5".
            ProgressBarImage.fillAmount = (float)(_stateMap.Count - inProgress) / (float)_stateMap.Count;
            ProgressText.text = (_stateMap.Count - inProgress) + "/" + _stateMap.Count;

            // _done ensures the result is shown and the restart scheduled only once, even though
            // Update keeps running.
            if (!_done)
            {
                if (inProgress == 0)
                {
                    _done = true;
                    // Success requires every entry to be Success. The count check keeps an empty
                    // map from counting as success.
                    if (_stateMap.Count > 0 && success == _stateMap.Count)
                    {
                        StatusText.text = "Success";
                        WriteDownloadedVersionFile();
                    }
                    else
                    {
                        // WriteError is shown only if no error value is found. Otherwise the first
                        // entry in enumeration order that is neither pending nor successful is
                        // reported.
                        var error = ConfigFileState.WriteError;
                        foreach (var pair in _stateMap)
                        {
                            if (pair.Value != ConfigFileState.InProgress &&
                                pair.Value != ConfigFileState.Success)
                            {
                                error = pair.Value;
                                break;
                            }
                        }
                        StatusText.text = "Error: " + error;
                    }
                    // Invoke looks the method up by name, so renaming RestartApp breaks this call
                    // without a compile error.
                    Invoke("RestartApp", 2);
                }
            }
        }

        /// <summary>
        /// Called only when all files succeeded. It records which server config version the
        /// downloaded files belong to.
        /// </summary>
        private void WriteDownloadedVersionFile()
        {
            var downloadedVersion = new DownloadedVersion(_serverConfigVersion);
            var json = JsonConvert.SerializeObject(downloadedVersion);
            File.WriteAllText(Config.GetPath(ConfigFileLocation.Downloaded, DownloadedVersion.Path), json);
        }

        private void RestartApp()
        {
            ChangeScene.LoadScene(ChangeScene.LoadableScene.loadingAssets, false);
        }
    }
}
