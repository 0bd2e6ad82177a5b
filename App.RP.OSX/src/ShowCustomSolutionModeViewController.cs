/*
 * Shows a custom-solution breakdown and lets the user edit three route amounts and their on/off
 * switches. Each edit reads the inputs into a route entry, passes it to the provider callback
 * given to Begin, and redraws from the returned solution. The best tax and best net buttons start
 * a search through the controller. Progress callbacks repaint the figures in place, and the final
 * callback restores the controls and recomputes from the inputs. _customSolution is the shared
 * state that every update replaces and FillData reads, so Begin must run before any input event
 * fires.
 */
using System;
using System.Collections.Generic;
using App.RP.Common.Externals;
using App.RP.Common.ShowCustomSolutionMode;
using MonoMac.Foundation;
using Lib.Common.Modes;
using Lib.OSX;
using Lib.OSX.AppCore;

namespace App.RP.OSX
{
	[Register("ShowCustomSolutionModeViewController")]
	public partial class ShowCustomSolutionModeViewController : CANibViewController, IShowCustomSolutionModeUserInterface
	{
		string _currencySymbol;
		double _totalAmount;
		/// <summary>
		/// Current solution. Begin, DoManualUpdateSolution and DoUpdateBestResult replace it, and
		/// FillData renders whatever it holds.
		/// </summary>
		CustomSolution _customSolution;
		ScenariosTableViewSource _scenariosTableViewSource;
		IShowCustomSolutionModeController _controller;
		/// <summary>
		/// Created on first use and then reused, so every call of GetRouteEntryFromUI overwrites
		/// the same instance before passing it to the provider.
		/// </summary>
		CustomRouteEntry _customRouteEntry;
		/// <summary>
		/// Set in Begin. Input handlers invoke it directly, so it must be assigned before any text
		/// field or switch changes.
		/// </summary>
		Func<CustomRouteEntry, CustomSolution> _updateRouteProvider;
		/// <summary>
		/// Decides which of the two buttons UpdateControlsState turns into the Cancel button while
		/// a search runs.
		/// </summary>
		bool _isTaxResult;
		/// <summary>
		/// Ensures the running-state controls are applied only once per search, on the first
		/// non-final progress callback.
		/// </summary>
		bool _isStartedRunning;
		bool _editable;
		int _selectedScenario;

		public ShowCustomSolutionModeViewController(IShowCustomSolutionModeController controller)
			: base(typeof(ShowCustomSolutionModeView))
		{
			_controller = controller;
		}

