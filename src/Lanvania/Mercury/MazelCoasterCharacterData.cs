using QuaviTix;

namespace Lanvania.Mercury
{
    /// <summary>
    /// The coaster's cart and mazel as saved in student data: each one's prefab name and its main
    /// and detail colours.
    /// </summary>
    public class MazelCoasterCharacterData
    {
        public MazelCoasterCharacterData()
        {
        }

        public MazelCoasterCharacterData(string cartPrefabName, Color cartMainColor, Color cartDetailColor,
                                         string mazelPrefabName, Color mazelMainColor, Color mazelDetailColor)
        {
            CartPrefabName = cartPrefabName;
            CartMainColor = cartMainColor;
            CartDetailColor = cartDetailColor;
            MazelPrefabName = mazelPrefabName;
            MazelMainColor = mazelMainColor;
            MazelDetailColor = mazelDetailColor;
        }

        public string CartPrefabName { get; set; }
        public Color CartMainColor { get; set; }
        public Color CartDetailColor { get; set; }
        public string MazelPrefabName { get; set; }
        public Color MazelMainColor { get; set; }
        public Color MazelDetailColor { get; set; }
    }
}
