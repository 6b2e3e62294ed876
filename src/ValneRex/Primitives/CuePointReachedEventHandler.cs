namespace ValneRex.Primitives
{
    /// <summary>
    /// Called when a playing audio reaches one of its cue points.
    /// </summary>
    public delegate void CuePointReachedEventHandler(object sender, CuePointReachedEventArgs e);
}
