/*
 * Eight biome choices numbered from zero, starting with City.
 */
namespace SelvoVel.NoteThis
{
    public enum Biome
    {
        City = 0,
        Desert,
        Forest,
        Ocean,
        Savana,
        School,
        Snow,
        Space,
    }
}
