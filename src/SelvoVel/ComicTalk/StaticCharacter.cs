using System;
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Sprites;

namespace SelvoVel.ComicTalk
{
    /// <summary>
    /// The character that speaks to the student: one graphic of the given set and type (female,
    /// male or special), the first of that type that no other character of the scene uses. It is
    /// placed beside its point like a changeable character and faces the other side when it
    /// stands on the right.
    /// </summary>
    public class StaticCharacter
    {
        private readonly IGraphic _graphic;
        private readonly Utilities.CharacterLocation _side;
        private readonly Point _location;

        public StaticCharacter(Activity parentActivity, String characterSet, String type, Utilities.CharacterLocation side, Point location, List<String> takenChars = null)
        {
            _side = side;
            _location = location;
            PossibleCharacterNames = new List<string>();

            string characterName;
            if (characterSet.Contains("miniset"))
            {
                characterName = characterSet + "_" + type[0];
            }
            else
            {
                var number = 1;
                do
                {
                    characterName = characterSet + "_" + type[0] + number++;
                }
                while (takenChars != null && takenChars.Contains(characterName));
            }

            PossibleCharacterNames.Add(characterName);
            _graphic = parentActivity.InitializeGraphic(characterName, null);
        }

        public List<String> PossibleCharacterNames { get; set; }

        public void Show()
        {
            _graphic.CenterRegPoint();
            var x = Utilities.IsLeft(_side) ? _location.X - _graphic.Width / 2 : _location.X + _graphic.Width / 2;
            _graphic.Location = new Point(x, _location.Y + _graphic.Height / 2);
            if (!Utilities.IsLeft(_side))
            {
                _graphic.FlipHorizontally();
            }
            _graphic.Visible = true;
        }
    }
}
