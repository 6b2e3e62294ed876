/*
 * Contract that starts a game and reports win state and make and miss counts, plus a settable win
 * threshold.
 */
namespace SelvoVel.MouseTutorial
{
    public interface IMouseTutorialGameManager
    {
        bool GameWon { get; }
        int MakeCount { get; }
        int MissCount { get; }
        int FruitsRequiredToWin { get; set; }
        void StartGame();
    }
}
