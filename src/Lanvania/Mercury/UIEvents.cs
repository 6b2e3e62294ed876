using System;

namespace Lanvania.Mercury
{
    /// <summary>
    /// Carries the new toggle state, fixed once constructed.
    /// </summary>
    public class TwoStateToggleEventArgs : EventArgs
    {
        public TwoStateToggleEventArgs(ToggleState state)
        {
            State = state;
        }

        public ToggleState State { get; private set; }
    }

    /// <summary>
    /// Carries the tree node that was selected.
    /// </summary>
    public class UITreeNodeSelectedEventArgs : EventArgs
    {
        public UITreeNodeSelectedEventArgs(IUITreeNode node)
        {
            Node = node;
        }

        public IUITreeNode Node { get; private set; }
    }
}
