/*
 * Keeps a list of live sprites sorted for drawing and drives the animations each frame through
 * Update. Each added sprite gets a creation number in _order, which breaks ties in z-order.
 * Removal takes a sprite out of both the list and that map. The list is re-sorted on every add and
 * on every call to ForceUpdateSpriteZOrder.
 */
using System.Collections.Generic;
using System.Linq;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.Sprites
{
    /// <summary>
    /// Holds every live sprite in z-order, lowest first: by z-index on the stage (the parents'
    /// added in), children over their parents, then in the order the sprites were made. Each
    /// frame it advances the animations by the frame's time.
    /// </summary>
    public class LayoutManager : ComponentBase, ILayoutManager
    {
        private readonly ITime _time;
        private readonly List<ISprite> _sprites = new List<ISprite>();
        /// <summary>
        /// Holds the creation number of each sprite and also serves as the set of sprites already
        /// added.
        /// </summary>
        private readonly Dictionary<ISprite, long> _order = new Dictionary<ISprite, long>();
        private long _nextOrder;
        private float _leftoverMs;

        public LayoutManager(GameObjectBase gameObject, ITime time) : base(gameObject)
        {
            _time = time;
            gameObject.Name = "LayoutManager";
        }

        public List<ISprite> Sprites
        {
            get { return _sprites; }
        }

        public void AddSprite(ISprite sprite)
        {
            // A sprite added twice keeps its first creation number and its place.
            if (_order.ContainsKey(sprite))
            {
                return;
            }

            _order[sprite] = _nextOrder++;
            _sprites.Add(sprite);
            ForceUpdateSpriteZOrder();
        }

        public void RemoveSprite(ISprite sprite)
        {
            _order.Remove(sprite);
            // Removing a sprite leaves the others in order, so no re-sort is needed.
            _sprites.Remove(sprite);
        }

        public void ForceUpdateSpriteZOrder()
        {
            var sorted = _sprites
                .OrderBy(GlobalZIndex)
                .ThenBy(Depth)
                .ThenBy(sprite => _order[sprite])
                .ToList();

            _sprites.Clear();
            _sprites.AddRange(sorted);
        }

        /// <summary>
        /// Advances the animations by the time since the last frame.
        /// </summary>
        public void UpdateSprites()
        {
            _leftoverMs += _time.DeltaTime * 1000;
            // Only whole milliseconds are passed on and the fraction carries over: 16.7 ms gives
            // 16 and keeps 0.7, so the next 16.7 gives 17.
            var elapsedMs = (int)_leftoverMs;
            _leftoverMs -= elapsedMs;

            // ToList copies the list, so animations that change the sprite list while drawing do
            // not break the loop.
            foreach (var animation in _sprites.OfType<Animation>().ToList())
            {
                if (!animation.IsDisposed)
                {
                    animation.Draw(elapsedMs);
                }
            }
        }

        public void DeactivateAllTextInputs()
        {
            foreach (var textInput in _sprites.OfType<TextInput>().ToList())
            {
                textInput.Deactivate();
            }
        }

        public void DisposeVideos()
        {
            foreach (var video in _sprites.OfType<Video>().ToList())
            {
                video.Dispose();
            }
        }

        protected override void Update()
        {
            UpdateSprites();
        }

        private static int GlobalZIndex(ISprite sprite)
        {
            var concrete = sprite as Sprite;
            // Sprites that are not Sprite sort by their own z-index and at depth 0.
            return concrete != null ? concrete.GlobalZIndex : sprite.ZIndex;
        }

        private static int Depth(ISprite sprite)
        {
            var concrete = sprite as Sprite;
            return concrete != null ? concrete.Depth : 0;
        }
    }
}
