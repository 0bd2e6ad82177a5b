namespace App.JalvaVan.OSX
{
    partial class PaymentMethodPanelView
    {
        void ReleaseDesignerOutlets ()
        {
        }
    }
}
