/*
 * Binds a panel of office-use discount controls to the parent's project. Each button and the value
 * field write straight into the project and ask the parent to persist, and SyncView then redraws
 * every control from the project. The three discount-mode buttons all map onto one OfficeUseState,
 * so picking one unchecks the others on the next redraw. The parent is held weakly, and every path
 * does nothing when the parent or its project is missing.
 */
using System;

using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.CoreAnimation;

using Lib.OSX;
using Lib.OSX.AppCore;
using App.JalvaVan.Common.Externals;

namespace App.JalvaVan.OSX
{
	using ViewHelper = Lib.OSX.AppCore.ViewHelper;

	[Register("OfficeUsePanelViewController")]
	public partial class OfficeUsePanelViewController : CANibViewController
	{
		/// <summary>
		/// Holds the parent without keeping it alive, so Parent can return null once the parent is
		/// collected.
		/// </summary>
		WeakReference _weakParent;

		public ModifyBusinessProjectViewController Parent
		{
			get { return _weakParent == null ? null : (ModifyBusinessProjectViewController)_weakParent.Target; }
			set
			{
				// Retargets the existing reference instead of allocating a new one.
				if (_weakParent != null) _weakParent.Target = value;
				else _weakParent = new WeakReference(value);
			}
		}

		public OfficeUsePanelViewController(ModifyBusinessProjectViewController parent)
			: base(typeof(OfficeUsePanelView), null)
		{
			Parent = parent;
			// Parent is assigned first because SyncView does nothing without one.
			SyncView();
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			TextFieldCurrentNetTotalValue.Editable = false;
			// Runs again here because this is where the nib's controls are in place.
			SyncView();
		}
		public override void ViewDidMoveToWindow(NSView view)
		{
			base.ViewDidMoveToWindow(view);
			// Detaching first keeps the handler from being attached twice, and it is reattached
			// only while the view sits in a window.
			TextFieldValue.Changed -= OnEditingChanged;
			if (View.Window != null) TextFieldValue.Changed += OnEditingChanged;
		}
		void OnEditingChanged(object sender, EventArgs e)
		{
			double n;
			if (double.TryParse(TextFieldValue.StringValue, out n))
			{
				OfficeDiscountValue = n;
				// Example: typing "12." parses to 12 and stores "12." here, so the next SyncView
				// writes back "12." instead of "12" and the user can keep typing decimals.
				if (TextFieldValue.StringValue.EndsWith("."))
				{
					_discountValueString = n + ".";
				}
				else
				{
					_discountValueString = string.Empty;
				}
				ViewHelper.SetupValidState(TextFieldValue, true);
				PersistChanges();
			}
			else
			{
				// On a failed parse the field is only marked invalid, and the project keeps its
				// last good value.
				ViewHelper.SetupValidState(TextFieldValue, false);
			}
		}

		public void SyncView()
		{
			var parent = Parent;
			if (parent == null) return;
			// The value field shows only when a discount mode is chosen, and the net total shows
			// only while the running sum is on.
			LabelValue.Hidden = TextFieldValue.Hidden = !OfficePropertyOnRadioOptionChecked;
			LabelCurrentNetTotal.Hidden = TextFieldCurrentNetTotalValue.Hidden = LabelCurrentNetTotalCurrencySymbol.Hidden = !OfficeUseRunningSumChecked;
			// Implicit animations are turned off so the many state changes apply at once.
			CATransaction.Begin();
			CATransaction.DisableActions = true;
			ButtonRunningSum.State = OfficeUseRunningSumChecked ? NSCellStateValue.On : NSCellStateValue.Off;
			ButtonFixedDiscount.State = OfficeFixedDiscountChecked ? NSCellStateValue.On : NSCellStateValue.Off;
			ButtonFinalFigure.State = OfficeFinalFirgureChecked ? NSCellStateValue.On : NSCellStateValue.Off;
			ButtonDiscountPercent.State = OfficeDiscountPercentageChecked ? NSCellStateValue.On : NSCellStateValue.Off;
			// The pending text is used once and then cleared, so later redraws format the stored
			// number again.
			if (_discountValueString == string.Empty)
			{
				TextFieldValue.StringValue = OfficeDiscountValue.ToString();
			}
			else
			{
				TextFieldValue.StringValue = _discountValueString;
				_discountValueString = string.Empty;
			}
			TextFieldCurrentNetTotalValue.StringValue = DisplayUtils.FormatPrice(OfficeUseValueTotal);
			LabelCurrentNetTotalCurrencySymbol.StringValue = parent.CurrencySymbol ?? string.Empty;
			ButtonShowDiscount.State = OfficeShowDiscountOnProposalChecked ? NSCellStateValue.On : NSCellStateValue.Off;
			// Every button and the value field follow the parent's PanelEditable flag.
			ButtonRunningSum.Enabled = ButtonFixedDiscount.Enabled = ButtonFinalFigure.Enabled = ButtonDiscountPercent.Enabled = ButtonShowDiscount.Enabled = parent.PanelEditable;
			ControlUtils.EnableTextField(TextFieldValue, parent.PanelEditable, false);
			ViewHelper.SetupValidState(TextFieldValue, true);
			CATransaction.DisableActions = true;
			CATransaction.Commit();
		}
		#region logic to synchronize the controls
		public YourBusinessProject Project
		{
			get
			{
				var parent = Parent;
				return parent != null ? Parent.Project : null;
			}
		}
		public bool OfficeUseRunningSumChecked
		{
			get
			{
				var project = Project;
				if (project == null) return false;
				return project != null ? project.OfficeUseRunningSum : false;
			}
			set
			{
				var project = Project;
				if (project == null) return;
				// An unchanged value returns early, so nothing is persisted for a no-op.
				if (value == project.OfficeUseRunningSum) return;
				project.OfficeUseRunningSum = value;
				PersistChanges();
			}
		}
		public bool OfficeFixedDiscountChecked
		{
			get
			{
				var project = Project;
				if (project == null) return false;
				return project != null && project.OfficeUseState == YourBusinessProject.OfficeUseStates.FixedDiscount;
			}
			set
			{
				var project = Project;
				if (project == null) return;
				if (value == OfficeFixedDiscountChecked) return;
				// Setting true replaces whatever mode was current. Setting false falls back to
				// None only if this mode is still the current one.
				if (value) project.OfficeUseState = YourBusinessProject.OfficeUseStates.FixedDiscount;
				else if (project.OfficeUseState == YourBusinessProject.OfficeUseStates.FixedDiscount) project.OfficeUseState = YourBusinessProject.OfficeUseStates.None;
				PersistChanges();
			}
		}
		public bool OfficePropertyOnRadioOptionChecked
		{
			get
			{
				var project = Project;
				if (project == null) return false;
				// True for any of the three modes, which is what shows the value field.
				return project.OfficeUseState != YourBusinessProject.OfficeUseStates.None;
			}
		}
		public double OfficeDiscountValue
		{
			get
			{
				var project = Project;
				if (project == null) return 0;
				return project.OfficeUseValue;
			}
			set
			{
				var project = Project;
				if (project == null) return;
				// Does not persist by itself; OnEditingChanged persists right after setting it.
				project.OfficeUseValue = value;
			}
		}
		public double OfficeUseValueTotal
		{
			get
			{
				var project = Project;
				if (project == null) return 0;
				return project.OfficeUseTotal;
			}
		}

