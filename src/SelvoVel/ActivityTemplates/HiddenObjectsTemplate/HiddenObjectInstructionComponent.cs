/*
 * Fades in the review sprites for a hidden-objects activity, each sprite's opacity depending on
 * whether its object was correct. ShowReviewObjects reads the current instruction and completes at
 * once if it is not a ShowReviewObjects instruction. Otherwise it places, layers and fades every
 * sprite, and it keeps or drops the last fade's wait event according to the instruction's Wait
 * flag before calling CompleteAction.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using ValneRex;
using ValneRex.Components;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Sprites;
using System.Linq;
using ValneRex.Factory;
using ValneRex.Primitives;

namespace SelvoVel.ActivityTemplates.HiddenObjectsTemplate
{
    public class HiddenObjectInstructionComponent : InstructionComponent
    {
        private IEnumerable<ISprite> _reviewSprites;
        private IEnumerable<bool> _correctObjects;

        public HiddenObjectInstructionComponent(
            GameObjectBase gameObjectBase,
            InstructionSet instructionSet,
            int percentCorrect, IMediaSet mediaSet,
            IGraphicFactory graphicFactory,
            IVideoFactory videoFactory, 
            IAudioFactory audioFactory,
            IAudioManager audioManager,
            IRectangleFactory rectangleFactory, 
            ITextFactory textFactory,
            IDateTime dateTime,
            IEnumerable<ISprite> reviewSprites,
            IEnumerable<bool> correctObjects,
            IAnimationFactory animationFactory,
            IActivityTimerFactory activityTimerFactory)
            : base(gameObjectBase, instructionSet, percentCorrect, mediaSet, graphicFactory, videoFactory, audioFactory, audioManager, rectangleFactory, textFactory, dateTime, animationFactory, activityTimerFactory)
        {
            _reviewSprites = reviewSprites;
            _correctObjects = correctObjects;
        }

        public void ShowReviewObjects()
        {
            // Any other instruction type gives null here and falls straight through to
            // CompleteAction.
            var data = _currentInstruction as ValneRex.Components.HiddenObjectsComponent.ShowReviewObjects;
            if (data == null)
            {
                CompleteAction();
                return;
            }

            var sprites = _reviewSprites.ToArray();
            var correctObjects = _correctObjects.ToArray();

            for (int i = 0; i < _reviewSprites.Count(); i++)
            {
                var sprite = sprites[i];
                // A location list shorter than the sprite list is allowed. With 3 sprites and 2
                // locations, sprite 2 sits at Point.Origin.
                sprite.Location = i >= data.ReviewObjectLocations.Count() ? Point.Origin : data.ReviewObjectLocations[i];
                sprite.ZIndex = data.ReviewObjectZIndex;
                sprite.Opacity = 0d;
                sprite.Visible = true;
                // A missing correctness flag counts as correct. With flags [false] and 2 sprites,
                // sprite 0 fades to IncorrectOpacity and sprite 1 to CorrectOpacity. Each pass
                // overwrites _waitEvent, so only the last sprite's fade is kept.
                _waitEvent = sprite.FadeTo(data.Milliseconds, i >= correctObjects.Length || correctObjects[i]
                    ? data.CorrectOpacity
                    : data.IncorrectOpacity, 0);
            }

            // When Wait is false the stored fade event is cleared before CompleteAction runs.
            if (!data.Wait)
                _waitEvent = null;

            CompleteAction();
        }
    }
}
