/*
 * Connects a Unity Slider to the avatar's body-thickness value in both directions. Pointer drags
 * and clicks read the slider's current value and pass it to Select(float, bool), which raises the
 * picker's selected event with a dragging flag. In the other direction, the avatar data's
 * BodyThicknessSet event writes values back into the slider. The pause button disables the slider,
 * and the pause screen's continue enables it again. The slider reference is fetched lazily, so
 * either Start or the first pointer-down can be the one that initializes it.
 */
using ValneRex.Manager;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace Lanvania.Mercury
{
    [RequireComponent(typeof(Slider))]
    public class AvatarBodyThicknessPicker : AvatarCustomizationPicker, IPointerDownHandler, IPointerClickHandler, IDragHandler
    {
        [Inject]
        private IAvatarData _avatarData;

        [Inject]
        private IPauseScreen _pauseScreen;

        [Inject]
        private IPauseButton _pauseButton;

        private Slider _slider;
        private bool _initialized;

        public void Start()
        {
            // The guard is needed because OnPointerDown may already have run Initialize before
            // Start.
            if(!_initialized) Initialize();

            _avatarData.BodyThicknessSet += BodyThicknessChanged;
            _pauseScreen.ContinuePressed += PauseScreenContinuePressed;
            _pauseButton.PauseButtonPressed += PauseButtonPressed;
        }

        private void PauseButtonPressed()
        {
            _slider.interactable = false;
        }

        private void PauseScreenContinuePressed(object sender, PauseScreenClickedEventArgs e)
        {
            _slider.interactable = true;
        }

        private void Initialize()
        {
            _slider = GetComponent<Slider>();

            _initialized = true;
        }

        #region AvatarCustomizationPicker implementation

        public override void Select(int id)
        {
            throw new System.NotImplementedException();
        }

        public override void Select(Color color, bool dragging)
        {
            throw new System.NotImplementedException();
        }

        public override void Select(float value, bool dragging)
        {
            // The dragging flag is true for OnDrag and false for OnPointerClick, so listeners can
            // tell interim values from a finished choice.
            RaiseSelected(this, new FloatEventArgs(value, dragging));
        }

        #endregion

        #region Event Handlers

        public void BodyThicknessChanged(object sender, FloatEventArgs e)
        {
            // This only updates the slider's display; it does not call Select, so no selected
            // event is raised from here.
            _slider.value = e.Value;
        }

        #region IDragHandler implementation

        public void OnDrag(PointerEventData eventData)
        {
            Select(_slider.value, true);
        }

        #endregion

        #region IPointerClickHandler implementation

        public void OnPointerClick(PointerEventData eventData)
        {
            Select(_slider.value, false);
        }

        #endregion

        #region IPointerDownHandler implementation

        public void OnPointerDown(PointerEventData eventData)
        {
            //OnPointerClick was being called before Start. Why?
            if(!_initialized) Initialize();
        }

        #endregion

        #endregion
    }
}
