/*
 * Tracks which island locations have been visited during the placement-test wraparound and picks
 * the next one at random. The visited list is persisted as a comma-separated string of enum names.
 * The constructor parses it back, UsedWraparoundsString writes it out, and the current and
 * previous locations are restored from its last two entries. PickNextLocation and GoToFinale
 * advance the state, and the name and point properties then describe the assets and map markers
 * for the current and previous spots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using ValneRex.Factory;

namespace SelvoVel.PreAndPlacementTest
{
    public class LocationManager
    {
        /// <summary>
        /// Asset names use the enum's integer value, so Cave yields "wrapvideo_2". Reordering
        /// IslandLocation changes every derived name.
        /// </summary>
        public string CurrentLocationVideoName { get { return "wrapvideo_" + (int)_currentLocation; } }

        public string CurrentLocationBackgroundName { get { return "wrapbg_" + (int)_currentLocation; } }
        public Point CurrentLocationMapMarkerPoint { get { return GetPointForIslandLocation(_currentLocation); } }
        public string CurrentLocationMapMarkerName { get { return "wrapicon_" + (int)_currentLocation; } }

        public string PreviousLocationVideoName { get { return "wrapvideo_" + (int)_previousLocation; } }
        public Point PreviousLocationMapMarkerPoint { get { return GetPointForIslandLocation(_previousLocation); } }
        public string PreviousLocationMapMarkerName { get { return "wrapicon_" + (int)_previousLocation; } }

        /// <summary>
        /// Emits enum names, for example "Seashore,Cave", which is the format the constructor
        /// parses.
        /// </summary>
        public string UsedWraparoundsString { get { return string.Join(",", _visitedLocations
            .Select(str => str.ToString())
            .ToArray());} }

        private readonly IRandomFactory _randomFactory;
        private List<IslandLocation> _visitedLocations;
        private IslandLocation _currentLocation;
        private IslandLocation _previousLocation;

        /// <summary>
        /// An empty string starts a fresh walk at Seashore. Otherwise each comma-separated entry
        /// must be an IslandLocation name, or Enum.Parse throws. With a fresh start or a single
        /// stored entry, _previousLocation keeps its default value, Seashore.
        /// </summary>
        public LocationManager(string usedLocations,  IRandomFactory randomFactory)
        {
            _randomFactory = randomFactory;
            _visitedLocations = new List<IslandLocation>();
            if (usedLocations == string.Empty) 
            {
                _currentLocation = IslandLocation.Seashore;
                _visitedLocations.Add(_currentLocation);
            }
            else
            {
                var stringsToParse = usedLocations.Split(',');
                foreach (var str in stringsToParse)
                    _visitedLocations.Add((IslandLocation)Enum.Parse(typeof(IslandLocation), str));
                _currentLocation = _visitedLocations.Last();
                if (_visitedLocations.Count >= 2)
                    _previousLocation = _visitedLocations[_visitedLocations.Count - 2];
            }
        }

        public void PickNextLocation()
        {
            // The previous location must be updated before choosing, because
            // GetPossibleIslandLocations filters on _previousLocation's parity, which at this
            // point is the location being left.
            _previousLocation = _currentLocation;
            _currentLocation = GetRandomNextLocation();
            _visitedLocations.Add(_currentLocation);
        }

        public void GoToFinale()
        {
            // The last visited entry is replaced by Finale rather than appended to.
            // _previousLocation is not touched, so the previous-location properties still refer to
            // the location before the one that was replaced.
            _visitedLocations.RemoveAt(_visitedLocations.Count - 1);
            _currentLocation = IslandLocation.Finale;
            _visitedLocations.Add(_currentLocation);
        }

        private IslandLocation GetRandomNextLocation()
        {
            var possibleLocations = GetPossibleIslandLocations();
            // When every location of the needed parity has been visited, history is cut back to
            // the current and previous locations, which inside PickNextLocation are the same
            // value. The retry then offers every non-Finale location of the other parity, so the
            // list is not empty. The dropped history also disappears from UsedWraparoundsString.
            if (possibleLocations.Count <= 0) //Don't want an exception here - so reset the visited locations if we get in a bad situation
            {
                _visitedLocations = new List<IslandLocation> { _currentLocation, _previousLocation };
                possibleLocations = GetPossibleIslandLocations();
            }
            return possibleLocations[_randomFactory.Next(possibleLocations.Count)];
        }

        private List<IslandLocation> GetPossibleIslandLocations()
        {
            return Enum.GetValues(typeof(IslandLocation))
                .Cast<IslandLocation>() //Gets all locations
                .Except(_visitedLocations) //Exclude visited locations
                .Except(new[] { IslandLocation.Finale }) //Exclude the finale location when randomly selecting a spot
                .Where(location => (int)location % 2 != (int)_previousLocation % 2) //Only allow switching up/down - not left/right
                .ToList();
        }

        /// <summary>
        /// Member order sets the integer values used in asset names and in the parity rule, and the
        /// member names are what gets persisted. Renaming or reordering members therefore breaks
        /// stored strings and asset lookups.
        /// </summary>
        private enum IslandLocation
        {
            Seashore,
            Lighthouse,
            Cave,
            Snowy,
            Forest,
            IceCrevasse,
            GoblinRock,
            Ruins,
            CoralReef,
            Finale
        }

        /// <summary>
        /// Returns fixed map-marker coordinates for each location. Every enum member has a case, so
        /// the initial new Point() is only returned for a value outside the enum.
        /// </summary>
        private Point GetPointForIslandLocation(IslandLocation location)
        {
            var point = new Point();
            switch (location)
            {
                case IslandLocation.Seashore:
                    point = new Point(623, 224);
                    break;
                case IslandLocation.Lighthouse:
                    point = new Point(34, 2);
                    break;
                case IslandLocation.Cave:
                    point = new Point(378, 107);
                    break;
                case IslandLocation.Snowy:
                    point = new Point(229, 52);
                    break;
                case IslandLocation.Forest:
                    point = new Point(422, 40);
                    break;
                case IslandLocation.IceCrevasse:
                    point = new Point(147, 74);
                    break;
                case IslandLocation.GoblinRock:
                    point = new Point(452, 0);
                    break;
                case IslandLocation.Ruins:
                    point = new Point(151, 205);
                    break;
                case IslandLocation.CoralReef:
                    point = new Point(675, -5);
                    break;
                case IslandLocation.Finale:
                    point = new Point(113, 426);
                    break;
            }

            return point;
        }
    }
}
