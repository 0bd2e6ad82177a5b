/*
 * Image-button table cell that shows the edit icon and, when clicked, asks its view model to start
 * editing through Edit(null). GetCacheXibType returns OptImageButtonCellView's type rather than
 * its own.
 */
using System;

namespace App.JalvaVan.OSX.Area.Options.FieldViews
{
    public class OptEditDescriptionCellView : OptImageButtonCellView
    {
        public OptEditDescriptionCellView()
        {
        }

        protected override Type GetCacheXibType()
        {
            return typeof(OptImageButtonCellView);
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            SetImageResource("App.JalvaVan.OSX.Resources.Edit2.png", null);
        }

        protected override void OnButtonImageClicked()
        {
            var viewModel = ViewModel;
            if(viewModel == null) {
                return ;
            }

            viewModel.Edit(null);
        }
    }
}
