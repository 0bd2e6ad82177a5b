/*
 * Runs the solution comparison screen from a nib. The header bar's buttons and the top hint button
 * pass their actions to the controller given at construction. Begin fills the scroll view with a
 * newly built comparison table. AwakeFromNib and Begin use the outlets, so the nib must be loaded
 * before either runs.
 */
using System;
using MonoMac.AppKit;
using MonoMac.Foundation;
using App.RP.Common.ShowYourSolutionMode;
using Lib.Common;
using Lib.Common.Modes;
using Lib.OSX;
using Lib.OSX.AppCore;
using System.Collections.Generic;
using App.RP.Common.Externals;

namespace App.RP.OSX
{
	[Register("ShowYourSolutionModeViewController")]
	public class ShowYourSolutionModeViewController : CANibViewController, IShowYourSolutionModeUserInterface
	{
		public ShowYourSolutionModeViewController(IShowYourSolutionModeController controller) : base(typeof(ShowYourSolutionModeView), null)
		{			
			this.Controller = controller;
		}
		/// <summary>
		/// Set once in the constructor; all header and hint buttons call through it.
		/// </summary>
		public IShowYourSolutionModeController Controller { get; private set; }

		#region Outlets + Actions

		#region Outlets

		[Outlet]
		private CACocoaButton BtnHintTop { get; set; }

		[Outlet]
		private HeaderButtonsView HeaderView { get; set; }

		[Outlet]
		private NSScrollView ScrollViewBody { get; set; }

		/// <summary>
		/// Disposes each outlet that is still set and clears it, so a repeated call does nothing
		/// more.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (HeaderView != null)
			{
				HeaderView.Dispose();
				HeaderView = null;
			}

			if (ScrollViewBody != null)
			{
				ScrollViewBody.Dispose();
				ScrollViewBody = null;
			}

			if (BtnHintTop != null)
			{
				BtnHintTop.Dispose();
				BtnHintTop = null;
			}
		}

		#endregion

		#endregion

		#region Life cicle of view

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// The back button goes to the illustration screen through the controller.
			this.HeaderView.LeftHeaderButtonViewModels = new[] {
				new HeaderButtonViewModel(ButtonTypeEnum.Dashboard, ShowDashboard, true),
				new HeaderButtonViewModel(ButtonTypeEnum.BackButton, GoBack, true)
			};

			this.HeaderView.RightHeaderButtonViewModels = new[] {
				new HeaderButtonViewModel(ButtonTypeEnum.CustomSolution, ShowCustomSolution, true),
				new HeaderButtonViewModel(ButtonTypeEnum.Calculator, ShowPricing, true),
			};

			StyleHelper.StyleHintButton(this.BtnHintTop, "App.RP.OSX.Resources.ic_question_mark.png", this.GetType().Assembly);

			// The hint is fetched from the controller at click time and shown against this
			// controller's view.
			this.BtnHintTop.Clicked += (sender, e) =>
			{
  				HintUIHelper.SharedInstance.ShowModal(View, this.Controller.GetYourSolutionsHint());
			};
		}

		public override void UpdateTitleView()
		{
			base.UpdateTitleView();
			// Copies Title into the header bar's label.
			this.HeaderView.LabelTitle.StringValue = this.Title;
		}

		#endregion

		#region Private methods for button header

		void ShowCustomSolution()
		{
			this.Controller.ShowCustomSolution();
		}

		void ShowPricing()
		{
			this.Controller.ShowPricing();
		}

		void GoBack()
		{
			this.Controller.ShowIllustration();
		}

		void ShowDashboard()
		{
			this.Controller.ShowDashboard();
		}

		#endregion

		#region IViewUserInterface implementation

		public void ShowAlertPopup(string title, string message, Action callbackClose)
		{
			AlertHelper.ShowMessage(title, message, callbackClose, null);
		}

		#endregion

		#region IShowYourSolutionUserInterface implementation

		/// <summary>
		/// Each call builds a new content view and replaces the scroll view's document, dropping
		/// earlier figures. The frame set in Build decides how far the view scrolls.
		/// </summary>
		public void Begin(string title, string currencySymbol, IList<Solution> solutions, bool includeAlpha)
		{
			Title = title;

			var contentView = new ShowYourSolutionModeContentView();
			contentView.Build(Controller, currencySymbol, solutions);

			this.ScrollViewBody.DocumentView = contentView;
		}

		#endregion
	}
}