		protected override void Intialize()
		{
			base.Intialize();
			_selectedScenario = 0;
			// The source lives for the controller's lifetime. AwakeFromNib attaches it to the
			// table, and FillData replaces its Scenarios on each full fill.
			_scenariosTableViewSource = new ScenariosTableViewSource();
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			// GoBack also calls ShowIllustration, so both left header buttons lead to the same
			// controller call.
			HeaderView.LeftHeaderButtonViewModels = new HeaderButtonViewModel[]{
				new HeaderButtonViewModel(ButtonTypeEnum.Illustration, () => _controller.ShowIllustration()),
				new HeaderButtonViewModel(ButtonTypeEnum.Back, GoBack)
			};
			HeaderView.RightHeaderButtonViewModels = new HeaderButtonViewModel[]{ new HeaderButtonViewModel(ButtonTypeEnum.Pricing, ShowPricing) };

			ButtonBonusRouteHint.Clicked += (sender, e) =>
			{

				// The first two hint handlers anchor the popup on the clicked button. The later
				// ones anchor it on the whole View.
				var hint = _controller.GetBonusRouteHint();
				HintUIHelper.SharedInstance.ShowModal(sender as MonoMac.AppKit.NSView, hint);
			};


			ButtonRareOfPersonalTaxHint.Clicked += (sender, e) =>
			{
				var hint = _controller.GetEffectiveRatePersonalTaxHint();
				HintUIHelper.SharedInstance.ShowModal(sender as MonoMac.AppKit.NSView, hint);
			};

			BtnHintCustomSolution.Clicked += (sender, e) =>
			{
				HintUIHelper.SharedInstance.ShowModal(View, _controller.GetCustomSolutionHint());
			};
			BtnAlphaRouteHInt.Clicked += (sender, e) =>
			{
				HintUIHelper.SharedInstance.ShowModal(View, _controller.GetAlphaIndexTradesRouteHint());
			};
			BtnInterestRouteHint.Clicked += (sender, e) =>
			{
				HintUIHelper.SharedInstance.ShowModal(View, _controller.GetInterestRouteHint());
			};
			BtnDividendRouteHint.Clicked += (sender, e) =>
			{
				HintUIHelper.SharedInstance.ShowModal(View, _controller.GetDividendRouteHint());
			};
			BtnHintEditDistributeAmounts.Clicked += (sender, e) =>
			{
				HintUIHelper.SharedInstance.ShowModal(View, _controller.GetEditDistributeAmountsHint());
			};
			BtnBestTaxResultHint.Clicked += (sender, e) =>
			{
				HintUIHelper.SharedInstance.ShowModal(View, _controller.GetBestTaxResultHint());
			};
			BtnBestNetResultHint.Clicked += (sender, e) =>
			{
				HintUIHelper.SharedInstance.ShowModal(View, _controller.GetBestNetResultHint());
			};
			BtnPotentialTaxSavingHint.Clicked += (sender, e) =>
			{
				HintUIHelper.SharedInstance.ShowModal(View, _controller.GetPotentialTaxSavingCustomSolutionHint());
			};

			// bind events
			TextFieldDividendRoute.Changed += (sender, e) =>
			{
				// Every text or switch change triggers a full synchronous recompute through the
				// provider, followed by a redraw.
				DoManualUpdateSolution();
			};

			TextFieldInterestRoute.Changed += (sender, e) =>
			{
				DoManualUpdateSolution();
			};

			TextFieldAlchemyDirect.Changed += (sender, e) =>
			{
				DoManualUpdateSolution();
			};

			SwitchViewAlchemyDirect.OnChanged += (sender, e) =>
			{
				DoManualUpdateSolution();

			};
			SwitchViewDividendRoute.OnChanged += (sender, e) =>
			{
				DoManualUpdateSolution();

			};
			SwitchViewInterestRoute.OnChanged += (sender, e) =>
			{
				DoManualUpdateSolution();

			};

			// Tag 1 marks the idle state, where a click starts a search. UpdateControlsState sets
			// Tag 0 while running so that the same button's click cancels.
			ButtonBestNetResult.Tag = 1;
			ButtonBestTaxResult.Tag = 1;
			ButtonBestNetResult.Clicked += (sender, e) =>
			{
				ExeBestResultStatement(sender, false);
			};

			ButtonBestTaxResult.Clicked += (sender, e) =>
			{
				ExeBestResultStatement(sender, true);
			};


			TableViewBestResult.Source = _scenariosTableViewSource;
			TableViewBestResult.SelectionHighlightStyle = MonoMac.AppKit.NSTableViewSelectionHighlightStyle.None;
			// With empty selection disallowed, the table always keeps a row selected, and that row
			// index is passed to the best-result searches.
			TableViewBestResult.AllowsEmptySelection = false;

			StyleView();
		}

		public override void ViewDidMoveToWindow(MonoMac.AppKit.NSView view)
		{
			base.ViewDidMoveToWindow(view);
			// Styling is reapplied each time the view enters a window, as well as once in
			// AwakeFromNib.
			StyleView();
		}

		void StyleView()
		{
			StyleHelper.StyleRoundedButton(ButtonBestTaxResult, Resources.Colors.APP_TINT_CGCOLOR, 5, MonoMac.AppKit.NSFont.BoldSystemFontOfSize(11));
			StyleHelper.StyleRoundedButton(ButtonBestNetResult, Resources.Colors.APP_TINT_CGCOLOR, 5, MonoMac.AppKit.NSFont.BoldSystemFontOfSize(11));
			// btn hint
			StyleHelper.StyleHintButton(ButtonBonusRouteHint, "App.RP.OSX.Resources.ic_question_mark.png", GetType().Assembly);
			StyleHelper.StyleHintButton(ButtonRareOfPersonalTaxHint, "App.RP.OSX.Resources.ic_question_mark.png", GetType().Assembly);
			StyleHelper.StyleHintButton(BtnHintCustomSolution, "App.RP.OSX.Resources.ic_question_mark.png", GetType().Assembly);
			StyleHelper.StyleHintButton(BtnAlphaRouteHInt, "App.RP.OSX.Resources.ic_question_mark.png", GetType().Assembly);
			StyleHelper.StyleHintButton(BtnInterestRouteHint, "App.RP.OSX.Resources.ic_question_mark.png", GetType().Assembly);
			StyleHelper.StyleHintButton(BtnDividendRouteHint, "App.RP.OSX.Resources.ic_question_mark.png", GetType().Assembly);
			StyleHelper.StyleHintButton(BtnHintEditDistributeAmounts, "App.RP.OSX.Resources.ic_question_mark.png", GetType().Assembly);
			StyleHelper.StyleHintButton(BtnBestTaxResultHint, "App.RP.OSX.Resources.ic_question_mark.png", GetType().Assembly);
			StyleHelper.StyleHintButton(BtnBestNetResultHint, "App.RP.OSX.Resources.ic_question_mark.png", GetType().Assembly);
			StyleHelper.StyleHintButton(BtnPotentialTaxSavingHint, "App.RP.OSX.Resources.ic_question_mark.png", GetType().Assembly);

			SwitchViewAlchemyDirect.TintColor = Resources.Colors.APP_TINT;
			SwitchViewDividendRoute.TintColor = Resources.Colors.APP_TINT;
			SwitchViewInterestRoute.TintColor = Resources.Colors.APP_TINT;
		}

