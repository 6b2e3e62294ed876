/*
 * Describes one check on a named test subject: which assertion kinds apply, and position and
 * rotation targets given either as exact vectors or by naming another GameObject.
 */
using UnityEngine;

public struct AssertionDefinition
{
    public string TestSubject; //Syntax (character, color, scale, tilt)
    public AssertionType AssertionType;
    public MatchType PositionMatchType;
    public Vector3 ExactPosition;
    public string GameObjectWithPosition;

    public MatchType RotationMatchType;
    public Vector3 ExactRotation;
    public string GameObjectWithRotation;
}
