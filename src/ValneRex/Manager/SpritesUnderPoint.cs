/*
 * Wraps an array of sprites found under a point, exposing the whole array, its first two entries
 * and whether it has any entries.
 */
using ValneRex.Sprites;
using System.Diagnostics.CodeAnalysis;

namespace ValneRex.Manager
{
	public struct SpritesUnderPoint
	{
		private readonly ISprite[] _sprites;

		public ISprite[] AllSprites { get { return _sprites; } }
		public ISprite TopSprite { get { return GetSpriteAtIndex(0); } }
		public ISprite NextSprite { get { return GetSpriteAtIndex(1); } }

		public bool Any
		{
			get
			{
				return _sprites != null && _sprites.Length > 0;
			}
		}
		
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Using generics instead of arrays is way slower.")]
		private ISprite GetSpriteAtIndex(int index)
		{
			// An index past the end or a null array gives null instead of throwing, so a
			// one-sprite array yields that sprite as TopSprite and null as NextSprite.
			if (_sprites != null && _sprites.Length > index)
			{
				return _sprites[index];
			}
			return null;
		}
		
		public SpritesUnderPoint(ISprite[] sprites)
		{
			_sprites = sprites;
		}
	}
}
