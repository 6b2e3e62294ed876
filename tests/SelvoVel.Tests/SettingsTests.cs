/*
 * Checks the settings library's round trip: SerializerWithLog turns a [Setting] class into
 * property values, SettingXmlSerializer turns those into XML, and both steps run in reverse to
 * read it back. The tests cover reading back from a file, the validators carried with each
 * property, how Merge picks local or remote values, culture-independent reading of a double, and
 * copying a list value. NewSetting gives each test the same known values, apart from the name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using QuaviTix.Settings;
using QuaviTix.Settings.Data;
using QuaviTix.Settings.Merge;
using QuaviTix.Settings.Validation;
using Xunit;

namespace SelvoVel.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// An enum property shows that High is stored and read back as High, not as another member.
        /// </summary>
        public enum Level
        {
            Low,
            High
        }

        /// <summary>
        /// A nested setting that keeps its value in a public field, reached through
        /// PlayerSetting.Sound.
        /// </summary>
        [Setting]
        public class SoundSetting
        {
            public bool Enabled;
        }

        [Setting]
        public class PlayerSetting
        {
            /// <summary>
            /// These attributes come back from the XML as validators on the property, and the
            /// validator test finds them there by type.
            /// </summary>
            [NotNullOrEmpty]
            public string Name { get; set; }

            /// <summary>
            /// The stored Volume of 7 lies within 0 to 10. The bad values 11 and -1 each sit just
            /// outside one bound.
            /// </summary>
            [Min(0)]
            [Max(10)]
            public int Volume { get; set; }

            public Level Level { get; set; }

            public double Pace { get; set; }

            public List<int> Datasets { get; set; }

            public SoundSetting Sound { get; set; }
        }

        private static PlayerSetting NewSetting(string name)
        {
            // Pace 1.5 has a fractional part that a culture could write with a comma. Datasets are
            // given out of order, so the read-back check also proves their order is kept.
            return new PlayerSetting { Name = name, Volume = 7, Level = Level.High, Pace = 1.5, Datasets = new List<int> { 3, 1 }, Sound = new SoundSetting { Enabled = true } };
        }

        [Fact]
        public void SettingFileIsWrittenAndReadBack()
        {
            // A random file name in the temp folder keeps runs apart. The file is deleted before
            // the asserts run.
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
            File.WriteAllText(path, SettingXmlSerializer.Serialize(SerializerWithLog.Serialize(NewSetting("Ana"))));

            var read = SerializerWithLog.Deserialize<PlayerSetting>(SettingXmlSerializer.Deserialize(File.ReadAllText(path)));
            File.Delete(path);

            Assert.Equal("Ana", read.Name);
            Assert.Equal(7, read.Volume);
            Assert.Equal(Level.High, read.Level);
            Assert.Equal(new[] { 3, 1 }, read.Datasets);
            Assert.True(read.Sound.Enabled);
        }

        [Theory]
        [InlineData("Volume", typeof(MaxValidator), "11")]
        [InlineData("Volume", typeof(MinValidator), "-1")]
        [InlineData("Name", typeof(NotNullOrEmptyValidator), "")]
        public void ValidatorReadBackRefusesABadValue(string property, Type validatorType, string badValue)
        {
            var xml = SettingXmlSerializer.Serialize(SerializerWithLog.Serialize(NewSetting("Ana")));
            // Only the XML step is reversed, so the validators checked are the ones read from the
            // XML itself.
            var read = (SimplePropertyValue)SettingXmlSerializer.Deserialize(xml).PropertyValues.Single(p => p.PropertyName == property);
            var validator = read.Validators.Single(v => v.GetType() == validatorType);

            // The stored value is checked first, which shows the validator accepts good input and
            // does not simply reject everything.
            Assert.True(validator.IsValid(read.Value));
            Assert.False(validator.IsValid(badValue));
        }

        /// <summary>
        /// Trace: with onlyMergeReplaceLocal false, UseRemote takes "remote" and
        /// UseLocalReplaceLocal keeps "local". With it true, UseRemote keeps "local", while
        /// UseRemoteReplaceLocal still takes "remote".
        /// </summary>
        [Theory]
        [InlineData(PropertyBehavior.UseRemote, false, "remote")]
        [InlineData(PropertyBehavior.UseLocalReplaceLocal, false, "local")]
        [InlineData(PropertyBehavior.UseRemote, true, "local")]
        [InlineData(PropertyBehavior.UseRemoteReplaceLocal, true, "remote")]
        public void MergeTakesTheRemoteValueByItsBehavior(PropertyBehavior remoteBehavior, bool onlyMergeReplaceLocal, string expected)
        {
            var local = SerializerWithLog.Serialize(NewSetting("local"));
            var remote = SerializerWithLog.Serialize(NewSetting("remote"));
            // Only the remote values get the behavior under test, and the local values keep their
            // own.
            remote.PropertyValues.ForEach(p => p.Behavior = remoteBehavior);

            local.Merge(remote, onlyMergeReplaceLocal);

            Assert.Equal(expected, local.PropertyValues.Single(p => p.PropertyName == "Name").Value);
        }

        [Theory]
        [InlineData("de-DE", "en-US")]
        [InlineData("en-US", "de-DE")]
        public void AFractionalSettingReadsBackInAnotherCulture(string savedIn, string readIn)
        {
            // CurrentCulture is per thread, so the finally block restores it even if the assert
            // fails.
            var culture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo(savedIn);
                var xml = SettingXmlSerializer.Serialize(SerializerWithLog.Serialize(NewSetting("Ana")));
                // The value is written with one culture's decimal separator rules and read under
                // the other, so 1.5 comes back only if the XML form does not depend on culture.
                CultureInfo.CurrentCulture = new CultureInfo(readIn);

                Assert.Equal(1.5, SerializerWithLog.Deserialize<PlayerSetting>(SettingXmlSerializer.Deserialize(xml)).Pace);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ACopiedListValueKeepsItsListType()
        {
            // A list of int is described by its type alone, with no values in it.
            var type = new ListType { TypeName = "List", Classification = TypeClassification.List, StoredType = new SimpleType { TypeName = typeof(int).FullName } };

            var copy = (SimpleValue)type.CreateValueInstance().Copy();

            // The copy must still carry a ListType that stores int, not a type that has lost its
            // list shape.
            Assert.Equal(typeof(int).FullName, Assert.IsType<ListType>(copy.Type).StoredType.TypeName);
        }
    }
}
