namespace SelvoVel.Recording
{
	//Not using .NET Complex class because its overwhelming. This is much more pragmatic.
	public struct Complex
	{
		/// <summary>
		/// Real and imaginary parts as single precision floats.
		/// </summary>
		public float X;
		public float Y;
	}
}
