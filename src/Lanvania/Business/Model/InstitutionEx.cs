namespace Lanvania.Business.Model
{
    /// <summary>
    /// An institution as the administration services create, update, move and list it with its
    /// extended details.
    /// </summary>
    public class InstitutionEx
    {
    }
}
