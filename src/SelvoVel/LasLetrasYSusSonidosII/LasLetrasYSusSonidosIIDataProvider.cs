/*
 * Adds nothing to the first activity's provider, so it serves only as a distinct provider type for
 * the second activity.
 */
using SelvoVel.LasLetrasYSusSonidos;
using ValneRex.Framework;

namespace SelvoVel.LasLetrasYSusSonidosII {
  public class LasLetrasYSusSonidosIIDataProvider : LasLetrasYSusSonidosDataProvider {

    public LasLetrasYSusSonidosIIDataProvider(IDynamicDataProvider dynamicDataProvider)
      : base(dynamicDataProvider) {
    }
  }
}
