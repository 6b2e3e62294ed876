/*
 * Ranks passage difficulty; None is 0, so an unset value reads as None.
 */
namespace QuaviTix.DynamicDataPOCOs
{
    public enum PassageDifficulty
    {
        None,
        BelowBasic,
        Basic,
        Proficient
    }
}
