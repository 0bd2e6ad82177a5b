/*
 * A percentage option field whose behaviour all comes from BaseTextFieldView.
 */
using MonoMac.Foundation;

// ReSharper disable once CheckNamespace
namespace App.JalvaVan.OSX.Area.Options.FieldViews
{
    [Register("PercentageFieldView")]
    public class PercentageFieldView : BaseTextFieldView
    {
        public PercentageFieldView()
        {
        }
    }
}
