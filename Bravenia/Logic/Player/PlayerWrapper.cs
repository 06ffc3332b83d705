namespace Bravenia.Logic.Player
{
    /// <summary>
    /// プレイヤ: the player of the user interface's previews.
    /// </summary>
    public class PlayerWrapper
    {
        public PlayerWrapper()
        {
        }
    }
}
