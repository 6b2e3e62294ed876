/*
 * Lists ten book kinds; Decodable gets the implicit value zero, so it is the default value of a
 * BookType.
 */
namespace ValneRex.Components
{
    public enum BookType
    {
        Decodable,
        Readable,
        Invalid,
        ListenToAStory,
        CuentameUnCuento,
        ExtendedGlossary,
        SemiColon,
        Stage3,
        Reader,
        Story
    }
}
