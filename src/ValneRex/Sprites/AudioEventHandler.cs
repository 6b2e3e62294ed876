/*
 * Declares the handler signature for events that pass AudioEventArgs with their sender.
 */
namespace ValneRex.Sprites
{
    public delegate void AudioEventHandler(object sender, AudioEventArgs e);
}
