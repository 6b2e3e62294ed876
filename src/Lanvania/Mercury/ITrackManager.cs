/*
 * Coordinates a roller coaster built from track pieces: pieces are selected, purchased and sold,
 * and the ride is started and stopped, with events for riding start, stop and completion, piece
 * placement, piece playback and selection.
 */
using System;

namespace Lanvania.Mercury
{
    public interface ITrackManager
    {
        event Action StartedRiding;
        event Action StoppedRiding;
        event Action CompletedRiding;
        event Action FinishedPlacingTrackPiece;
        event Action NewPiecePlaying;
        event EventHandler TrackPieceSelected;

        ITrackPiece CurrentTrackPiece { get; }
        float AnimationSpeed { get; }
        bool IsPlaying { get; }

        void SelectTrackPiece(ITrackPiece trackPiece);
        void TrackPiecePurchased(ITrackPiece trackPiece);
        void TrackPieceSold(ITrackPiece trackPiece);
        void StartRollerCoaster();
        void StopRollerCoaster();
    }
}
