/*
 * Builds an IAI controller for the given monkey GameObject.
 */
using UnityEngine;

public interface IMonkeyAIFactory
{
    IAI Create(GameObject monkeyGO);
}
