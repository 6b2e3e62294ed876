/*
 * Phases of the mouse tutorial game, from pregame to the end screen.
 */
namespace SelvoVel.MouseTutorial
{
    public enum GameState 
    { 
        PreGame, 
        PickingFruitAndLaunching, 
        CelebrateFuitCollection, 
        EndScreen 
    }
}