		void ShowPricing()
		{
			_controller.ShowPricing();
		}

		void GoBack()
		{
			_controller.ShowIllustration();
		}

		void ShowDashboard()
		{
			_controller.ShowDashboard();
		}

		public override void UpdateTitleView()
		{
			base.UpdateTitleView();
			// A null Title is shown as an empty label rather than left unset.
			HeaderView.LabelTitle.StringValue = Title ?? string.Empty;
		}

		public void Begin(string title, bool editable, string currencySymbol, double totalAmount, CustomSolution customSolution, Func<CustomRouteEntry, CustomSolution> updateRouteProvider, bool includeAlpha)
		{
			Title = title;
			_editable = editable;
			_currencySymbol = currencySymbol;
			_totalAmount = totalAmount;
			_customSolution = customSolution;
			_updateRouteProvider = updateRouteProvider;
			// Fields are stored first, so FillData on the main thread reads the new solution and
			// currency symbol.
			InvokeOnMainThread(() =>
			{
				FillData();
			});
		}

		public void ShowWarningMessage(string message)
		{
			InvokeOnMainThread(() =>
			{
				InvokeOnMainThread(() =>
				{
					AlertHelper.ShowMessage(message);
				});
			});
		}

		public void ShowProgressMessage(string message)
		{
			InvokeOnMainThread(delegate
			{
				LabelProgress.StringValue = message;
			});
		}

		public void ShowAlertConfirm(string title, string message, Action callBackOK)
		{
			AlertHelper.ShowAlertConfirm(title, message, callBackOK);
		}

