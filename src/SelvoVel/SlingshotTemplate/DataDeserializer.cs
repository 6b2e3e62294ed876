/*
 * Turns values from a JSON-style dictionary into typed values through a static registry of parsers
 * keyed by target type. Constructing an instance stores the dynamic data provider in a static
 * field and fills the registry. All instances therefore share the last provider given, and the
 * static lookup throws NotImplementedException for every type until some constructor has run.
 * GetValueOrDefault takes the stored value as a string, finds the parser for T and casts the boxed
 * result back to T. Array and nested parsers split strings through the provider and reuse the
 * element parsers.
 */
using ValneRex.Enum;
using ValneRex.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using Point = QuaviTix.Point;
using Rect = QuaviTix.Rect;

namespace SelvoVel.SlingshotTemplate
{
    public class DataDeserializer
    {
        private Dictionary<string, object> _jsonDictionary;
        /// <summary>
        /// Source dictionary for the instance overload of GetValueOrDefault; when null, every
        /// lookup returns its default.
        /// </summary>
        public Dictionary<string, object> JsonDictionary { get => _jsonDictionary; set => _jsonDictionary = value; }
        /// <summary>
        /// Static so the nested parser classes can reach it; each new DataDeserializer replaces it
        /// for all instances.
        /// </summary>
        private static IDynamicDataProvider DataProviderForParser;

        public DataDeserializer(IDynamicDataProvider dynamicDataProvider)
        {
            DataProviderForParser = dynamicDataProvider;
            RegisterParsers();
        }

        /// <summary>
        /// Shared by all instances; the parser registered for a type decides how its string is
        /// read.
        /// </summary>
        private static readonly Dictionary<Type, IParser> _parsers = new Dictionary<Type, IParser>();

        private static void RegisterParser<TResult, TParser>() where TParser : IParser, new()
        {
            // Assigning by indexer lets repeated construction overwrite existing entries instead
            // of throwing on duplicates. Because every parser here is a class, default(TParser) is
            // null, so a new instance is created.
            _parsers[typeof(TResult)] = default(TParser) != null ? default(TParser) : new TParser();
        }

        private static void RegisterParsers()
        {
            RegisterParser<AudioType, AudioTypeParser>();
            RegisterParser<bool, BoolParser>();
            RegisterParser<bool[], BoolArrayParser>();
            RegisterParser<QuaviTix.Color, ColorParser>();
            RegisterParser<double, DoubleParser>();
            RegisterParser<EaseType[], EaseTypeArrayParser>();
            RegisterParser<float, FloatParser>();
            RegisterParser<GraphicData, GraphicDataParser>();
            RegisterParser<GraphicData[], GraphicDataArrayParser>();
            RegisterParser<int, IntParser>();
            RegisterParser<int[], IntArrayParser>();
            RegisterParser<int?, IntNullableParser>();
            RegisterParser<NavBarButton[], NavBarButtonArrayParser>();
            RegisterParser<Point, PointParser>();
            RegisterParser<Point[], PointArrayParser>();
            RegisterParser<Point?, PointNullableParser>();
            RegisterParser<Rect, RectParser>();
            RegisterParser<string, StringParser>();
            RegisterParser<string[], StringArrayParser>();
        }

        /// <summary>
        /// A null dictionary or a missing key gives defaultValue without parsing. A present key is
        /// converted with ToString and then parsed, so a malformed value throws from the parser
        /// rather than falling back to the default.
        /// </summary>
        public static T GetValueOrDefault<T>(Dictionary<string, object> dictionary, string key, T defaultValue = default(T))
        {
            if (dictionary == null || !dictionary.ContainsKey(key))
            {
                return defaultValue;
            }

            string str = dictionary[key].ToString();
            Type typeFromHandle = typeof(T);
            if (_parsers.ContainsKey(typeFromHandle))
            {
                // The parser returns a boxed value of the registered type. For int? and Point?, a
                // boxed int or Point unboxes into the nullable T, so those lookups never return
                // null once the key exists.
                return (T)_parsers[typeFromHandle].Parse(str);
            }

            // Reached for any type missing from RegisterParsers, including every type before the
            // first constructor call.
            throw new NotImplementedException($"Parsing to type {typeFromHandle} not currently supported.");
        }

        /// <summary>
        /// Same lookup against this instance's JsonDictionary.
        /// </summary>
        public T GetValueOrDefault<T>(string key, T defaultValue = default(T))
        {
            return GetValueOrDefault<T>(JsonDictionary, key, defaultValue);
        }

        private class AudioTypeParser : IParser
        {
            public object Parse(string s)
            {
                // Enum names are matched case-insensitively.
                return Enum.Parse(typeof(AudioType), s, true);
            }
        }

        private class BoolParser : IParser
        {
            public object Parse(string s)
            {
                // Accepts "true" or "false" in any letter case and throws FormatException
                // otherwise.
                return bool.Parse(s);
            }
        }

        private class BoolArrayParser : IParser
        {
            public object Parse(string s)
            {
                // The provider splits the string into elements; each one is re-read as text and
                // parsed on its own.
                object[] objArray = DataProviderForParser.ToObjectArray(s);
                for (int i = 0; i < objArray.Length; i++)
                {
                    objArray[i] = bool.Parse(objArray[i].ToString());
                }

                // Cast succeeds because every element was already replaced with a boxed bool.
                return objArray.Cast<bool>().ToArray();
            }
        }

