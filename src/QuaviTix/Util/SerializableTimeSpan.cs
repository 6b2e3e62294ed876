/*
 * Wraps a TimeSpan so XmlSerializer can store it. Only Ticks is read-write and serialized, while
 * the component and total properties are read-only views marked XmlIgnore. Implicit conversions
 * let it stand in for a TimeSpan in both directions.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace QuaviTix.Util
{
    public class SerializableTimeSpan
    {
        private TimeSpan _ts;

        [XmlIgnore()]
        public int Days { get { return _ts.Days; } }
        [XmlIgnore()]
        public int Hours { get { return _ts.Hours; } }
        [XmlIgnore()]
        public int Milliseconds { get { return _ts.Milliseconds; } }
        [XmlIgnore()]
        public int Minutes { get { return _ts.Minutes; } }
        [XmlIgnore()]
        public int Seconds { get { return _ts.Seconds; } }
        [XmlIgnore()]
        public double TotalDays { get { return _ts.TotalDays; } }
        [XmlIgnore()]
        public double TotalHours { get { return _ts.TotalHours; } }
        [XmlIgnore()]
        public double TotalMilliseconds { get { return _ts.TotalMilliseconds; } }
        [XmlIgnore()]
        public double TotalMinutes { get { return _ts.TotalMinutes; } }
        [XmlIgnore()]
        public double TotalSeconds { get { return _ts.TotalSeconds; } }

        public long Ticks
        {
            get { return _ts.Ticks; }

            // Setting Ticks replaces the whole value; for example, 36000000000 ticks becomes one
            // hour.
            set { _ts = new TimeSpan(value); }
        }

        public override string ToString() { return _ts.ToString(); }

        public static implicit operator TimeSpan(SerializableTimeSpan sts)
        {
            // A null wrapper converts to a zero TimeSpan instead of throwing.
            return sts == null ? new TimeSpan(0) : sts._ts;
        }

        public static implicit operator SerializableTimeSpan(TimeSpan ts)
        {
            return new SerializableTimeSpan { _ts = ts };
        }
    }
}
