/*
 * Fixed set of named Logger instances, one per area, exposed as static properties. The static
 * constructor creates all of them with the one-argument Logger constructor, so each starts at the
 * Info threshold. The setters are private, so other code cannot replace a logger, but it can still
 * change a logger's public level field. The private constructor keeps the class from being
 * instantiated.
 */
namespace com.syvefen.core.log {
    public class Loggers {
        public static Logger System { get; private set; }
        public static Logger NetworkSocial { get; private set; }
        public static Logger NetworkGame { get; private set; }
        public static Logger NetworkParty { get; private set; }
        public static Logger NetworkUdp { get; private set; }
        public static Logger Game { get; private set; }
        public static Logger Player { get; private set; }
        public static Logger Party { get; private set; }
        public static Logger Config { get; private set; }
        public static Logger Notification { get; private set; }
        public static Logger Scene { get; private set; }
        public static Logger GameServices { get; private set; }
        public static Logger Animation { get; private set; }
        public static Logger Sound { get; private set; }
        public static Logger Clan { get; private set; }

        private Loggers() {
        }

        /// <summary>
        /// Runs once, before the first access to any of these properties, so no property is ever
        /// read as null from outside the class.
        /// </summary>
        static Loggers() {
            System = new Logger("System");
            NetworkSocial = new Logger("NetworkSocial");
            NetworkGame = new Logger("NetworkGame");
            NetworkParty = new Logger("NetworkParty");
            NetworkUdp = new Logger("NetworkUdp");
            Game = new Logger("Game");
            Player = new Logger("Player");
            Party = new Logger("Party");
            Config = new Logger("Config");
            Notification = new Logger("Notification");
            Scene = new Logger("Scene");
            GameServices = new Logger("GameServices");
            Animation = new Logger("Animation");
            Sound = new Logger("Sound");
            // Each name passed here becomes the prefix on that logger's output, for example
            // "Clan:" for messages written through Clan.
            Clan = new Logger("Clan");
        }
    }
}
