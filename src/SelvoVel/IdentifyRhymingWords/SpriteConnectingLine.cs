/*
 * Draws a line that the player drags from one sprite to another and grades the link as a matching
 * answer. StartLine anchors a thin rectangle sprite at a point and shows it. UpdateLine stretches
 * and turns it toward the pointer, and EndLine checks the two end sprites. EndLine colours the
 * line and returns true for the target paired with the correct sprite, false for another valid
 * pairing, and null otherwise. The stored start and end sprites let ChosenSprite report the
 * non-target pick.
 */
#region

using System;
using System.Collections.Generic;
using ValneRex.Enum;
using ValneRex.Sprites;
using Math = System.Math;

#endregion

namespace SelvoVel.IdentifyRhymingWords
{
    public class SpriteConnectingLine
    {
        /* Constants */
        private const double RAD_2_DEG = 57.295;

        /* Read Only Fields */
        private readonly IRectangleSprite _lineSprite;
        private readonly ISprite _targetSprite, _correctSprite;
        private readonly ISprite[] _distractorSprites;
        /// <summary>
        /// Every endpoint must be one of these sprites: the target, the correct sprite and each
        /// distractor.
        /// </summary>
        private readonly List<ISprite> _allValidSprites;

        /* Fields */
        private ISprite _startSprite, _endSprite;
        private readonly int _lineHeight;

        /* Properties */
        public ISprite _CorrectSprite { get { return _correctSprite; } }
        public ISprite ChosenSprite
        {
            get
            {
                // Stays null until an EndLine call with a valid attempt has recorded an end
                // sprite.
                if (_startSprite != null && _endSprite != null)
                {
                    // A valid attempt has the target at exactly one end, so whichever end is not
                    // the target is the player's pick.
                    if (_startSprite != _targetSprite) return _startSprite;
                    if (_endSprite != _targetSprite) return _endSprite;
                }
                return null;
            }
        }

        public bool IsStarted { get; private set; }

        /* Colours */
        public Common.Color StartColor = Common.Colors.AntiqueWhite;
        public Common.Color CorrectColor = new Common.Color(0, 255, 0);
        public Common.Color IncorrectColor = Common.Colors.Red;

        public SpriteConnectingLine(IRectangleSprite lineSprite, ISprite targetSprite, ISprite correctSprite, ISprite[] distractorSprites, int lineHeight = 7)
        {
            _lineSprite = lineSprite; _lineSprite.Visible = false;
            _targetSprite = targetSprite;
            _correctSprite = correctSprite;
            _distractorSprites = distractorSprites;
            _lineHeight = lineHeight;
            _allValidSprites = new List<ISprite> { _targetSprite, _correctSprite };
            _allValidSprites.AddRange(_distractorSprites);
            IsStarted = false;
        }

        public void StartLine(Common.Point startPoint, ISprite startSprite)
        {
            if (startSprite == null) throw new ArgumentException("Start sprite is null. You must start your line from a valid sprite");
            _startSprite = startSprite;
            _lineSprite.SetColor(StartColor);
            _lineSprite.ZIndex = 999;
            _lineSprite.Height = _lineHeight;
            // Starts one unit wide so only a dot shows until UpdateLine stretches it.
            _lineSprite.Width = 1;
            _lineSprite.Location = startPoint;
            _lineSprite.Visible = true;
            IsStarted = true;
        }

        public void UpdateLine(Common.Point endPoint)
        {
            // Measures from the fixed start location set in StartLine; for example, dx 3 and dy 4
            // give a width of 5 and about 53 degrees of rotation.
            var dx = endPoint.X - _lineSprite.Location.X;
            var dy = endPoint.Y - _lineSprite.Location.Y;
            var width = Math.Sqrt(Math.Pow(dx, 2) + Math.Pow(dy, 2));
            _lineSprite.Width = width;
            var rotation = Math.Atan2(dy, dx) * RAD_2_DEG;
            _lineSprite.Rotate(rotation, false, Axis.Z);
        }

        public bool? EndLine(ISprite endSprite)
        {
            if (IsStarted)
            {
                // Cleared before validation, so any EndLine call ends the attempt even when it
                // returns null.
                IsStarted = false;
                if (LineIsAValidAttempt(_startSprite, endSprite))
                {
                    _endSprite = endSprite;
                    // Either drag direction counts, from the correct sprite to the target or back.
                    if ((_startSprite == _correctSprite && _endSprite == _targetSprite) || (_startSprite == _targetSprite && _endSprite == _correctSprite))
                    {
                        _lineSprite.SetColor(CorrectColor);
                        return true;
                    }
                    _lineSprite.SetColor(IncorrectColor);
                    return false;
                }
            }

            // Null means no line was started or the attempt was invalid, unlike false for a wrong
            // answer.
            return null;
        }

        private bool LineIsAValidAttempt(ISprite startSprite, ISprite endSprite)
        {
            // Both ends must be known and different and one must be the target, so two distractors
            // can never be linked.
            return
                startSprite != null
                && endSprite != null
                && _allValidSprites.Contains(startSprite)
                && _allValidSprites.Contains(endSprite)
                && ( endSprite == _targetSprite || startSprite == _targetSprite )
                && startSprite != endSprite;
        }

        /// <summary>
        /// Only hides the line; the stored start and end sprites are kept, so ChosenSprite still
        /// answers.
        /// </summary>
        public void CleanUpLine()
        {
            _lineSprite.Visible = false;
        }

    }

}
