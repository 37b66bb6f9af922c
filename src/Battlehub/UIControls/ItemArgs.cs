/*
 * Event-argument classes for tree view events. Each one carries values set in its constructor, and
 * outside code can only read them, except where a setter is public. ItemExpandingArgs lets a
 * handler supply the children of an expanding item. TreeViewItemDataBindingArgs adds per-object
 * flags to the data binding arguments.
 */
using System;

namespace Battlehub.UIControls
{
    public class ItemArgs : EventArgs
    {
        public object[] Items { get; private set; }

        public ItemArgs(object[] item)
        {
            Items = item;
        }
    }

    public class ItemExpandingArgs : EventArgs
    {
        public object Item { get; private set; }
        /// <summary>
        /// Public setter, so a handler can supply the children of the expanding item.
        /// </summary>
        public System.Collections.IEnumerable Children { get; set; }
        public ItemExpandingArgs(object item)
        {
            Item = item;
        }
    }



    public class ItemsCancelArgs : EventArgs
    {
        /// <summary>
        /// The list is exposed as-is, so handlers see and can change the caller's collection.
        /// </summary>
        public System.Collections.Generic.List<object> Items { get; private set; }
        public ItemsCancelArgs(System.Collections.Generic.List<object> items)
        {
            Items = items;
        }
    }

    public class ItemsRemovedArgs : EventArgs
    {
        public object[] Items { get; private set; }

        public ItemsRemovedArgs(object[] items)
        {
            Items = items;
        }
    }

    public class ParentChangedEventArgs : EventArgs
    {
        public TreeViewItem OldParent { get; private set; }
        public TreeViewItem NewParent { get; private set; }
        public ParentChangedEventArgs(TreeViewItem oldParent, TreeViewItem newParent)
        {
            OldParent = oldParent;
            NewParent = newParent;
        }
    }

    public class TreeViewItemDataBindingArgs : ItemDataBindingArgs
    {
        public bool HasChildren { get; set; }
        public Evvavo.ObjectController ObjectController { get; set; }
        public bool IsEmbedded { get; set; }
        public bool IsActive { get; set; }
        public bool IsVirtualObject { get; set; }
    }
}
