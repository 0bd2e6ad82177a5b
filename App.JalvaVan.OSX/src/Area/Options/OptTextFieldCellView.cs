/*
 * Each time a view model is assigned, this text cell makes its field non-selectable with no
 * background if the view model is read-only. Otherwise the field is selectable and draws its
 * background.
 */
using App.JalvaVan.OSX.Area.Options.FieldViewModels;
using MonoMac.AppKit;

namespace App.JalvaVan.OSX.Area.Options
{
    [MonoMac.Foundation.Register("OptTextFieldCellView")]
    public class OptTextFieldCellView : OptTextCellView
    {
        protected override void SetViewModel(OptFieldCellViewModel value)
        {
            base.SetViewModel(value);
            if (value == null)
                return;
            if (value.IsReadOnly)
            {
                TextField.Selectable = false;
                TextField.DrawsBackground = false;
            }
            else
            {
                TextField.Selectable = true;
                TextField.DrawsBackground = true;
            }
        }
    }
}
