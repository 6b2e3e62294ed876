namespace SelvoVel
{
    /// <summary>
    /// What the overlay screen shows; Hide shows none of them.
    /// </summary>
    public enum OverlayScreenType
    {
        LoadingScreen,
        EndOfSessionScreen,
        LanvaniaMuseumLoadingScreen,
        Hide
    }
}
