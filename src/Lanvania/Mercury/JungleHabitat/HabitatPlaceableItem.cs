using System;
using QuaviTix.Extensions;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Lanvania.Mercury.JungleHabitat
{
    /// <summary>
    /// An item placed in the habitat. While it is being placed it waits for a click on a free
    /// placement indicator of its own type, then moves onto that spot and reports itself placed
    /// through the event bus.
    /// </summary>
    public class HabitatPlaceableItem : IDisposable, IPauseable
    {
        private readonly IEventBus _eventBus;
        private IPlacementIndicator _placementIndicator;
        private bool _placing;

        public HabitatPlaceableItem(IEventBus eventBus, PlaceableType placeableType, GameObject gameObject)
        {
            _eventBus = eventBus;
            PlaceableType = placeableType;
            GameObject = gameObject;
        }

        public PlaceableType PlaceableType { get; private set; }

        public GameObject GameObject { get; private set; }

        /// <summary>
        /// Starts placing the item. An item already standing on a spot (not a new one) frees that
        /// spot first.
        /// </summary>
        public void StartPlacing(bool newItem)
        {
            if (!newItem && _placementIndicator != null)
            {
                _placementIndicator.UnOccupied();
                _placementIndicator = null;
            }

            _placing = true;
            _eventBus.OnPlacementIndicatorClicked += PlacementIndicatorClicked;
            _eventBus.OnItemBeingPlaced.RaiseEvent(this, new PlaceableItemArgs(this));
        }

        /// <summary>
        /// Puts the item on the indicator's spot and marks the spot taken.
        /// </summary>
        public void SetPlacementIndicator(IPlacementIndicator placementIndicator)
        {
            _placementIndicator = placementIndicator;
            _placementIndicator.Occupied();
            _placementIndicator.Hide();

            var placement = placementIndicator.Placement;
            GameObject.transform.position = placement.Position;
            GameObject.transform.rotation = placement.Rotation;
            GameObject.transform.localScale = placement.Scale;
        }

        /// <summary>
        /// Stops the item's animations; Unpause starts them again.
        /// </summary>
        public void Pause()
        {
            SetAnimatorSpeed(0);
        }

        public void Unpause()
        {
            SetAnimatorSpeed(1);
        }

        /// <summary>
        /// Frees the item's spot and destroys the item.
        /// </summary>
        public void Dispose()
        {
            StopPlacing();

            if (_placementIndicator != null)
            {
                _placementIndicator.UnOccupied();
                _placementIndicator = null;
            }

            Object.Destroy(GameObject);
        }

        private void PlacementIndicatorClicked(object sender, PlacementIndicatorClickedArgs e)
        {
            var indicator = e.PlacementIndicator;
            if (indicator.PlaceableType != PlaceableType || indicator.IsOccupied)
                return;

            StopPlacing();
            SetPlacementIndicator(indicator);
            _eventBus.OnItemPlaced.RaiseEvent(this, new PlaceableItemArgs(this));
        }

        private void StopPlacing()
        {
            if (!_placing)
                return;

            _placing = false;
            _eventBus.OnPlacementIndicatorClicked -= PlacementIndicatorClicked;
        }

        private void SetAnimatorSpeed(float speed)
        {
            foreach (var animator in GameObject.GetComponentsInChildren<Animator>())
            {
                animator.speed = speed;
            }
        }
    }
}
