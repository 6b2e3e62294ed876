/*
 * Categories used to register or fetch audio sources; ThreeD sits beside the UI, music, ambient
 * and other kinds.
 */
namespace Lanvania.Mercury
{
    public enum AudioSourceType
    {
        InfoDialog,
        UI,
        Ambient,
        Music,
        Lights,
        ThreeD 
    }
}
