namespace com.syvefen.fra.model
{
    public class GameModes
    {
        /// <summary>
        /// Clan battle and classic modes get fixed labels; every other mode shows its enum name in
        /// upper case.
        /// </summary>
        public static string GetDisplayName(GameMode gameMode)
        {
            if (gameMode == GameMode.TwoVersusTwo)
            {
                return "CLAN BATTLE";
            }
            return gameMode == GameMode.ClassicOld ? "PLAY" : gameMode.ToString().ToUpper();
        }
    }
}
