namespace SelvoVel
{
    /// <summary>
    /// The 2D world the activities lay their sprites out on: the 800 by 600 stage, counted in
    /// world units from its top left.
    /// </summary>
    public static class LanvaniaRoot
    {
        public const double WorldWidth = 800;
        public const double WorldHeight = 600;
    }
}
