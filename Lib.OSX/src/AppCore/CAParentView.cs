using System;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace Lib.OSX.AppCore
{
    /// <summary>
    /// weired.why this view cause Outlet problem, leave it noe
    /// with the subview's maskAutoresize = flexible weight + 
    /// height, this canveauserinterfacechecker will not work.
    /// </summary>
    public class CAParentView : CAClearEventView
    {
        #region .ctor
        public CAParentView()
        {
        }

        public CAParentView(IntPtr handle) : base(handle)
        {
        }

        public CAParentView(NSCoder coder) : base(coder)
        {
        }
        #endregion

        #region methods

        #region Override methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }
        #endregion

        #endregion
    }
}
