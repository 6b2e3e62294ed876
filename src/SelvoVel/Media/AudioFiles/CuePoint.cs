namespace SelvoVel.Media.AudioFiles
{
    /// <summary>
    /// A point in an audio clip, in milliseconds from its start, with the text attached to it.
    /// </summary>
    public class CuePoint
    {
        public string Text { get; set; }

        public int Milliseconds { get; set; }
    }
}
