/*
 * Starts a celebration and reports whether one is still in progress.
 */
using UnityEngine;

public interface ICelebration
{
    void DoCelebration();
    bool IsCelebrating { get; }
}
