namespace com.syvefen.fra.gamePlay
{
    /// <summary>
    /// A pooled arena elimination effect, handed out by DeathAnimationController.
    /// </summary>
    public interface IArenaEliminationAnimation
    {
        bool IsAvailable();
        void Activate(Player player);
    }
}
