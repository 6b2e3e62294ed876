namespace Lanvania.Business.Model
{
    /// <summary>
    /// A photo that the photo list of the administration services returns.
    /// </summary>
    public class Photo
    {
    }
}
