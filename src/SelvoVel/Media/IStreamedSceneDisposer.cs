namespace SelvoVel.Media
{
    /// <summary>
    /// Keeps the streamed scenes it is given, to dispose them when they are no longer needed.
    /// </summary>
    public interface IStreamedSceneDisposer
    {
        void SceneToDispose(StreamedScene scene);
    }
}
