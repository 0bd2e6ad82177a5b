/*
 * A table source that re-raises selection changes as an event carrying the source and the table,
 * and keeps an editing flag that can be flipped.
 */
using System;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace Lib.OSX.AppCore
{
    public class CATableViewSource : NSTableViewSource
    {
        #region .ctor
        public CATableViewSource()
        {
        }

        #endregion

        #region events

        /// <summary>
        /// Selections the did changed event.
        /// </summary>
        public event Action<CATableViewSource, NSTableView> SelectionDidChangedEvent;

        /// <summary>
        /// Selections the did change.
        /// </summary>
        /// <param name="notification">Notification.</param>
        public override void SelectionDidChange(NSNotification notification)
        {
            if (SelectionDidChangedEvent != null)
            {
                // The notification's object is cast to the table that posted it.
                var view = (NSTableView)notification.Object;
                SelectionDidChangedEvent(this, view);
            }
        }

        #endregion

        #region properties

        public virtual bool IsEditing { get; set; }

        public virtual void ToggleEditting()
        {
            // Goes through the virtual property, so subclass overrides of IsEditing also see the
            // toggle.
            IsEditing = !IsEditing;
        }
        #endregion
    }
}
