/*
 * Round-trips a request array and a response array through the Serialization helpers using the
 * engine proxy's known types. It runs once with the XML serializer and once without, checking that
 * the setting name and the timestamp come back unchanged.
 */
using System;
using System.Linq;
using Agatha.Common;
using Lanvania.Services.RequestsAndResponses;
using Xunit;

namespace SelvoVel.Tests
{
    public class SerializationTests
    {
        /// <summary>
        /// This is the known-type list the engine proxy uses, so the concrete request and response
        /// types in the arrays can be read back.
        /// </summary>
        private static readonly Type[] KnownTypes = Lanvania.Framework.ServerCommunication.EngineProxy.KnownTypes;

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void RequestsAndResponsesCrossTheWire(bool useXmlSerializer)
        {
            var changed = new DateTime(2015, 3, 4, 5, 6, 7, DateTimeKind.Utc);
            var requestXml = Serialization.GetRequest(new Request[] { new LoadSettingRequest { SettingName = "Volume" } }, KnownTypes, useXmlSerializer);
            var responseXml = Serialization.SerializeObject(new Response[] { new GetLastSettingChangeTimeResponse { LastSettingChangeTime = changed } }, KnownTypes, useXmlSerializer);

            var request = Serialization.Deserialize<Request[]>(requestXml, KnownTypes, useXmlSerializer).Single();
            var response = Serialization.HandleResponse(responseXml, KnownTypes, useXmlSerializer).Single();

            Assert.Equal("Volume", ((LoadSettingRequest)request).SettingName);
            Assert.Equal(changed, ((GetLastSettingChangeTimeResponse)response).LastSettingChangeTime);
        }
    }
}
