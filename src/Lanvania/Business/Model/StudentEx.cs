namespace Lanvania.Business.Model
{
    /// <summary>
    /// A student that a student import creates.
    /// </summary>
    public class StudentEx
    {
    }
}
