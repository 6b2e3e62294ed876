/*
 * Holds two independent strings, a name and an audio name, both null until set.
 */
namespace QuaviTix.DynamicDataPOCOs
{
    public class SelectableItem
    {
        private string name;

        public string Name { get=>name; set => name = value; }
        private string audioName;

        public string AudioName { get=>audioName; set => audioName = value; }

    }
}
