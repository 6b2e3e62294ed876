/*
 * Lists passage types; None is 0, so an unset value reads as None.
 */
namespace QuaviTix.DynamicDataPOCOs
{
    public enum PassageType
    {
        None,
        Informational,
        CCFiction,
        CCNonfiction
    }
}