		/// <summary>
		/// fillAll is false during search progress. That refreshes figures and input texts but
		/// leaves the total, the switches and the scenario table alone, so selection and switch
		/// positions hold mid-run.
		/// </summary>
		void FillData(bool fillAll = true)
		{
			// Editability is reapplied on every fill, which also overrides the enabled states left
			// by UpdateControlsState.
			ControlUtils.EnableTextField(TextFieldAlchemyDirect, _editable);
			ControlUtils.EnableTextField(TextFieldDividendRoute, _editable);
			ControlUtils.EnableTextField(TextFieldInterestRoute, _editable);
			SwitchViewAlchemyDirect.IsEnabled = _editable;
			SwitchViewDividendRoute.IsEnabled = _editable;
			SwitchViewInterestRoute.IsEnabled = _editable;
			ButtonBestNetResult.Enabled = _editable;
			ButtonBestTaxResult.Enabled = _editable;
			TableViewBestResult.Enabled = _editable;


			var solution = _customSolution.Solution;

			LabelCurrencySymbol1.StringValue = string.Format("Your results ({0})", _currencySymbol);
			LabelCurencySymbol2.StringValue = string.Format("{0} or %", _currencySymbol);

			FormatCurrencyNoZeroes(LabelProfitBeforeDirectorSalary, solution.ProfitBeforeDirectorSalary);
			FormatCurrencyNoZeroes(LabelLessDirectorSalary, solution.LessDirectorSalary);
			FormatCurrencyNoZeroes(LabelLessEmplyerNicWas, solution.LessEmployersNICWas);
			FormatCurrencyNoZeroes(LabelExistingProfitChargeableToCorTax, solution.ExistingProfitChareableToCorporationTax);
			FormatCurrencyNoZeroes(LabelLessBonus, solution.LessBonus);
			FormatCurrencyNoZeroes(LabelEmployersNic, solution.LessEmployersNIC);
			FormatCurrencyNoZeroes(LabelThirdPartyFees, solution.LessThirdPartyFees);
			FormatCurrencyNoZeroes(LabelLessInterestOnLoanAccounts, solution.LessInterestOnLoanAccounts);
			FormatCurrencyNoZeroes(LabelLessAlchemyDirectTrade, solution.LessHedgeFundTrade);
			FormatCurrencyNoZeroes(LabelResisedProfitChareableToCorTax, solution.RevisedProfitChareableToCorporationTax);
			FormatCurrencyNoZeroes(LabelCorTax, solution.LessCorporationTax);
			FormatCurrencyNoZeroes(LabelDividend, solution.LessDividend);
			FormatCurrencyNoZeroes(LabelRetainedProfit, solution.RetainedProfit);
			FormatPercentLabel(LabelEffectRateOfPersonalTax, solution.EffectiveRateOfPersonalTax);
			FormatCurrencyNoZeroes(LabelAdditionalPersonalNIC, solution.AdditionalEmployeesNIC);
			FormatCurrencyNoZeroes(LabelAdditionalPersonalTax, solution.AdditionalPersonalTax);
			FormatCurrencyNoZeroes(LabelThirdPartyPersonalFees, solution.ThirdPartyPersonalFees);
			FormatCurrencyNoZeroes(LabelNetAmountRecieved, solution.NetAmountRecieved);
			FormatPercentLabel(LabelEffectiveRateOnExtractionInclFees, solution.EffectiveTaxRateOnExtractionIncludingFees);

			FormatCurrencyNoZeroes(LabelBonusRoute, _customSolution.BonusRoute);
			var dividendRouteEntry = _customSolution.CustomRouteEntry.DividendRoute;
			var interestRouteEntry = _customSolution.CustomRouteEntry.InterestRoute;
			var choiceHedgeFundRoute = _customSolution.CustomRouteEntry.HedgeFundRoute;
			FormatInput(TextFieldDividendRoute, dividendRouteEntry.Value);
			FormatInput(TextFieldInterestRoute, interestRouteEntry.Value);
			FormatInput(TextFieldAlchemyDirect, choiceHedgeFundRoute.Value);
			// Unlike the other figures, this value is formatted with the currency symbol and
			// without the zero-to-dash rule.
			LabelPotentialTaxSaving.StringValue = Helper.FormatDoubleToCurrencyForLabel(solution.PotentialTaxSaving, _currencySymbol);

			if (fillAll)
			{
				FormatCurrencyNoZeroes(LabelTotalAmountToDistribute, _totalAmount);

				SwitchViewDividendRoute.On = dividendRouteEntry.Enabled;
				SwitchViewInterestRoute.On = interestRouteEntry.Enabled;
				SwitchViewAlchemyDirect.On = choiceHedgeFundRoute.Enabled;

				// scenario
				_scenariosTableViewSource.Scenarios = _customSolution.Scenarios;
				if (TableViewBestResult != null)
				{
					// The row is read before ReloadData so the same index can be reselected after
					// the scenario list is replaced. For example, row 1 with four scenarios gives
					// Min(1, 4) = 1.
					_selectedScenario = TableViewBestResult.SelectedRow;
					TableViewBestResult.ReloadData();
					_selectedScenario = Math.Min(_selectedScenario, _customSolution.Scenarios.Count);
					TableViewBestResult.SelectRow(_selectedScenario, false);
				}
			}
		}

		/// <summary>
		/// Reads the switches and text fields, gets a new solution from the provider on the calling
		/// thread, then redraws fully on the main thread.
		/// </summary>
		void DoManualUpdateSolution()
		{
			var customRouteEntry = GetRouteEntryFromUI();
			_customSolution = _updateRouteProvider(customRouteEntry);
			InvokeOnMainThread(() =>
			{
				FillData();
			});
		}

		/// <summary>
		/// The selected scenario row is captured before the controller call. _isStartedRunning is
		/// reset so the first progress callback of this run switches the UI into the running state.
		/// </summary>
		void ExeBestResultStatement(object sender, bool isTaxResult)
		{
			var selectedRow = TableViewBestResult.SelectedRow;
			_isTaxResult = isTaxResult;
			_isStartedRunning = false;

			var button = sender as CAButton;
			// On Tag 1 a search starts, with DoUpdateBestResult as its progress and completion
			// callback. Any other tag means a search is running, so the click cancels it.
			if (button.Tag == 1)
			{
				if (_isTaxResult)
				{
					_controller.BestTaxResult(DoUpdateBestResult, selectedRow);
				}
				else
				{
					_controller.BestNetResult(DoUpdateBestResult, selectedRow);
				}
			}
			else
			{
				_controller.Cancel();
			}
		}

