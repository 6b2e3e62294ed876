/*
 * Holds a string plus three integers; a new instance starts with empty Text rather than null, and
 * all three integers at zero.
 */
namespace ValneRex.Sprites
{
    public class TextInstance
    {
        public string Text { get; set; }

        public int Instance { get; set; }

        public int WholeInstance { get; set; }

        public int IndexOfWord { get; set; }

        public TextInstance()
        {
            Text = "";
            Instance = 0; //Instance
            WholeInstance = 0; //WholeInstance
            IndexOfWord = 0; //IndexOfWord
        }
    }
}
