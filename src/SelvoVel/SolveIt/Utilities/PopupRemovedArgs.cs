 /*
  * Empty argument type for a removed popup; it holds no data.
  */
 namespace SelvoVel.SolveIt.Utilities
{
    public class PopupRemovedArgs
    {               
    }
}
