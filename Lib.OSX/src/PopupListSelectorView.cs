/*
 * Holds a layer-backed popup view and the PopupListItem tree that describes selectable entries.
 * Each item may nest child items, and selection state is read back through the tree. The view
 * itself only switches on layer backing.
 */
using System;
using System.CodeDom.Compiler;
using Lib.OSX.AppCore;
using MonoMac.AppKit;
using MonoMac.CoreAnimation;
using MonoMac.Foundation;
using System.Linq;
using Lib.Common;
using MonoMac.CoreGraphics;

namespace Lib.OSX
{
    [Register ("PopupListSelectorView")]
    public class PopupListSelectorView : CAParentView
    {
        #region DI

        #endregion

        #region Constructors

        public PopupListSelectorView (IntPtr handle) : base (handle)
        {
            this.Initialize ();
        }
            
        [Export("initWithCoder:")]
        public PopupListSelectorView(NSCoder coder) : base(coder)
        {
            this.Initialize();
        }

        #endregion

        #region Private Methods
        void Initialize()
        {
            // Makes the view layer-backed so it draws through a Core Animation layer.
            WantsLayer = true;
        }

        private void ReleaseDesignerOutlets()
        {

               
        }
        #endregion

        #region Public methods
           

        #endregion
    }

    /// <summary>
    /// Node in a tree of popup entries. Items holds the children, and a null Items marks a leaf.
    /// </summary>
    public class PopupListItem
    {
        public PopupListItem()
        {
        }

        public PopupListItem(string text, object value = null, PopupListItem[] items = null)
        {
            Text = text;
            Value = value;
            Items = items;
        }

        private string _text;
        public string Text
        {
            // Falls back to Value.ToString() only when no text was set, so new PopupListItem(null,
            // 5) shows "5". An explicit empty string is kept as it is.
            get { return _text == null && Value != null ? Value.ToString() : _text; }
            set { _text = value; }
        }

        public object Value { get; set; }

        public PopupListItem[] Items { get; set; }

        public bool IsSelected { get; set; }

        /// <summary>
        /// Recurses depth-first through Items and stops at the first selected node. For a parent
        /// whose grandchild has IsSelected set, this returns true even though the parent and its
        /// child are not selected.
        /// </summary>
        public bool IsThisOrChildSelected
        {
            get
            {
                if(IsSelected)
                    return true;
                if (Items != null)
                {
                    if (Items.Any(i => i.IsThisOrChildSelected))
                        return true;
                }
                return false;
            }
        }

        public object Tag { get; set; }
    }    
}
