namespace com.syvefen.fra.model
{
    public class GameModes
    {
        /// <summary>
        /// Clan battle and quick play get fixed labels; every other mode shows its enum name in
        /// upper case.
        /// </summary>
        public static string GetDisplayName(GameMode gameMode)
        {
            if (gameMode == GameMode.TwoVersusTwo)
            {
                return "CLAN BATTLE";
            }
            return gameMode == GameMode.QuickPlay ? "PLAY" : gameMode.ToString().ToUpper();
        }
    }
}
