/*
 * Shows a cell with one image button. A click first runs an overridable hook, then calls Do(null)
 * on the view model if one is set. The button's enabled state follows the view model whenever a
 * non-null one is assigned.
 */
using Lib.OSX;
using Lib.OSX.AppCore;
using App.JalvaVan.OSX.Area.Options.FieldViewModels;
using App.JalvaVan.OSX.Area.Options.FieldViews;

namespace App.JalvaVan.OSX.Area.Options
{
    [MonoMac.Foundation.Register("OptImageButtonCellView")]
    public class OptImageButtonCellView : OptFieldCellView
    {
        public OptImageButtonCellView()
        {
        }

        [MonoMac.Foundation.Action("OnButtonImageClicked:")]
        private void OnButtonImageClicked(MonoMac.Foundation.NSObject sender)
        {
            OnButtonImageClicked();
            var model = ViewModel;
            if (model != null)
            {
                model.Do(null);
            }
        }

        /// <summary>
        /// Subclasses override this hook; it runs before the view model's Do.
        /// </summary>
        protected virtual void OnButtonImageClicked()
        {
        }

        public void SetImageResource(string key, object state = null)
        {
            // By default, the image is looked up in the assembly of the runtime type, which is the
            // subclass's assembly when this cell is subclassed.
            ButtonImage.SetImageResource(key, state ?? GetType().Assembly);
        }

        protected override void SetViewModel(OptFieldCellViewModel value)
        {
            base.SetViewModel(value);
            // A null view model leaves the button's enabled state as it was.
            if (value != null)
                ButtonImage.Enabled = value.IsEnabled;
        }

        #region Outlets

        [MonoMac.Foundation.Outlet]
        public CACocoaButton ButtonImage { get; set; }

        #endregion

        private void ReleaseDesignerOutlets()
        {
            if (ButtonImage != null)
            {
                ButtonImage.Dispose();
                ButtonImage = null;
            }
        }
    }
}
