/*
 * Book modes and record panel states; modes 0 to 4 are numbered explicitly, Invalid becomes 5 and
 * the later modes follow from 6.
 */
namespace SelvoVel.DecodableBooks
{
    public enum BookMode
    {
        FindWord = 0,
        EchoRead = 1,
        Record = 2,
        ListenToStory = 3,
        ReadStory = 4,
        Invalid,
        // The modes of MisPrimerosLibritos' books (005).
        Traditional,
        Decodable,
        Listen,
        Recording
    }

    public enum RecordPanelState
    {
        Default,
        Recording,
        RecordingFinished,
        Busy
    }
}
