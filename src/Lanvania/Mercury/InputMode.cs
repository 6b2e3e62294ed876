/*
 * Distinguishes recording input from playing it back.
 */
namespace Lanvania.Mercury
{
    public enum InputMode
    {
        Record,
        Playback
    }
}
