using QuaviTix.DynamicDataPOCOs;
using Xunit;

namespace SelvoVel.Tests
{
    public class EvidenceNeededTests
    {
        /// <summary>
        /// A type of evidence goes by its name, Fact, Quote or Statistic, under either spelling
        /// (Test_EvidenceNeeded picks the type button by that name).
        /// </summary>
        [Fact]
        public void AnEvidenceTypeIsNamedFactQuoteOrStatistic()
        {
            Assert.Equal(new[] { "Fact", "Quote", "Statistic" }, new[] { EvidenceType.FACT.ToString(), EvidenceType.QUOTE.ToString(), EvidenceType.STATISTIC.ToString() });
        }
    }
}
