namespace Lanvania.Business.Model
{
    /// <summary>
    /// An institution as the administration services list and delete it.
    /// </summary>
    public class Institution
    {
    }
}
