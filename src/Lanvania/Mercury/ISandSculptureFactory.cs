/*
 * Creates a sand sculpture through one parameterless call.
 */
namespace Lanvania.Mercury
{
    public interface ISandSculptureFactory
    {
        void Create();
    }
}
