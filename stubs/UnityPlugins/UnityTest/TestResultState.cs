// Stand-in for UnityTest's TestResultState: the type of ITestResult.ResultState. No member is
// named anywhere in the code.
namespace UnityTest
{
    public enum TestResultState
    {
    }
}
