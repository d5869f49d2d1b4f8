/*
 * Per-game options: the mode, bot use, the level (−1 by default) and power-ups (on by default).
 */
namespace com.syvefen.fra.model
{
    public class GameSettings
    {
        public GameMode CurrentGameMode;
        public bool UseBots;
        public int CurrentLevel = -1;
        public bool UsePowerUps = true;

    }
}
