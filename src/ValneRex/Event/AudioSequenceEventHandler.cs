/*
 * Handler signature for events that carry AudioSequenceEventArgs.
 */
using ValneRex.Media;

namespace ValneRex.Event
{
    public delegate void AudioSequenceEventHandler(object sender, AudioSequenceEventArgs e);
}
