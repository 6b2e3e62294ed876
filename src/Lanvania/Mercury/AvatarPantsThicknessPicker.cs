/*
 * Connects a Slider on the same object to the avatar's pants thickness. Drags and clicks report
 * the slider's value through Selected, marked as dragging or not, while thickness set in the
 * avatar data moves the slider. The pause button locks the slider until Continue on the pause
 * screen unlocks it. The slider is looked up once, by Start or by the first pointer press,
 * whichever comes first.
 */
using ValneRex.Manager;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace Lanvania.Mercury
{
    /// <summary>
    /// A slider for pants thickness that reports its value on drag and click and follows thickness
    /// changes made elsewhere in the avatar data.
    /// </summary>
    [RequireComponent(typeof(Slider))]
    public class AvatarPantsThicknessPicker : AvatarCustomizationPicker, IPointerDownHandler, IPointerClickHandler, IDragHandler
    {
        [Inject]
        private IAvatarData _avatarData = null;

        [Inject]
        private IPauseScreen _pauseScreen = null;

        [Inject]
        private IPauseButton _pauseButton = null;

        private Slider _slider;
        private bool _initialized;

        public void Start()
        {
            // A pointer press may already have cached the slider, so it is looked up only once.
            if (!_initialized) Initialize();

            _avatarData.PantsThicknessSet += PantsThicknessChanged;
            _pauseScreen.ContinuePressed += PauseScreenContinuePressed;
            _pauseButton.PauseButtonPressed += PauseButtonPressed;
        }

        /// <summary>
        /// Only Continue on the pause screen makes the slider usable again.
        /// </summary>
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
            // The dragging flag separates a value still moving (true, from OnDrag) from a finished
            // click (false).
            RaiseSelected(this, new FloatEventArgs(value, dragging));
        }

        /// <summary>
        /// This only moves the slider, so an outside change is not reported back as a selection.
        /// </summary>
        public void PantsThicknessChanged(object sender, FloatEventArgs e)
        {
            _slider.value = e.Value;
        }

        public void OnDrag(PointerEventData eventData)
        {
            Select(_slider.value, true);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            Select(_slider.value, false);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Covers a press that arrives before Start has run, so the drag and click handlers
            // that follow find the slider.
            if (!_initialized) Initialize();
        }
    }
}
