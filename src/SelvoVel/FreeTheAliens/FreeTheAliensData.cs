/*
 * Holds fixed screen coordinates and layer numbers for one scene: twelve alien positions, twelve
 * doors and twelve poof positions, all built in the constructor. The three arrays run parallel by
 * index, so entry i of each has nearly the same x, for example alien 140, door 139 and poof 144 at
 * index 0. The fields are readonly, but that only fixes the array references; the elements
 * themselves can still be changed.
 */
using QuaviTix;

namespace SelvoVel.FreeTheAliens
{
    public class FreeTheAliensData
    {
        /// <summary>
        /// Runs in step with Doors, so the point at index i goes with the door whose Number is i +
        /// 1.
        /// </summary>
        public readonly Point[] AlienLocations;

        public readonly Point[] PoofLocations;

        public const int LIGHTS_LAYER = 104;
        public const int SPHERES = 28;
        /// <summary>
        /// Matches the twelve entries in each array, so keep the two in step if entries are added
        /// or removed.
        /// </summary>
        public const int CRATERS = 12;
        public const int REWARD_LAYER = 90;

        /// <summary>
        /// Number is always index plus one. RewardLayer takes each value from 1 to 12 exactly once,
        /// so no two rewards share a layer.
        /// </summary>
        public readonly DoorData[] Doors;

        /// <summary>
        /// Each instance builds fresh arrays, so two instances never share the same array objects.
        /// </summary>
        public FreeTheAliensData()
        {
            // Only the first two entries have a negative y (-161 and -133); every later y is
            // positive.
            AlienLocations = new Point[]{
                        new Point(140,-161),
                        new Point(293,-133),
                        new Point(439,40),
                        new Point(578,-30),
                        new Point(96,97),
                        new Point(220,112),
                        new Point(479,83),
                        new Point(113,150),
                        new Point(358,201),
                        new Point(582,142),
                        new Point(264,245),
                        new Point(530,179)
            };

            // Layers step down by 3 within a row and by 4 between rows: doors 1 to 4 use 48, 45,
            // 42, 39, then door 5 drops to 35, door 8 to 25 and door 11 to 15.
            Doors = new DoorData[]
            {
                    new DoorData{ Number = 1, Layer = 48, Location = new Point(139, 18), LetterOffset = new Point(16, 227), RewardLocation = new Point{X = 122, Y = 219}, RewardLayer = 5},
                    new DoorData{ Number = 2, Layer = 45, Location = new Point(281, 33), LetterOffset = new Point(20, 220), RewardLocation = new Point{X = 561, Y = 236}, RewardLayer = 10},
                    new DoorData{ Number = 3, Layer = 42, Location = new Point(437, 85), LetterOffset = new Point(32, 95), RewardLocation = new Point{X = 397, Y = 296}, RewardLayer = 11},
                    new DoorData{ Number = 4, Layer = 39, Location = new Point(577, 110), LetterOffset = new Point(23, 193), RewardLocation = new Point{X = 464, Y = 57}, RewardLayer = 7},
                    new DoorData{ Number = 5, Layer = 35, Location = new Point(94, 154), LetterOffset = new Point(13, 111), RewardLocation = new Point{X = 252, Y = 354}, RewardLayer = 12},
                    new DoorData{ Number = 6, Layer = 32, Location = new Point(216, 183), LetterOffset = new Point(13, 117), RewardLocation = new Point{X = 160, Y = 318}, RewardLayer = 8},
                    new DoorData{ Number = 7, Layer = 29, Location = new Point(476, 173), LetterOffset = new Point(20, 143), RewardLocation = new Point{X = 254, Y = 270}, RewardLayer = 6},
                    new DoorData{ Number = 8, Layer = 25, Location = new Point(100, 242), LetterOffset = new Point(12, 142), RewardLocation = new Point{X = 680, Y = 265}, RewardLayer = 3},
                    new DoorData{ Number = 9, Layer = 22, Location = new Point(357, 262), LetterOffset = new Point(26, 108), RewardLocation = new Point{X = 0, Y = 341}, RewardLayer = 2},
                    new DoorData{ Number = 10, Layer = 19, Location = new Point(575, 258), LetterOffset = new Point(12, 157), RewardLocation = new Point{X = 10, Y = 46}, RewardLayer = 1},
                    new DoorData{ Number = 11, Layer = 15, Location = new Point(264, 316), LetterOffset = new Point(13, 117), RewardLocation = new Point{X = 188, Y = 131}, RewardLayer = 4},
                    new DoorData{ Number = 12, Layer = 12, Location = new Point(528, 318), LetterOffset = new Point(12, 188), RewardLocation = new Point{X = 359, Y = 237}, RewardLayer = 9},
            };

            // Each poof sits lower on screen than the door at the same index; door 1 is at y 18
            // and its poof at y 59.
            PoofLocations = new Point[]{
                        new Point(144,59),
                        new Point(301,81),
                        new Point(459,129),
                        new Point(588,156),
                        new Point(96,202),
                        new Point(221,222),
                        new Point(487,221),
                        new Point(113,286),
                        new Point(372,303),
                        new Point(582,293),
                        new Point(265,355),
                        new Point(530,360)
            };
        }
    }
}
