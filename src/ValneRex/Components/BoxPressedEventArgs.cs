/*
 * Press event data extended with the pressed box's index and contents.
 */
using ValneRex.Manager;

namespace ValneRex.Components
{
    public class BoxPressedEventArgs : PressEventArgs
    {
        public int BoxIndex;
        public string BoxContents;


        public BoxPressedEventArgs()
        {
        }


    }
}
