using System;
using QuaviTix.Extensions;
using UnityEngine;

namespace Lanvania.Mercury
{
    /// <summary>
    /// A node of the menu tree, such as the store behind the store button. Activating it shows its
    /// Menu and tells its Parent, which passes the selection on through OnChildSelected;
    /// deactivating it hides the Menu again.
    /// </summary>
    public class uUITreeNode : ActivatableAction, IUITreeNode
    {
        public event EventHandler<UITreeNodeSelectedEventArgs> OnChildSelected;

        /// <summary>
        /// The object shown while the node is active. It may be left unset.
        /// </summary>
        public GameObject Menu;
        public uUITreeNode Parent;

        public string NodeName
        {
            get { return gameObject.name; }
        }

        public void ChildSelected(IUITreeNode child)
        {
            OnChildSelected.RaiseEvent(this, new UITreeNodeSelectedEventArgs(child));
        }

        public override void Activate()
        {
            if (Menu != null)
                Menu.SetActive(true);

            if (Parent != null)
                Parent.ChildSelected(this);

            base.Activate();
        }

        public override void Deactivate()
        {
            if (Menu != null)
                Menu.SetActive(false);

            base.Deactivate();
        }

        public void Toggle(bool active)
        {
            if (active)
                Activate();
            else
                Deactivate();
        }
    }
}
