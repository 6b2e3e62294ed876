using QuaviTix;
using ValneRex.Primitives;

namespace SelvoVel.PopupWindow
{
    /// <summary>
    /// A container that shows part of its children: ChildrenContainerViewRect is the area they
    /// take up and ScrollPosition the point of it shown at the view's top-left corner.
    /// </summary>
    public class ScrollView : GuiContainer
    {
        public Rect ChildrenContainerViewRect;

        public Point ScrollPosition;

        public ScrollView()
        {
            GuiObjectType = GuiObjectType.ScrollView;
        }
    }
}
