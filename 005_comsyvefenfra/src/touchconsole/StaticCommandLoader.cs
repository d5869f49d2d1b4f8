/*
 * Registers both console commands once at startup, then removes itself.
 */
using Opencoding.CommandHandlerSystem;
using com.syvefen.core.log;
using UnityEngine;

namespace com.syvefen.fra.touchconsole {
    public class StaticCommandLoader : MonoBehaviour {

        void Awake() {
            CommandHandlers.RegisterCommandHandler<string, LogLevel>(LogLevelCommand.ChangeLogLevel);
            CommandHandlers.RegisterCommandHandler<string>(ChangeQualityCommand.ChangeQualitySettings);
            
            // Destroy(this) removes only this component, and the GameObject stays.
            Destroy(this);
        }
    }

}
