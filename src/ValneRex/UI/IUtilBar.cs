namespace ValneRex.UI
{
    /// <summary>
    /// The staff toolbar: a nav bar of its own with the retry, next-activity and warp buttons.
    /// </summary>
    public interface IUtilBar : INavBar
    {
    }
}