		public bool OfficeDiscountPercentageChecked
		{
			get
			{
				var project = Project;
				if (project == null) return false;
				return project.OfficeUseState == YourBusinessProject.OfficeUseStates.DiscountPercentage;
			}
			set
			{
				var project = Project;
				if (project == null) return;
				if (value == OfficeDiscountPercentageChecked) return;
				if (value) project.OfficeUseState = YourBusinessProject.OfficeUseStates.DiscountPercentage;
				else if (project.OfficeUseState == YourBusinessProject.OfficeUseStates.DiscountPercentage) project.OfficeUseState = YourBusinessProject.OfficeUseStates.None;
				PersistChanges();
			}
		}
		public bool OfficeFinalFirgureChecked
		{
			get
			{
				var project = Project;
				if (project == null) return false;
				return project.OfficeUseState == YourBusinessProject.OfficeUseStates.FinalFigure;
			}
			set
			{
				var project = Project;
				if (project == null) return;
				if (value == OfficeFinalFirgureChecked) return;
				// The equality check above means false only gets here when FinalFigure is current,
				// so resetting to None clears only this mode.
				if (value) project.OfficeUseState = YourBusinessProject.OfficeUseStates.FinalFigure;
				else project.OfficeUseState = YourBusinessProject.OfficeUseStates.None;
				PersistChanges();
			}
		}
		public bool OfficeShowDiscountOnProposalChecked
		{
			get
			{
				var project = Project;
				if (project == null) return false;
				return project.OfficeUseDiscountShownProposal;
			}
			set
			{
				var project = Project;
				if (project == null) return;
				if (value == OfficeShowDiscountOnProposalChecked) return;
				project.OfficeUseDiscountShownProposal = value;
				PersistChanges();
			}
		}

		/// <summary>
		/// Empty means no pending text. Otherwise it holds typed input ending in a decimal point,
		/// waiting to be restored once.
		/// </summary>
		string _discountValueString = string.Empty;
		#endregion

		void PersistChanges()
		{
			var parent = Parent;
			// Saving is left to the parent. Without one, changes stay in the project only.
			if (parent != null) parent.PersistChanges();
		}

		#region actions
		[Action("OnButtonDiscountPercentClicked:")]
		void OnButtonDiscountPercentClicked(NSButton sender)
		{
			// SyncView runs here, so the value field's visibility is refreshed right after this
			// click.
			OfficeDiscountPercentageChecked = sender.State == NSCellStateValue.On;
			SyncView();
		}

		[Action("OnButtonFinalFigureClicked:")]
		void OnButtonFinalFigureClicked(NSButton sender)
		{
			// Example: clicking this while Fixed Discount is on sets the state to FinalFigure, and
			// SyncView then turns the Fixed Discount button off.
			OfficeFinalFirgureChecked = sender.State == NSCellStateValue.On;
			SyncView();
		}

		[Action("OnButtonFixedDiscountClicked:")]
		void OnButtonFixedDiscountClicked(NSButton sender)
		{
			OfficeFixedDiscountChecked = sender.State == NSCellStateValue.On;
			SyncView();
		}

		[Action("OnButtonRunningSumClicked:")]
		void OnButtonRunningSumClicked(NSButton sender)
		{
			// The running sum is a separate flag from the modes, so this button leaves the mode
			// buttons unchanged.
			OfficeUseRunningSumChecked = sender.State == NSCellStateValue.On;
			SyncView();
		}

		[Action("OnButtonShowDiscountClicked:")]
		void OnButtonShowDiscountClicked(NSButton sender)
		{
			OfficeShowDiscountOnProposalChecked = sender.State == NSCellStateValue.On;
			SyncView();
		}
		#endregion
	}
}
