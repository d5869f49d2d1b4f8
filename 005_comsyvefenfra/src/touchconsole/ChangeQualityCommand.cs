/*
 * Console command that switches Unity's quality level by name, with Autocomplete offering the
 * configured level names.
 */
using System.Collections.Generic;
using Opencoding.CommandHandlerSystem;
using com.syvefen.core.log;
using UnityEngine;

namespace com.syvefen.fra.touchconsole {
    public class ChangeQualityCommand {

        [CommandHandlerAttribute]
        public static void ChangeQualitySettings(
            [Autocomplete(typeof(ChangeQualityCommand), "Autocomplete")] string qualityLevel) {
            for (int i = 0; i < QualitySettings.names.Length; i++) {
                string name = QualitySettings.names[i];
                // The match is exact and case-sensitive, and the first matching index wins. An
                // unknown name changes nothing and logs nothing.
                if (name.Equals(qualityLevel)) {
                    QualitySettings.SetQualityLevel(i);
                    Loggers.System.Info("Quality level: {0}", name);
                    break;
                }
            }
        }

        public static IEnumerable<string> Autocomplete() {
            return QualitySettings.names;
        }
    }
}
