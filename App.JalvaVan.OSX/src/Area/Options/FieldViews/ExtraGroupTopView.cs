/*
 * Top row view for an extra group, bound to an ExtraGroupTopViewModel, with a default switch and
 * an add-new control. Assigning the view model copies IsDefault and IsEnabled into the switch and
 * builds a new CategoryAddNewViewModel around the model's add command. Toggling the switch writes
 * the new state back to IsDefault.
 */
using MonoMac.AppKit;
using MonoMac.Foundation;
using System;
using System.CodeDom.Compiler;
using Lib.OSX.AppCore;
using App.JalvaVan.OSX.Area.Options.FieldViewModels;

namespace App.JalvaVan.OSX.Area.Options.FieldViews
{
    [Register ("ExtraGroupTopView")]
    public partial class ExtraGroupTopView : OptFieldView
    {
        public ExtraGroupTopView () {
        }

        /// <summary>
        /// Hides the base property to return the typed model, so the getter's cast throws if a
        /// different OptFieldViewModel subtype was assigned.
        /// </summary>
        public new ExtraGroupTopViewModel ViewModel {
            get {
                return (ExtraGroupTopViewModel) base.ViewModel;
            }
            set {
                base.ViewModel = value;
            }
        }

        public override void AwakeFromNib ()
        {
            base.AwakeFromNib ();
            // Subscribed once here, so the handler stays attached for the life of the view.
            SwitchViewIsDefault.OnChanged += OnSwitchDefaultOnChanged;
        }

        void OnSwitchDefaultOnChanged (object sender, EventArgs e)
        {
            if (ViewModel == null) {
                return;
            }
            ViewModel.IsDefault = SwitchViewIsDefault.On;
        }

        protected override void SetViewModel (OptFieldViewModel value)
        {
            base.SetViewModel (value);
            if (ViewModel == null) {
                return;
            }
            // A new add-new view model is created on every assignment, so it follows the enabled
            // state of the current model.
            CategoryAddNewView.ViewModel = new CategoryAddNewViewModel (ViewModel.AddNewCommand) {
                IsEnabled = ViewModel.IsEnabled
            };
            SwitchViewIsDefault.On = ViewModel.IsDefault;
            SwitchViewIsDefault.IsEnabled = ViewModel.IsEnabled;
        }
    }
}
