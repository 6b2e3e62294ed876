/*
 * Builds a camera when Create is called; nothing is returned.
 */
using UnityEngine;

public interface ICameraFactory
{
    void Create();
}
