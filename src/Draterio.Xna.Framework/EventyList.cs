/*
 * Wraps List<T> so that Add, Insert, Remove and RemoveAt each raise OnAction with the kind of
 * change and the item. The event fires after the base list has changed, so a listener already sees
 * the updated list. These four methods hide List<T>'s with new, so they run only when called
 * through an EventyList<T> reference. Other members, such as Clear or AddRange, raise nothing.
 */
using System;
using System.Collections.Generic;

namespace Draterio.Xna.Framework
{
    /// <summary>
    /// A list that tells its listeners when an item is added, inserted or removed.
    /// Node uses it to set the Parent of its children and to hand its actions to the ActionManager.
    /// </summary>
    public class EventyList<T> : List<T>
    {
        public enum ListAction
        {
            Insert,
            Add,
            RemoveAt,
            Remove
        }

        public class ActionEventArgs : EventArgs
        {
            public ListAction Action { get; private set; }
            public T Item { get; private set; }

            public ActionEventArgs(ListAction action, T item)
            {
                Action = action;
                Item = item;
            }
        }

        public delegate void ActionEventHandler(EventyList<T> sender, ActionEventArgs e);

        public event ActionEventHandler OnAction;

        public new void Add(T item)
        {
            base.Add(item);
            RaiseOnAction(ListAction.Add, item);
        }

        public new void Insert(int index, T item)
        {
            base.Insert(index, item);
            RaiseOnAction(ListAction.Insert, item);
        }

        public new bool Remove(T item)
        {
            // Only the first equal item is removed, and the event fires only if one was found.
            bool removed = base.Remove(item);
            if (removed)
            {
                RaiseOnAction(ListAction.Remove, item);
            }
            return removed;
        }

        public new void RemoveAt(int index)
        {
            // The item is read before removing, since afterwards the index names the next item; a
            // bad index throws here, before any change or event.
            T item = this[index];
            base.RemoveAt(index);
            RaiseOnAction(ListAction.RemoveAt, item);
        }

        private void RaiseOnAction(ListAction action, T item)
        {
            if (OnAction != null)
            {
                OnAction(this, new ActionEventArgs(action, item));
            }
        }
    }
}
