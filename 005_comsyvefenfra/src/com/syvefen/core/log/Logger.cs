/*
 * Named logger that sends messages to the Unity console, each prefixed with its name and a colon.
 * Every method compares the instance's level field against a fixed LogLevel and writes only when
 * level is less than or equal to it. Trace, Debug and Info use Debug.LogFormat, Warn uses
 * LogWarningFormat and Error uses LogErrorFormat. TraceJson turns its single argument into compact
 * JSON before formatting. The constructors are internal, so instances are made only inside this
 * assembly.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace com.syvefen.core.log {
    [System.Serializable]
    public class Logger {
        [SerializeField]
        private string _name;

        /// <summary>
        /// Threshold for this logger; it is public, so callers can change it after construction,
        /// and it starts at Info when the one-argument constructor is used.
        /// </summary>
        public LogLevel level = LogLevel.Info;

        internal Logger(string name) {
            _name = name;
        }

        internal Logger(string name, LogLevel level) {
            _name = name;
            this.level = level;
        }

        /// <summary>
        /// Shared by TraceJson: properties holding null are left out of the JSON instead of written
        /// as null.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };

        public string GetName() {
            return _name;
        }

        public override string ToString() {
            return _name;
        }

        public void Trace(string format, params object[] parameters) {
            if (level <= LogLevel.Trace) {
                // The name goes into the format string itself, so the parameters still fill the
                // placeholders of the caller's format.
                UnityEngine.Debug.LogFormat(_name + ":" + format, parameters);
            }
        }

        public void TraceJson(string format, object parameter) {
            // The level check comes first, so a skipped trace call never pays for serializing the
            // object.
            if (level <= LogLevel.Trace) {
                UnityEngine.Debug.LogFormat(_name + ":" + format, JsonConvert.SerializeObject(parameter, Formatting.None, Settings));
            }
        }

        public void Debug(string format, params object[] parameters) {
            if (level <= LogLevel.Debug) {
                UnityEngine.Debug.LogFormat(_name + ":" + format, parameters);
            }
        }

        public void Info(string format, params object[] parameters) {
            if (level <= LogLevel.Info) {
                UnityEngine.Debug.LogFormat(_name + ":" + format, parameters);
            }
        }

        public void Warn(string format, params object[] parameters) {
            if (level <= LogLevel.Warn) {
                UnityEngine.Debug.LogWarningFormat(_name + ":" + format, parameters);
            }
        }

        public void Error(string format, params object[] parameters) {
            if (level <= LogLevel.Error) {
                UnityEngine.Debug.LogErrorFormat(_name + ":" + format, parameters);
            }
        }
    }
}
