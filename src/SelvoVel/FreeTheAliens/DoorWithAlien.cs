/*
 * Drives one door sprite that opens to reveal an alien animation with a letter text. Opening plays
 * door frames 0 to 3, and on completion, if the open-door timer is still playing, the door hides,
 * the alien and text appear and the close timer starts. Closing plays frames 3 back to 0. Dropping
 * moves the alien down to y 700 and then closes the door. A correct press hides the text, plays a
 * poof effect and sets Freed until Reset.
 */
using System;
using QuaviTix;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Sprites;

namespace SelvoVel.FreeTheAliens
{
    public class DoorWithAlien
    {
        private readonly IAnimation _door;
        private readonly IParticleSystem _poof;
        private readonly IText _alienText;
        private readonly IActivityTimer _closeTimer;
        private readonly IActivityTimer _openDoorTimer;
        private readonly FreeTheAliensData _freeTheAliensData;

        public IAnimation Alien { get; private set; }
        public int Index { get; private set; }
        public DoorData PositionData { get; private set; }
        public Point PoofPositionData { get; private set; }
        public bool Closed { get; private set; }
        public Point AlienPositionData { get; private set; }
        public bool Freed { get; private set; }
        public string Name { get; private set; }

        public DoorWithAlien(int index, IAnimation door, IParticleSystem poof, IAnimation alien, IActivityTimer closeTimer, IActivityTimer openDoorTimer, IText alienText, DoorData doorData, FreeTheAliensData freeTheAliensData)
        {
            _door = door;
            _poof = poof;
            Alien = alien;
            Name = alien.MediaName;
            _alienText = alienText;
            _closeTimer = closeTimer;
            _openDoorTimer = openDoorTimer;
            PositionData = doorData;
            Index = index;
            _freeTheAliensData = freeTheAliensData;

            _door.Location = doorData.Location;
            _poof.Visible = false;
            // index must be valid for both PoofLocations and AlienLocations.
            PoofPositionData = freeTheAliensData.PoofLocations[index];
            Closed = true;
            AlienPositionData = freeTheAliensData.AlienLocations[index];
            // The alien starts hidden at z-index -1 until the door opens.
            Alien.ZIndex = -1;
            Alien.Visible = false;
            Freed = false;
        }

        public bool IsAlienTextVisible()
        {
            return _alienText.Visible;
        }

        public IAnimation GetDoor()
        {
            return _door;
        }

        public string GetText()
        {
            return _alienText.GetText();
        }

        private void ReplaceDoorWithAlien()
        {
            // Uses PositionData.Number - 1 rather than Index, so Number is one-based: Number 3
            // reads AlienLocations[2].
            Alien.Location = _freeTheAliensData.AlienLocations[PositionData.Number - 1];
            Alien.Visible = true;
            Alien.Enable();
            _alienText.Location = PositionData.LetterOffset;
            _alienText.Visible = true;
            _door.Visible = false;
            _closeTimer.Start();
        }

        public void OpenDoorAndShowAlien(string letter)
        {
            // The guard keeps repeated calls on an open door from subscribing DoorOpened again or
            // replaying the animation.
            if (Closed)
            {
                Closed = false;
                _alienText.SetText(letter);
                _door.Completed += DoorOpened;
                _door.FPS = 10;
                _door.Play(true, 0, 3);
            }
        }

        private void DoorOpened(object sender, EventArgs e)
        {
            var anim = (IAnimation) sender;
            anim.Completed -= DoorOpened;
            // If the open-door timer has stopped by now, no alien is shown, but Closed stays
            // false.
            if (_openDoorTimer.IsPlaying)
            {
                ReplaceDoorWithAlien();
                anim.ElementVisible = false; //Hacking fix for incorrect door frame being displayed
            }
        }

        /// <summary>
        /// force replays the closing animation even on a closed door; alien and text are hidden
        /// either way.
        /// </summary>
        public void CloseDoorAndHideAlien(bool force = false)
        {
            Alien.Visible = false;
            _alienText.Visible = false;
            if (!Closed || force)
            {
                _closeTimer.Stop();
                _door.Visible = true;
                _door.FPS = 10;
                _door.Play(false, 3, 0);
                Closed = true;
            }
        }

        public void DropAlien()
        {
            Alien.MoveCompleted += AlienDropped;
            Alien.MoveTo(new Point(Alien.Location.X, 700), 1000, EaseType.Quadratic_Out);
        }

        public void AlienDropped(object sender, EventArgs e)
        {
            // Restoring the stored location and rewinding puts the alien back in place for the
            // next reveal.
            Alien.Location = AlienPositionData;
            Alien.Seek(0, true);
            Alien.MoveCompleted -= AlienDropped;
            CloseDoorAndHideAlien();
        }

        public void CorrectPress()
        {
            _alienText.Visible = false;
            // The poof is offset from its stored point, e.g. (100, 200) becomes (145, 245).
            _poof.Location = PoofPositionData + new Point(45, 45);
            _poof.ZIndex = 100;
            _poof.Visible = true;
            _poof.Play();
            Alien.Seek(Alien.TotalFrames, true);
            Freed = true;
            Alien.Location = AlienPositionData;
        }

        public void Reset()
        {
            // Only Freed is cleared; door, alien and timers keep their state.
            Freed = false;
        }
    }
}
