/*
 * A play's outcome, kept as a level's last result: none, win or lost.
 */
namespace SolneDex.Bubble
{
    public enum GameResultType
    {
        None,
        Win,
        Lost,
    }
}
