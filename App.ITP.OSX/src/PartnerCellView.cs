/*
 * A table cell that shows one Partner with an icon, an editable name, a check mark when the
 * partner is modified and a delete button. Populate binds the model and its row index. Name edits
 * are written into the model and reported to Controller by that index, and the delete button asks
 * Controller to delete the row. SetAsSelected tints the name, shows delete only for a selected row
 * that allows it, and makes the name editable and focused.
 */
using System;
using App.ITP.Common.Externals;
using Lib.OSX;
using MonoMac.AppKit;
using MonoMac.Foundation;
using System.Threading.Tasks;

namespace App.ITP.OSX
{
    [Register ("PartnerCellView")]
    public partial class PartnerCellView : Lib.OSX.AppCore.CANibContentView
    {
        // contextual properties
        public DataEntryModeViewController Controller { get; set; }
      
        #region Lifecycle
        
        public PartnerCellView()
        {
        }

		protected override void LoadContentView ()
		{
            // enable CALayer for all background drawings
		    WantsLayer = true;

			base.LoadContentView ();
        }
        
		public override void AwakeFromNib ()
		{
            base.AwakeFromNib ();

            ImageViewIcon.SetImageResource ("App.ITP.OSX.Resources.partner.png", GetType().Assembly);
            ImageViewCheck.SetImageResource ("App.ITP.OSX.Resources.Check.png", GetType().Assembly);
            Lib.OSX.StyleHelper.StyleHintButton(ButtonRight, "App.ITP.OSX.Resources.btnRedDelete.png", GetType().Assembly);
            
            // Keeps the nib's default text colour so SetAsSelected can restore it when the cell is
            // deselected.
            _normalTextColor = TxtTitle.TextColor;
            
            ButtonRight.Clicked += HandleButtonRightClicked;
            TxtTitle.Changed += TextFieldTitle_Changed;
        }

		#endregion
        
        #region Actions
        
        NSColor _normalTextColor;
        Partner _partner;
        int _index; 
        bool _editable;
        bool _canDelete;

        public void Populate(Partner model, int row, bool editabel, bool canDelete)
        {
            _partner = model;

            TxtTitle.StringValue = _partner.Name;
            _index = row;
            
            _editable = editabel;
            _canDelete = canDelete;

            ImageViewCheck.Hidden = !model.IsModified;
            // Delete is shown whenever deletion is allowed; SetAsSelected, called next by the
            // table source, narrows this to the selected row.
            ButtonRight.Hidden = !_canDelete;
        }

        void TextFieldTitle_Changed (object sender, EventArgs e)
        {
            _partner.Name = TxtTitle.StringValue;
            
            Controller.UpdatePartnerName(_index, _partner.Name);
        }

        void HandleButtonRightClicked (object sender, EventArgs args)
        {
            Controller.DeletePartner(_index);
        }

        /// <summary>
        /// async void: the caller does not wait for the focus step to finish.
        /// </summary>
        public async void SetAsSelected(bool selected)
        {
            TxtTitle.TextColor = selected ? Resources.Colors.APP_TINT : _normalTextColor;
            ButtonRight.Hidden = !selected || !_canDelete;

            var editable = _editable && selected;
            TxtTitle.Editable = editable;
            
            if (editable)
            {
                // Focus is requested after a 30 ms pause, and BecomeFirstResponder is dispatched
                // to the main thread whatever thread resumes after the await.
                await Task.Delay(30);

                // set the focus
                InvokeOnMainThread(() => TxtTitle.BecomeFirstResponder());
            }
        }
        
        #endregion
    }
}
