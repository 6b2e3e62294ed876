using QuaviTix;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.InformationalText
{
    public abstract class VisualAid
    {
        /// <summary>
		/// The width in pixels of the image.
		/// </summary>
        public abstract double Width { get; }
		/// <summary>
		/// The height in pixels of the image.
		/// </summary>
        public abstract double Height { get; }
        public abstract Point PageLocation { get; set; }
        public abstract Point AbsoluteLocation { get; }
		public abstract VisualAidHorizontalAlignment Alignment { get; protected set; }

		/// <summary>
		/// Left only when the X lies strictly between the two default page corners; anything at or
		/// outside them counts as Right.
		/// </summary>
		public Side Side
		{
			get
			{
				if (AbsoluteLocation.X > PageDefaults.DEFAULT_LEFT_PAGE_UL.X && AbsoluteLocation.X < PageDefaults.DEFAULT_RIGHT_PAGE_UL.X)
				{
					return Side.Left;
				}
				else
					return Side.Right;
			}
		}
    }
}
