/*
 * Shows a boolean option as a checkbox cell. The view model's Value is copied into the button
 * state when the cell is refreshed or when Value changes. A click sends the button's state back
 * through SetInputValue.
 */
using App.JalvaVan.OSX.Area.Options.FieldViewModels;
using App.JalvaVan.OSX.Area.Options.FieldViews;

namespace App.JalvaVan.OSX.Area.Options
{
    [MonoMac.Foundation.Register("OptCheckBoxCellView")]
    public class OptCheckBoxCellView : OptFieldCellView
    {
        public bool Value
        {
            // Only the On state reads as true. Off and any mixed state read as false.
            get { return ButtonCheckBox.State == MonoMac.AppKit.NSCellStateValue.On; }
            set
            {
                // Skips writing the state when the button already shows it.
                if (Value == value)
                    return;
                ButtonCheckBox.State = value
                    ? MonoMac.AppKit.NSCellStateValue.On
                    : MonoMac.AppKit.NSCellStateValue.Off;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }

        public override void UpdateModelToView()
        {
            base.UpdateModelToView();
            if (ViewModel == null)
                return;

            // ViewModel.Value must hold a boxed bool here, because null or another type makes the
            // cast throw.
            Value = (bool) ViewModel.Value;
            ButtonCheckBox.Enabled = ViewModel.IsEnabled;
        }

        protected override void OnViewModelPropertyChanged(object sender,
                                                           System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnViewModelPropertyChanged(sender, e);
            switch (e.PropertyName)
            {
                // ValueProperty is inherited from the base cell view. Other property names are
                // left to the base handler.
                case ValueProperty:
                    Value = (bool) ViewModel.Value;
                    break;
            }
        }

        [MonoMac.Foundation.Action("OnButtonCheckBoxClicked:")]
        private void OnButtonCheckBoxClicked(MonoMac.Foundation.NSObject sender)
        {
            if (ViewModel == null)
                return;
            // AppKit toggles a checkbox's state before it sends the action, so Value already holds
            // the new state here.
            ViewModel.SetInputValue(Value);
        }

        #region Outlets

        [MonoMac.Foundation.Outlet]
        public MonoMac.AppKit.NSButton ButtonCheckBox { get; set; }

        #endregion

        private void ReleaseDesignerOutlets()
        {
            if (ButtonCheckBox != null)
            {
                ButtonCheckBox.Dispose();
                ButtonCheckBox = null;
            }
        }
    }
}
