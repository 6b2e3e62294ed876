/*
 * Declares asteroid sizes, an interface exposing a sprite, a collision handler signature,
 * combinable side flags and three word difficulty levels.
 */
using ValneRex.Sprites;
using System;

namespace SelvoVel.Blaster
{
	internal enum AsteroidSizeType { Small, Medium, Large }

	public interface ICollidable
	{
		ISprite GetSprite();
	}
    
	public delegate void CollisionEventHandler(object sender, CollisionEventArgs args);
    
	[Flags]
	internal enum Side : int
	{
		Left = 0x1 << 0,
		Right = 0x1 << 2,
		Top = 0x1 << 3,
		Bottom = 0x1 << 4
	}

	public enum WordDifficultyType
	{
		Easy,
		Medium,
		Hard
	}
}
