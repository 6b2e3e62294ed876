/// <summary>
/// Phases a game can be in, from about to play through results.
/// </summary>
public enum GameMode
{
    Playing,
    Upgrading,
    Results,
    AboutToPlay,
    WaveJumpipng
}
