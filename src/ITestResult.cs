/*
 * Read-only outcome of one test: its state, success flag, message, duration, stack trace and
 * identifying names.
 */
using UnityEngine;
using UnityTest;

public interface ITestResult
{
    TestResultState ResultState { get; }
    string Message { get; }
    bool Executed { get; }
    string Name { get; }
    string FullName { get; }
    string Id { get; }

    bool IsSuccess { get; }
    double Duration { get; }
    string StackTrace { get; }
}
