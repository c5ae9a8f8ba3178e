/*
 * The flow of a stage in GameLogic: the target popup before play, waiting for the player, a move
 * being resolved (lines, falls, spawns), then the end waiting for a continue, or the win.
 */
public enum GameState
{
    Prepare,
    PlayingUpdate,
    PlayingMove,
    GameOver,
    GameWin,
}