        private class ColorParser : IParser
        {
            public object Parse(string s)
            {
                try
                {
                    // With 3 parts, for example "255,128,0", the three-argument constructor is
                    // used; with 4 parts, such as "255,128,0,64", the fourth value is passed too.
                    // Parts beyond the fourth are ignored.
                    string[] split = s.Split(new char[] { ',' });
                    if (split.Length < 4)
                    {
                        return new Common.Color(int.Parse(split[0]), int.Parse(split[1]), int.Parse(split[2]));
                    }

                    return new Common.Color(int.Parse(split[0]), int.Parse(split[1]), int.Parse(split[2]), int.Parse(split[3]));
                }
                catch
                {
                    // Too few parts or a non-integer part, as in "255,0", lands here and gives the
                    // default colour instead of throwing.
                    return default(Common.Color);
                }
            }
        }

        private class DoubleParser : IParser
        {
            public object Parse(string s)
            {
                return double.Parse(s);
            }
        }

        private class EaseTypeArrayParser : IParser
        {
            public object Parse(string s)
            {
                object[] objArray = DataProviderForParser.ToObjectArray(s);
                for (int i = 0; i < objArray.Length; i++)
                {
                    objArray[i] = Enum.Parse(typeof(EaseType), objArray[i].ToString(), true);
                }

                return objArray.Cast<EaseType>().ToArray();
            }
        }

        private class FloatParser : IParser
        {
            public object Parse(string s)
            {
                return float.Parse(s);
            }
        }

        /// <summary>
        /// Reads a nested object into GraphicData by reusing the static lookup, so its location
        /// goes through the registered Point parser.
        /// </summary>
        private class GraphicDataParser : IParser
        {
            public object Parse(string s)
            {
                return StringToGraphicData(s);
            }

            public static GraphicData StringToGraphicData(string s)
            {
                // A missing "name" leaves Name null, a missing "location" gives the default point,
                // and a missing "zIndex" gives 0.
                Dictionary<string, object> _components = DataProviderForParser.ToDictionary(s);
                GraphicData graphicData = new GraphicData
                {
                    Name = GetValueOrDefault<string>(_components, "name", (string)null),
                    Location = GetValueOrDefault<Point>(_components, "location", default(Point)),
                    ZIndex = GetValueOrDefault<int>(_components, "zIndex", 0)
                };
                return graphicData;
            }
        }

        private class GraphicDataArrayParser : IParser
        {
            public object Parse(string s)
            {
                object[] objArray = DataProviderForParser.ToObjectArray(s);
                for (int i = 0; i < objArray.Length; i++)
                {
                    objArray[i] = GraphicDataParser.StringToGraphicData(objArray[i].ToString());
                }

                return objArray.Cast<GraphicData>().ToArray();
            }
        }

        private class IntParser : IParser
        {
            public object Parse(string s)
            {
                return int.Parse(s);
            }
        }
        /// <summary>
        /// Inherits plain int parsing; the nullable part comes only from the cast in
        /// GetValueOrDefault.
        /// </summary>
        private class IntNullableParser : IntParser{ }

        private class IntArrayParser : IParser
        {
            public object Parse(string s)
            {
                object[] objArray = DataProviderForParser.ToObjectArray(s);
                for (int i = 0; i < objArray.Length; i++)
                {
                    objArray[i] = int.Parse(objArray[i].ToString());
                }

                return objArray.Cast<int>().ToArray();
            }
        }

        private class NavBarButtonArrayParser : IParser
        {
            public object Parse(string s)
            {
                object[] objArray = DataProviderForParser.ToObjectArray(s);
                for (int i = 0; i < objArray.Length; i++)
                {
                    objArray[i] = Enum.Parse(typeof(NavBarButton), objArray[i].ToString(), true);
                }

                return objArray.Cast<NavBarButton>().ToArray();
            }
        }

        private class PointParser : IParser
        {
            public object Parse(string s)
            {
                return ConvertStringToPoint(s);
            }
            /// <summary>
            /// Reads "x,y" as doubles, so "3.5,2" gives (3.5, 2) and any further parts are ignored.
            /// A missing or non-numeric part returns the default point.
            /// </summary>
            public static Point ConvertStringToPoint(string s)
            {
                try
                {
                    string[] split = s.Split(new char[] { ',' });

                    return new Point(double.Parse(split[0]), double.Parse(split[1]));
                }
                catch
                {
                    return default(Point);
                }
            }


        }

        /// <summary>
        /// Registered for Point?, but it parses exactly like PointParser.
        /// </summary>
        private class PointNullableParser : PointParser { }


        private class PointArrayParser : IParser
        {
            public object Parse(string s)
            {
                object[] objArray = DataProviderForParser.ToObjectArray(s);
                for (int i = 0; i < objArray.Length; i++)
                {
                    objArray[i] = PointParser.ConvertStringToPoint(objArray[i].ToString());
                }

                return objArray.Cast<Point>().ToArray();
            }
        }

        private class RectParser : IParser
        {
            public object Parse(string s)
            {
                try
                {
                    string[] split = s.Split(new char[] { ',' });

                    // Expects four comma-separated doubles, for example "0,0,100,50". Fewer parts
                    // or a bad number gives the default rect.
                    return new Rect(double.Parse(split[0]), double.Parse(split[1]), double.Parse(split[2]), double.Parse(split[3]));
                }
                catch
                {
                    return default(Rect);
                }
            }
        }

        private class StringParser : IParser
        {
            public object Parse(string s)
            {
                return s;
            }
        }

        private class StringArrayParser : IParser
        {
            public object Parse(string s)
            {
                object[] objArray = DataProviderForParser.ToObjectArray(s);
                // No conversion takes place: each element from the provider must already be a
                // string, or Cast throws InvalidCastException.
                return objArray.Cast<string>().ToArray();
            }
        }

        /// <summary>
        /// One instance per registered type; Parse returns the value boxed as object.
        /// </summary>
        private interface IParser
        {
            object Parse(string s);
        }
    }
}
