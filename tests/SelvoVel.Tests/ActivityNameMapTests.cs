using Lanvania.Framework;
using Xunit;

namespace SelvoVel.Tests
{
    /// <summary>
    /// ActivityNameMap finds an activity's type in the assemblies of its language.
    /// </summary>
    public class ActivityNameMapTests
    {
        /// <summary>
        /// A Spanish activity is found in the Spanish assemblies whatever product its attribute
        /// names (SuperLaboratorioDeLetras names Espanol, not Fluency).
        /// </summary>
        [Fact]
        public void ASpanishActivityIsFoundWhateverItsProduct()
        {
            var map = new ActivityNameMap(null);

            var type = map.GetActivityTypeFromMetaData(map.GetActivityDetailsFromName("SuperLaboratorioDeLetras"));

            Assert.Equal(typeof(SuperLaboratorioDeLetras.SuperLaboratorioDeLetras), type);
        }
    }
}
