/*
 * Tracks problems by string key: ProblemHappening reports a problem with a type and
 * troubleshooting info, ProblemResolved takes the same key, and ClearAllProblems takes no key.
 */
namespace ValneRex.Framework
{
    /// <summary>
    /// None is value 0, the value an unset ProblemType holds.
    /// </summary>
    public enum ProblemType
    {
        None,
        NetworkLoading,
        NetworkBad,
        Loading,
        ProgramStop,
        Bad,
        IFX
    }

    public interface ITroubleshootingInfo
    {
        string Info { get; }
    }

    public interface IProblemNotifier
    {
        void ProblemHappening(string key, ProblemType type, ITroubleshootingInfo info);

        void ProblemResolved(string key);

        void ClearAllProblems();
    }
}
