/*
 * Moves and turns a character's Transform toward points and checks arrival within DeltaTolerance.
 * Overloads add a custom tolerance and collider point, ignore height with an optional offset, or
 * set speed and gravity.
 */
using UnityEngine;

namespace Lanvania.Mercury
{
    public interface ICharacterMover
    {
        Vector3 Velocity { get; }
        Transform Transform { get; }
        float DeltaTolerance { get; }
        void TurnTowards(Vector3 point);
        float AngleBetween(Vector3 point);
        bool At(Vector3 point);
        bool At(Vector3 point, float deltaTolerance, ColliderPoint colliderPoint);
        bool AtIgnoreY(Vector3 destination);
        bool AtIgnoreY(Vector3 destination, float offset);
        void MoveTowards(Vector3 point);
        void MoveTowards(Vector3 point, float speed, bool applyGravity);
    }
}
