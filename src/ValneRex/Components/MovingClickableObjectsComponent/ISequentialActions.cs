/*
 * Declares the steps that can run, one after another, against a single moving clickable object.
 * The steps show, hide, gray or highlight its graphics, play animation or sound, switch its hit
 * box and dispose it, and the OnCompleted event reports completion.
 */
using System;

namespace ValneRex.Components.MovingClickableObjectsComponent
{
    public interface ISequentialActions
    {
        /// <summary>
        /// The property is settable, so one action set can be pointed at a different object.
        /// </summary>
        IMovingClickableObject OnObject { get; set; }

        event EventHandler<EventArgs> OnCompleted;

        void HideBackgroundGraphic();
        void HideAnimation();
        void HideForegroundSprite();
        void ShowBackgroundGraphic();
        void ShowAnimation();
        void ShowForegroundSprite();
        void PlayAnimation();
        void GrayBackgroundGraphic();
        void UngrayBackgroundGraphic();
        void GrayForegroundSprite();
        void UngrayForegroundSprite();
        void HighlightForegroundSprite();
        void UnhighlightForegroundSprite();
        void EnableHitBox();
        void DisableHitBox();
        void PlayAudio(int audioNumber);
        void PlaySfx(int audioNumber);
        void DisposeObject();
    }
}
