/*
 * A named UI tree node that can be activated, deactivated or toggled, and that takes in selected
 * children and raises an event for them.
 */
using System;
using UnityEngine;

namespace Lanvania.Mercury
{
    public interface IUITreeNode
    {
        event EventHandler<UITreeNodeSelectedEventArgs> OnChildSelected;

        string NodeName { get; }

        void ChildSelected(IUITreeNode child);

        void Activate();
        void Deactivate();
        void Toggle();
        void Toggle(bool active);
    }
}
