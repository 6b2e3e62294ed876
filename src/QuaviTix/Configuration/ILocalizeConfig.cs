using Lanvania.Data.Runtime;

namespace QuaviTix.Configuration
{
    /// <summary>
    /// The localization part of a configuration: the language used when none is chosen.
    /// </summary>
    public interface ILocalizeConfig
    {
        WrittenLanguage DefaultLanguage { get; }
    }
}
