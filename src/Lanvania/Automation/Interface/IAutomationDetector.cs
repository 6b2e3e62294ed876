/*
 * Declares four boolean mode queries, of which only IsGUIMode can be set.
 */
namespace Lanvania.Automation.Interface
{
    public interface IAutomationDetector
    {
        bool IsAutomation   { get; }
        bool IsTest         { get; }
        bool IsGUIMode      { get; set; }
        bool IsFastMode     { get; }
    }
}
