using System.Collections.Generic;
using ValneRex.Enum;
using ValneRex.Sprites;

namespace SelvoVel
{
    public partial class RewardScreen
    {
        /// <summary>
        /// The reward screen's graphics, texts and audio, for download; the tutorial video only when
        /// it was made.
        /// </summary>
        public List<IDownloadable> GetSpritesUsed()
        {
            var sprites = new List<IDownloadable>
            {
                _background, _meter, _meterFill, _meterFillLeftCap, _meterFillRightCap, _museumIcon, _boosterBitPanel,
                _booster, _museumButton, _boosterBitValueText, _boosterBitContainer,
                _letsLookAtYourBoosterBits, _youEarnedTeacherBits, _teacherAwardSFX, _noMuseumTrip, _earnedMuseumTrip,
                _clickHereToVisitMuseum, _clickLetsGo, _collectYourBoosterBits, _boosterBitCollection,
                _boosterBitPurpleCollection, _boosterBitForceCollection, _boosterBitAppearance
            };

            if (_antiMuseumButton != null)
            {
                sprites.Add(_antiMuseumButton);
            }

            if (_tutorialVideo != null)
            {
                sprites.Add(_tutorialVideo);
            }

            return sprites;
        }

        /// <summary>
        /// Takes the nav bar over for the presentation: it is shown, with Let's Go disabled until
        /// the ClickLetsGoAudio interaction enables it.
        /// </summary>
        private void ClaimTheNavBar()
        {
            _navBar.LegacyShow(false, false);
            _navBar.DisableButton(NavBarButton.LetsGo, false);
        }
    }
}
