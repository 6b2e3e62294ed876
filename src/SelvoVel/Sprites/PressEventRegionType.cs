namespace SelvoVel.Sprites
{
	/// <summary>
	/// Region that responds to presses on a sprite.
	/// </summary>
	public enum PressEventRegionType
	{
		BoundingBox,
		OpaquePixels, //More expensive, but excludes transparent pixels
		WholeSprite
	}
}
