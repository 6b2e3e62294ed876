namespace Lanvania.Mercury
{
    /// <summary>
    /// Sets up lighting through one parameterless Create call that returns nothing.
    /// </summary>
    public interface ILightingFactory
    {
        void Create();
    }
}
