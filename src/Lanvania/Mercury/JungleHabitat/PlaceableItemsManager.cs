/*
 * Tracks how many free slots each placeable type has in the jungle habitat, restores the student's
 * saved items, and records changes as they happen. Initialize reads fixed placement markers from
 * the scene to set each type's slot count, then requests the saved layout; the load callback
 * rebuilds the items and sends an update for every type. Purchase, sale, destruction and banana
 * events change the counts, raise a vacancy or maxed event for that type on the event bus, and
 * save the layout again. The manager also counts items the player is still placing and pauses
 * other placed items until placement ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenject;
using UnityEngine;
using ValneRex.Manager;
using ValneRex.Framework;
using QuaviTix.Extensions;
using SelvoVel;
using ValneRex.Automation;
using ILogger = ValneRex.Framework.ILogger;

namespace Lanvania.Mercury.JungleHabitat
{
	public class PlaceableItemsManager : IReady, IPlaceableItemsManager
    {
        private const string PLACED_ITEMS_KEY = "JungleHabitatPlacedItems";
        private const string BANANAPULT_PREFAB_NAME = "Bananapult";

        private IEventBus _eventBus;
        private IStudentDataProvider _studentDataProvider;
        private ISaticObjectPlacementIndicatorFactory _saticObjectPlacementIndicatorFactory;
        private IPlaceableItemFactory _placeableItemFactory;
        private ISandSculptureFactory _sandSculptureFactory;
        private ILogger _logger;
        private IItemManager _itemManager;

        /// <summary>
        /// World position where a newly purchased item appears before the player moves it into
        /// place.
        /// </summary>
        private Vector3 _spawnPoint = new Vector3(-0.7f, 0f, -2.27f);

        /// <summary>
        /// Slots left per placeable type. It is static, so all instances share it, and it is
        /// created again on each call to CreatePlacementIndicators.
        /// </summary>
        private static Dictionary<PlaceableType, int> _placementVacancies;
        private bool _habitatInitialized;

        private List<HabitatPlaceableItem> _placedItems;
        /// <summary>
        /// Saved placements that match no scene marker or whose type is not a known enum name. They
        /// are kept here only so each save writes them back unchanged.
        /// </summary>
        private List<PlacementSerializable> _islandOfMisfitToys;
        private Array _placeableTypes;
        private Bananapult _bananapult;
        private bool _bananapultPurchased;
        /// <summary>
        /// Scene placement markers keyed by the type name joined with the marker's PositionKey. The
        /// load callback builds the same kind of key from saved coordinates to find the matching
        /// marker.
        /// </summary>
        private Dictionary<string, IPlacementIndicator> _placementOptions;
        /// <summary>
        /// Increased by OnItemBeingPlaced and decreased by OnItemPlaced. When it drops back to
        /// zero, OnAllItemsPlaced is raised.
        /// </summary>
        private int _itemsBeingPlaced;

        public PlaceableItemsManager(
            IEventBus eventBus,
            IStudentDataProvider studentDataProvider,
            ISaticObjectPlacementIndicatorFactory saticObjectPlacementIndicatorFactory,
            IPlaceableItemFactory placeabeItemFactory,
            ISandSculptureFactory sandSculptureFactory,
            ILogger logger,
            [Inject("Store")] IItemManager itemManager,
            ITimerFactory timerFactory)
        {
            _saticObjectPlacementIndicatorFactory = saticObjectPlacementIndicatorFactory;
            _eventBus = eventBus;
            _studentDataProvider = studentDataProvider;
            _placeableItemFactory = placeabeItemFactory;
            _sandSculptureFactory = sandSculptureFactory;

            _placedItems = new List<HabitatPlaceableItem>();
            _islandOfMisfitToys = new List<PlacementSerializable>();
            _itemManager = itemManager;
            _logger = logger;

            _placementOptions = new Dictionary<string, IPlacementIndicator>();

            // The handlers subscribed here are removed again in Dispose.
            _studentDataProvider.OnGetValueCompleted += GetStudentDataValueCompleted;
            _eventBus.OnPlaceableItemPurchased += ItemPurchased;
            _eventBus.OnItemPlaced += ItemPlaced;
            _eventBus.OnItemBeingPlaced += ItemBeingPlaced;
            _eventBus.OnBananasLoaded += BananasLoaded;

            _placeableTypes = Enum.GetValues(typeof(PlaceableType));
        }

        private void CheckForInput()
        {   
            if (Input.GetMouseButton((int)MouseButton.Left) && Input.GetMouseButton((int)MouseButton.Right))
            {
                FullyPopulate();
            }
        }

        private void FullyPopulate()
        {
            foreach (string key in _placementOptions.Keys)
            {
                IPlacementIndicator indicator = _placementOptions[key];
                if (indicator.PlaceableType == PlaceableType.Banana_Bunch)
                {
                    continue;
                }

                if(!indicator.IsOccupied)
                {
                    var item = _placeableItemFactory.Create(this, indicator.PlaceableType, indicator.Placement.Position, indicator.Placement.Rotation, indicator.Placement.Scale);
                    item.SetPlacementIndicator(indicator);
                }
                _placementVacancies[indicator.PlaceableType] = 0;
            }

            if (!_bananapultPurchased)
            {
                _placeableItemFactory.CreateBananapult(_itemManager.FetchData((int)PlaceableType.Bananapult).Prefab.name);
                _placementVacancies[PlaceableType.Bananapult] = 0;
            }

            SendAllPlaceableTypeUpdates();
        }

        public bool IsReady { get; private set; }

        public int NumberOfItemsBeingPlaced { get { return _itemsBeingPlaced; } }

        /// <summary>
        /// Markers must be read first, because the load callback looks up _placementOptions and
        /// _placementVacancies.
        /// </summary>
        public void Initialize()
        {
            CreatePlacementIndicators();

            _studentDataProvider.GetValueAsync(PLACED_ITEMS_KEY);
        }

        public void Dispose()
        {
            _eventBus.OnPlaceableItemPurchased -= ItemPurchased;
            _studentDataProvider.OnGetValueCompleted -= GetStudentDataValueCompleted;
            _eventBus.OnBananasLoaded -= BananasLoaded;
            _eventBus.OnItemPlaced -= ItemPlaced;
            _eventBus.OnItemBeingPlaced -= ItemBeingPlaced;
        }

        /// <summary>
        /// Returns false for a type that has no entry. Otherwise it returns true only while at
        /// least one slot of that type is left.
        /// </summary>
        public bool PlacementsAvailable(PlaceableType placeableType)
        {
            if (!_placementVacancies.ContainsKey(placeableType))
            {
                return false;
            }
            return _placementVacancies[placeableType] > 0;
        }

        public void PlaceableTypeUpdateRequested(PlaceableType placeableType)
        {
            // No update is sent until a saved layout has loaded. After a failed load the flag
            // stays false, so requests are ignored.
            if(_habitatInitialized)
            {
                SendPlaceableTypeUpdate(placeableType);
            }
        }
        
        /// <summary>
        /// Returns every slot held by a placed item and by the bananapult, disposes those objects,
        /// then sends an update for each type and saves. Unmatched saved placements are still
        /// written with the save.
        /// </summary>
        public void DeleteAllPlacedItems()
        {
            foreach(HabitatPlaceableItem item in _placedItems)
            {
                _placementVacancies[item.PlaceableType]++;
                item.Dispose();
            }
            // A new list is assigned here rather than removing items inside the foreach, which
            // would change the collection while it is being looped over.
            _placedItems = new List<HabitatPlaceableItem>();

            if (_bananapultPurchased)
            {
                _bananapult.Dispose();
                _placementVacancies[PlaceableType.Bananapult]++;
                _bananapultPurchased = false;
            }

            SendAllPlaceableTypeUpdates();
            SaveStudentHabitat();
        }

        /// <summary>
        /// Each type starts at zero slots and gains one per child of the PlacementIndicatorNode
        /// whose marker has that type. For example, three markers of one type give that type 3
        /// slots.
        /// </summary>
        private void CreatePlacementIndicators()
        {
            GameObject staticPlacementIndicators = GameObject.Find("PlacementIndicatorNode");
            _placementVacancies = new Dictionary<PlaceableType, int>();

            foreach (PlaceableType type in _placeableTypes)
            {
                _placementVacancies.Add(type, 0);
            }

            for (int i = 0; i < staticPlacementIndicators.transform.childCount; i++)
            {
                GameObject placementIndicatorContainer = staticPlacementIndicators.transform.GetChild(i).gameObject;
                var placementIndicator = _saticObjectPlacementIndicatorFactory.Create(placementIndicatorContainer);

                // Each type and PositionKey pair must be unique, because Dictionary.Add throws on
                // a duplicate key.
                string placementKey = string.Empty + placementIndicator.PlaceableType + placementIndicator.PositionKey;
                _placementOptions.Add(placementKey, placementIndicator);

                _placementVacancies[placementIndicator.PlaceableType]++;
            }
        }

        private void ItemPurchased(object sender, IDEventArgs e)
        {
            var type = (PlaceableType)e.ID;

            // Placed items stay paused while the new item is being placed, and ItemPlaced unpauses
            // them.
            if(_placedItems.Count > 0)
            {
                for (int i = 0; i < _placedItems.Count; i++)
                {
                    _placedItems[i].Pause();
                }
            }

            // The bananapult is not positioned by the player: it is created at once, marked as
            // purchased, and saved.
            if (type == PlaceableType.Bananapult)
            {
                _bananapult = _placeableItemFactory.CreateBananapult(_itemManager.FetchData((int)type).Prefab.name);
                _bananapultPurchased = true;

                SendAllPlaceableTypeUpdates();
                SaveStudentHabitat();
            }
            else
            {
                var item = _placeableItemFactory.Create(this, type, _spawnPoint, new Quaternion(), Vector3.one);
                item.StartPlacing(true);

                // Banana bunches are never added to _placedItems, so they are neither saved nor
                // counted again when items are deleted.
                if (type != PlaceableType.Banana_Bunch)
                {
                    _placedItems.Add(item);
                }
            }


            // Example: a type with 1 slot left drops to 0 after a purchase, and
            // SendPlaceableTypeUpdate then raises a maxed event for it.
            if (_placementVacancies.ContainsKey(type))
            {
                _placementVacancies[type]--;
                SendPlaceableTypeUpdate(type);
            }
        }

        public void ItemSold(HabitatPlaceableItem item)
        {
            ItemDestroyed(item);
        }

        /// <summary>
        /// Returns the destroyed item's slot, sends an update for that type and saves the layout.
        /// </summary>
        public void ItemDestroyed(HabitatPlaceableItem item)
        {
            var type = item.PlaceableType;

            _placedItems.Remove(item);

            if (_placementVacancies.ContainsKey(type))
            {
                _placementVacancies[type]++;
                SendPlaceableTypeUpdate(type);
                SaveStudentHabitat();
            }
        }

        /// <summary>
        /// Each time bananas load, the Banana_Bunch type gains one slot.
        /// </summary>
        private void BananasLoaded(object sender, EventArgs e)
        {
            if (_placementVacancies.ContainsKey(PlaceableType.Banana_Bunch))
            {
                _placementVacancies[PlaceableType.Banana_Bunch]++;
                SendPlaceableTypeUpdate(PlaceableType.Banana_Bunch);
            }
        }

        // Sends out the vacancy status for items. If there are more placements then send a vacancy update, else send a maxed update.
        private void SendAllPlaceableTypeUpdates()
        {
            foreach (PlaceableType placeableType in _placeableTypes)
            {
                SendPlaceableTypeUpdate(placeableType);
            }
        }

        /// <summary>
        /// The bananapult is maxed only once purchased. Banana bunches are maxed only when no slots
        /// are left and there is no bananapult, so owning the bananapult always reports a vacancy.
        /// Every other type is maxed when its count is 0 or below.
        /// </summary>
        private void SendPlaceableTypeUpdate(PlaceableType type)
        {
            if (type == PlaceableType.Bananapult)
            {
                if (_bananapultPurchased)
                {
                    _eventBus.OnPlaceableTypeMaxed.RaiseEvent(null, new PlaceableTypeVacancyArgs(type));
                    return;
                }
                _eventBus.OnPlaceableTypeVacancy.RaiseEvent(null, new PlaceableTypeVacancyArgs(type));
            }
            else if (type == PlaceableType.Banana_Bunch)
            {
                if(_placementVacancies[type] <= 0 && !_bananapultPurchased)
                {
                    _eventBus.OnPlaceableTypeMaxed.RaiseEvent(null, new PlaceableTypeVacancyArgs(type));
                    return;
                }
                _eventBus.OnPlaceableTypeVacancy.RaiseEvent(null, new PlaceableTypeVacancyArgs(type));
            }
            else
            {
                if (_placementVacancies[type] <= 0)
                {
                    _eventBus.OnPlaceableTypeMaxed.RaiseEvent(null, new PlaceableTypeVacancyArgs(type));
                    return;
                }
                _eventBus.OnPlaceableTypeVacancy.RaiseEvent(null, new PlaceableTypeVacancyArgs(type));
            }
        }

        private void GetStudentDataValueCompleted(object sender, StudentDataProviderEventArgs e)
        {
            // A failed or empty load still sets IsReady, so the scene is not blocked, but the
            // habitat is left without saved items.
            if(!e.Success)
            {
                IsReady = true;
                _logger.Warning("Downloading the student's customized habitat data failed");
                return;
            }

            var container = e.GetValue<PlacementsContainer>();
            if (container == null)
            {
                IsReady = true;
                _logger.Warning("Downloading the student's customized habitat data failed");
                return;
            }

            _logger.Debug("Downloaded student habitat data.");
            // A saved layout without a bananapult gives the Bananapult type one more slot. With a
            // bananapult, it is rebuilt from the fixed prefab name.
            _bananapultPurchased = container.BananapultPurchased;

            if (_bananapultPurchased)
            {
                _bananapult = _placeableItemFactory.CreateBananapult(BANANAPULT_PREFAB_NAME);
            }
            else
            {
                _placementVacancies[PlaceableType.Bananapult]++;
            }

            PlacementSerializable[] itemsArray = container.Placements.ToArray();
            foreach (PlacementSerializable placement in itemsArray)
            {
                // The coordinates are joined as text in X, Y, Z order. This must produce the same
                // string as the marker's PositionKey, or the placement goes to the unmatched list.
                string placementKey = string.Empty + placement.PlaceableType + placement.PositionX + placement.PositionY + placement.PositionZ;
                // The key lookup runs first, and the enum-name check guards the Enum.Parse call
                // below it.
                if (!_placementOptions.ContainsKey(placementKey) || !Enum.IsDefined(typeof(PlaceableType), placement.PlaceableType))
                {
                    _islandOfMisfitToys.Add(placement);
                    continue;
                }

                var placeableType = (PlaceableType)Enum.Parse(typeof(PlaceableType), placement.PlaceableType);
                _placementOptions[placementKey].Occupied();

                var item = _placeableItemFactory.Create(this, placeableType, placement.GetPosition(), placement.GetRotation(), placement.GetScale());
                if (placeableType == PlaceableType.SandTools)
                {   
                    _sandSculptureFactory.Create();
                }
                
                item.SetPlacementIndicator(_placementOptions[placementKey]);
                _placedItems.Add(item);
                // Example: a type with 3 markers and 2 saved items has 1 slot left after loading.
                _placementVacancies[placeableType]--;
            }

            // These steps run last so that updates are only sent, and IsReady only becomes true,
            // after all items and counts are in place.
            _habitatInitialized = true;
            SendAllPlaceableTypeUpdates();
            IsReady = true;
        }

        private void ItemPlaced(object sender, PlaceableItemArgs e)
        {
            // Banana bunches are never saved, so placing one does not trigger a save.
            if (e.Item.PlaceableType != PlaceableType.Banana_Bunch)
            {
                SaveStudentHabitat();
            }

            if (_placedItems.Count > 0)
            {
                for (int i = 0; i < _placedItems.Count; i++)
                {
                    _placedItems[i].Unpause();
                }
            }

            // A placed event with no matching being-placed event would make the count negative, so
            // it is reset to 0 and a warning is logged.
            _itemsBeingPlaced--;

            if(_itemsBeingPlaced < 0)
            {
                _logger.Warning("Items being placed is less than zero which should never happen.");
                _itemsBeingPlaced = 0;
            }

            if (_itemsBeingPlaced == 0)
            {
                _eventBus.OnAllItemsPlaced.RaiseEvent(null, new EventArgs());
            }
        }

        private void ItemBeingPlaced(object sender, PlaceableItemArgs e)
        {
            _itemsBeingPlaced++;

            if(_itemsBeingPlaced > 2)
            {
                _logger.Warning("Items being placed is greater than 2 which should never happen.");
            }
        }

        /// <summary>
        /// Writes the placed items, the bananapult flag and the unmatched saved placements under
        /// PLACED_ITEMS_KEY, replacing the stored layout.
        /// </summary>
        private void SaveStudentHabitat()
        {
            _logger.Debug("Saving student habitat data.");
            var container = new PlacementsContainer(_placedItems.ToArray(), _bananapultPurchased, _islandOfMisfitToys.ToArray());
            _studentDataProvider.SetValueAsync(PLACED_ITEMS_KEY, container);
        }
    }
}