		/// <summary>
		/// Called by the controller, possibly off the main thread, so the UI work is marshalled.
		/// Each call first repaints the figures and inputs from the received solution.
		/// </summary>
		void DoUpdateBestResult(CustomSolution customSolution, bool isFinished)
		{
			_customSolution = customSolution;
			InvokeOnMainThread(() =>
			{
				FillData(false);
				if (isFinished)
				{
					// On finish, FillData(false) has already written the found amounts into the
					// text fields. DoManualUpdateSolution then reparses them, recomputes through
					// the provider and does a full fill, which also reapplies the _editable flags.
					UpdateControlsState(false);
					DoManualUpdateSolution();
				}
				else
				{
					// Only the first non-final callback changes the controls. Later progress calls
					// only repaint figures.
					if (!_isStartedRunning)
					{
						UpdateControlsState(true);
						_isStartedRunning = true;
					}
				}

			});
		}

		void UpdateControlsState(bool isRunning)
		{
			// Chosen before anything is hidden: this is the button that reappears as Cancel.
			var currentButton = _isTaxResult ? ButtonBestTaxResult : ButtonBestNetResult;

			ButtonBestTaxResult.Hidden = isRunning;
			ButtonBestNetResult.Hidden = isRunning;
			BtnBestTaxResultHint.Hidden = isRunning;
			BtnBestNetResultHint.Hidden = isRunning;

			// Tag 0 while running makes the next click on the visible button go to
			// _controller.Cancel in ExeBestResultStatement.
			ButtonBestTaxResult.Tag = isRunning ? 0 : 1;
			ButtonBestNetResult.Tag = isRunning ? 0 : 1;

			if (isRunning)
			{
				if (currentButton != null)
				{
					currentButton.Hidden = false;
					currentButton.Title = "Cancel";
				}
			}
			else
			{
				// Both titles are restored on stop because either button may have been relabelled
				// Cancel.
				ButtonBestTaxResult.Title = "BEST TAX RESULT";
				ButtonBestNetResult.Title = "BEST NET RESULT";
			}

			// Inputs and the table are locked for the whole run so the user cannot change the
			// entry or the selected scenario mid-search.
			SwitchViewAlchemyDirect.IsEnabled = !isRunning;
			SwitchViewDividendRoute.IsEnabled = !isRunning;
			SwitchViewInterestRoute.IsEnabled = !isRunning;
			TextFieldAlchemyDirect.Enabled = !isRunning;
			TextFieldDividendRoute.Enabled = !isRunning;
			TextFieldInterestRoute.Enabled = !isRunning;
			TableViewBestResult.Enabled = !isRunning;
		}

		CustomRouteEntry GetRouteEntryFromUI()
		{
			if (_customRouteEntry == null)
			{
				_customRouteEntry = new CustomRouteEntry();
			}

			_customRouteEntry.DividendRoute.Enabled = SwitchViewDividendRoute.On;
			// Each amount goes through DisplayUtils.ParseInt, while FillData writes these fields
			// with FormatDoubleToCurrencyForInput. Round-tripping therefore depends on those two
			// formats matching.
			_customRouteEntry.DividendRoute.Value = DisplayUtils.ParseInt(TextFieldDividendRoute.StringValue);
			_customRouteEntry.InterestRoute.Enabled = SwitchViewInterestRoute.On;
			_customRouteEntry.InterestRoute.Value = DisplayUtils.ParseInt(TextFieldInterestRoute.StringValue);
			_customRouteEntry.HedgeFundRoute.Enabled = SwitchViewAlchemyDirect.On;
			_customRouteEntry.HedgeFundRoute.Value = DisplayUtils.ParseInt(TextFieldAlchemyDirect.StringValue);
			return _customRouteEntry;
		}

		/// <summary>
		/// Zero and negative values both show as a dash. For example, 0 and -50 give "-", and 1200
		/// gives Helper.FormatNoZeroes(1200).
		/// </summary>
		void FormatCurrencyNoZeroes(MonoMac.AppKit.NSTextField tf, double data)
		{
			if (data <= 0)
			{
				tf.StringValue = "-";
			}
			else
			{
				tf.StringValue = Helper.FormatNoZeroes(data);
			}
		}

		void FormatInput(MonoMac.AppKit.NSTextField tf, double data)
		{
			tf.StringValue = Helper.FormatDoubleToCurrencyForInput(data);
		}

		void FormatPercentLabel(MonoMac.AppKit.NSTextField tf, double data)
		{
			tf.StringValue = Helper.FormatPercentForLabel(data);
		}

		/// <summary>
		/// Builds a new List holding the same strings in the same order, so adding to or removing
		/// from the result leaves the input list unchanged.
		/// </summary>
		IList<string> CloneListItems(IList<string> scenarios)
		{
			IList<string> items = new List<string>();
			foreach (var item in scenarios)
			{
				items.Add(item);
			}
			return items;
		}
	}
}
