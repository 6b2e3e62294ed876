/*
 * A spinnable character that can be attached to a track piece.
 */
using UnityEngine;


namespace Lanvania.Mercury
{
    public interface ICharacterManager : ISpinnable
    {
        void AttachToTrackPiece(ITrackPiece trackPiece);
    }
}
