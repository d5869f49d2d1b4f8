/*
 * Console command that sets the level of one logger, or of every logger when given Root. It finds
 * the loggers by reading the public properties of Loggers through reflection.
 */
using System.Collections.Generic;
using System.Reflection;
using Opencoding.CommandHandlerSystem;
using com.syvefen.core.log;
using UnityEngine;
using Logger = com.syvefen.core.log.Logger;

namespace com.syvefen.fra.touchconsole {
    public class LogLevelCommand {

        [CommandHandler(Description = "Change the level of a logger.")]
        public static void ChangeLogLevel(
            [Autocomplete(typeof(LogLevelCommand), "Autocomplete")] string loggerName,
            LogLevel level) {
            PropertyInfo[] loggers = typeof(Loggers).GetProperties();

            foreach (PropertyInfo pi in loggers) {
                // Passing a null target to GetValue reads static properties, and each value is
                // cast to Logger.
                var logger = (Logger)pi.GetValue(null, null);
                if (loggerName.Equals("Root") || logger.GetName().Equals(loggerName)) {
                    logger.level = level;
                }
            }

            // This message is written whether or not any logger matched.
            Debug.LogFormat("Set level of {0} to {1}", loggerName, level);
        }

        public static IEnumerable<string> Autocomplete() {
            PropertyInfo[] loggers = typeof(Loggers).GetProperties();

            string[] names = new string[loggers.Length + 1];
            // Root comes first, followed by each property name in reflection order.
            names[0] = "Root";

            for (int i = 1; i < names.Length; i++) {
                names[i] = loggers[i - 1].Name;
            }

            return names;
        }

    }
}
