/*
 * Declares the event delegate signatures and the contract for a component that shows a passage,
 * takes clicks on its text and drops onto two areas, and shows or removes a popup. Create takes
 * the sprites, media names, per-area animation name lists, passage, highlight color and font.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Sprites;

namespace SelvoVel.SolveIt.Utilities
{
    public delegate void AnimationFinished(object sender, AnimationFinishedArgs args);
    /// <summary>
    /// Unlike the other three delegates, this one types the sender as ITextDragAndDrop rather than
    /// object, so handlers get the interface directly.
    /// </summary>
    public delegate void DropOnArea(ITextDragAndDrop sender, DropOnAreaArgs args);
    public delegate void PopupRemoved(object sender, PopupRemovedArgs args);
    public delegate void SentenceSelected(object sender, SentenceSelectedArgs args);

    /// <summary>
    /// Provides drag & drop capability for text on the screen.
    /// </summary>
    public interface ITextDragAndDrop
    {
        /// <summary>
        /// Both drop-area events share the DropOnArea signature, so the event a handler subscribed
        /// to tells it which area fired.
        /// </summary>
        event DropOnArea DropOnAreaOne;
        event DropOnArea DropOnAreaTwo;

        event SentenceSelected SelectSentence;

        event PopupRemoved PopupRemoved;

        event AnimationFinished OnAnimationFinished;

        /// <summary>
        /// The passage type is written fully qualified because it shares its name with the
        /// SelvoVel.Passage namespace.
        /// </summary>
        void Create(ISprite textAreaBackground, ISprite areaOneBackgournd, ISprite areaTwoBackground,
                    ISprite arrowArt, ISprite _listenButton, String popupMediaName, String exitMediaName, 
                    List<String> areaOneAnimationNames, List<String> areaTwoAnimationNames, 
                    QuaviTix.DynamicDataPOCOs.English.ProblemSolutionData.Passage passage, Color highlightColor, FontFamily defaultFont);

        /// <summary>
        /// Text clicks and each drop area have their own enable and disable pair, so each can be
        /// switched on or off on its own.
        /// </summary>
        void EnableClickOnText();

        void EnableDropAreaOne();

        void EnableDropAreaTwo();

        void DisableClickOnText();

        void DisableDropAreaOne();

        void DisableDropAreaTwo();

        void PopupPlaced();

        void RemovePopup();
    }
}
