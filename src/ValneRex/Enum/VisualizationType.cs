/*
 * The first three members are explicit, 0 to 2, and the rest follow implicitly from 3 to 7.
 */
namespace ValneRex.Enum
{
    public enum VisualizationType
    {
        Scaling = 0,
        Bar = 1,
        HorizontalScaling = 2,
        CENTERLINEBITSPEAK,
        SoundBar,
        Spectrum,
        VerticalLinesWavefront,
        WaveForm
    }
}
