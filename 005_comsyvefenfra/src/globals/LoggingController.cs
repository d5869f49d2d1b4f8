/*
 * Applies logger levels set in the Inspector to the static loggers, in the editor too. It gathers
 * every Logger exposed as a static property of Loggers and copies the level from each configured
 * entry whose name matches. It then replaces the list with the full set, so every logger shows,
 * and warns for any set below Info.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using com.syvefen.core.log;
using Loggers = com.syvefen.core.log.Loggers;
using Logger = com.syvefen.core.log.Logger;

namespace com.syvefen.fra.globals {
  [ExecuteInEditMode]
  public class LoggingController : MonoBehaviour {

    [SerializeField]
    public List<Logger> loggers;

    void Awake() {
      var ls = new List<Logger>();

      var properties = typeof(Loggers).GetProperties();
      foreach (var prop in properties) {
        ls.Add((Logger) prop.GetValue(null, null));
      }
      foreach (var aLogger in this.loggers) {
        foreach (var anotherLogger in ls) {
          if (aLogger.GetName().Equals(anotherLogger.GetName())) {
            if (anotherLogger.level != aLogger.level) {
              Loggers.System.Trace("Changing level for {0}", aLogger);
            } 
            anotherLogger.level = aLogger.level;
          }
        }
      }
      this.loggers = ls;

      foreach (var logger in this.loggers) {
        if (logger.level < LogLevel.Info) {
          Debug.LogWarningFormat("Log:WARNING: Logger {0} has low log level: {1}. DO NOT UPLOAD", logger.GetName(), logger.level);
        }
      }
    }
  }
}
