/*
 * Data for one hat store button: name, hat type, price, level requirement, and sprite and prefab
 * names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Lanvania.Mercury
{
    public class HatStoreButtonData
    {
        public string Name { get; set; }
        /// <summary>
        /// Reads and writes HatType as its enum name rather than as a number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public HatType HatType { get; set; }
        public int Price { get; set; }
        public int LevelReq { get; set; }
        public string SpriteFileName { get; set; }
        public string PrefabName { get; set; }
    }

}
