/*
 * Avatar customizer with an undo history, its count and a change event, plus reset and random.
 */
using System;

namespace Lanvania.Mercury
{
    public interface IAvatarCustomizer
    {
        event Action HistoryChanged;

        int HistoryCount { get; }

        void ClearHistory();

        void Undo();

        void Reset();
        void Random();
    }
}
