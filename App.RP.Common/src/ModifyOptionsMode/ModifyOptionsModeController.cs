/*
 * Runs the options screen in one of two modes. In division mode it edits company and division
 * settings; in quote mode it edits one quote's options and makes PDF reports from it. The
 * constructor that is used decides the mode, because only the division one sets the HMRC master
 * page, and Execute builds an Options model to match with the callbacks for that mode. Every way
 * out of the screen first calls SaveOptions, which reads the edited values back from that model
 * and writes them to the quote page, or to the division and company pages. The report callbacks
 * need the PDF tool, which Execute creates after starting the UI.
 */
using System;
using System.Collections.Generic;

using AF.Common;

using Lib.Common;
using Lib.Common.Externals;
using Lib.Common.PDF;
using Lib.Common.Pages;

using App.RP.Common.Internal;

using App.RP.Common.Externals;
using App.RP.Common.Internals;
using App.RP.Common.Pages;
using App.RP.Common.RemunerationCalculations;
using App.RP.Common.ShowIllustrationMode;


namespace App.RP.Common.ModifyOptionsMode
{
	internal class ModifyOptionsModeController : CalculateTaxModeController<IModifyOptionsModeUserInterface>, IModifyOptionsModeController
	{
		private CountryInfoPage     _countryInfoPage;
		private CompanySettingsPage _companySettingsPage;
		
		private Action<OptionsChangeModeResult> _complete;

		private ClientPage _clientPage;
		
		/// <summary>
		/// Set only by the division-mode constructor; Execute uses a non-null value to choose
		/// division mode.
		/// </summary>
		private HMRCPage _hmrcMasterPage;
		private RPDivisionSettingsPage _divisionSettingPage;
		
		/// <summary>
		/// Built in Execute, and SaveOptions reads the edited values from it, so saving needs
		/// Execute to have run.
		/// </summary>
		private App.RP.Common.Internals.Options _original;
		
		private bool   _canEditCompanyOptions;
		private string _pelbeVelDomain;
		/// <summary>
		/// Created the first time it is needed and then cached; it stays null when there is no
		/// quote page.
		/// </summary>
		private IWorkingFieldsReplacer _workingFieldsReplacer;

		/// <summary>
		/// Created at the end of Execute; all three report builders use it.
		/// </summary>
		private IPDFTool _pdfTool;
		
		private int  _rpSoftwareGuideDocumentID;

		/// <summary>
		/// Division mode passes a null page to the base, so RPQuotePage is null and _clientPage
		/// stays unset.
		/// </summary>
		public ModifyOptionsModeController(IApplication application, IApplicationInterface aI, CountryInfoPage countryInfoPage, RPGlobalInfoPage globalInfoPage, CompanySettingsPage companySettingsPage, HMRCPage hmrcMasterPage, RPDivisionSettingsPage divisionSettingPage, bool canEditCompanyOptions, string pelbeVelDomain, int rpSoftwareGuideDocumentID, Action<OptionsChangeModeResult> complete) : base (application, aI, globalInfoPage, null)
		{
			_countryInfoPage = countryInfoPage;
			_companySettingsPage = companySettingsPage;
			_hmrcMasterPage = hmrcMasterPage;
			_divisionSettingPage = divisionSettingPage;
			
			_complete = complete;
			_canEditCompanyOptions = canEditCompanyOptions;
			_pelbeVelDomain = pelbeVelDomain;
			_rpSoftwareGuideDocumentID = rpSoftwareGuideDocumentID;
		}

		/// <summary>
		/// Quote mode leaves _hmrcMasterPage and _divisionSettingPage null and turns off editing of
		/// company options.
		/// </summary>
		public ModifyOptionsModeController(IApplication application, IApplicationInterface aI, CountryInfoPage countryInfoPage, RPGlobalInfoPage globalInfoPage, CompanySettingsPage companySettingsPage, ClientPage clientPage, IllustrationPage page, string pelbeVelDomain, int rpSoftwareGuideDocumentID, Action<OptionsChangeModeResult> complete) : base (application, aI, globalInfoPage, page)
		{
			_clientPage = clientPage;

			_countryInfoPage = countryInfoPage;
			_companySettingsPage = companySettingsPage;
			
			_complete   = complete;
			_canEditCompanyOptions = false;
			_pelbeVelDomain = pelbeVelDomain;
			_rpSoftwareGuideDocumentID = rpSoftwareGuideDocumentID;
		}

		public override void Execute()
		{
			QuoteOptions quoteOption = (RPQuotePage == null)?_divisionSettingPage.QuoteOptions:RPQuotePage.QuoteOptions;

			if (_hmrcMasterPage != null)
			{
				// The division model gets the copy and reset callbacks, and the quote model below
				// gets the report callbacks instead.
				_original = new Options(AI, GlobalInfoPage, _companySettingsPage, _hmrcMasterPage, _divisionSettingPage, _countryInfoPage.CurrencySymbol, _canEditCompanyOptions, CopyCompanyOptionsToDivision, CopyDivisionToCompany, ResetCompanyOptionsToDefault);
			}
			else
			{
				_original = new Options(GlobalInfoPage, _companySettingsPage, RPQuotePage, _countryInfoPage.CurrencySymbol, YourSolutionsReport, CustomSolutionReport, SoftwareGuidance, DetailedWorking);
			}

			// The URL ends with an empty documentid parameter and is passed to the UI as it is.
			var passthroughUrl = _pelbeVelDomain+"/account/logon?token="+AI.UserSessionToken+"&mode=1&documentid=";
			// Edits are allowed in division mode, and in quote mode only while the quote is not
			// accepted.
			bool allowUpdates = RPQuotePage == null || RPQuotePage.QuoteNotAccepted;

			// The title reads "Quote Options" when there is no division page, otherwise "Division
			// Options".
			UI.Begin("Options - "+((_divisionSettingPage == null)?"Quote":"Division")+" Options", allowUpdates, _countryInfoPage.CurrencySymbol, passthroughUrl, _original.Groups);
			_pdfTool = UI.CreatePDFTool();
		}

		#region Nav callback functions

		public void ShowDashboard()
		{
			AI.ActivateApplication(AI.Applications[0]);
		}

		public void ShowPrevious()
		{
			// Saving before leaving keeps edits made on this screen; the result then depends on
			// whether a quote page exists.
			SaveOptions();
			if (RPQuotePage != null)
			{
				Return(OptionsChangeModeResult.ReturnToIllustration);
			}
			else
			{
				Return(OptionsChangeModeResult.ReturnToClients);
			}
		}

		public void ReloadOptions()
		{
			SaveOptions();
			if (RPQuotePage != null)
			{
				Return(OptionsChangeModeResult.ReloadIllustration);
			}
			else
			{
				Return(OptionsChangeModeResult.ReloadGlobal);
			}
		}

		private void CopyCompanyOptionsToDivision()
		{
			// Each copy and reset does nothing unless company options may be edited, which is
			// never the case in quote mode.
			if(_canEditCompanyOptions)
			{
				SaveOptions();
			
				// Reads the company page and writes a new page built from it to the division path;
				// the save just before it stops the current edits being lost when defaults reload.
				AI.PageWrite(Application, RPDivisionSettingsPage.GetPagePath(), new RPDivisionSettingsPage(AI.PageRead<RPDivisionSettingsPage>(Application, RPDivisionSettingsPage.GetCompanyPagePath())), "RP options for your division");
				Return(OptionsChangeModeResult.ReloadDefaults);
			}
		}
		
		private void CopyDivisionToCompany()
		{
			if(_canEditCompanyOptions)
			{
				SaveOptions();
			
				// Copies in the other direction, from the division path to the company path.
				AI.PageWrite(Application, RPDivisionSettingsPage.GetCompanyPagePath(), new RPDivisionSettingsPage(AI.PageRead<RPDivisionSettingsPage>(Application, RPDivisionSettingsPage.GetPagePath())), "RP options for your company");
				Return(OptionsChangeModeResult.ReloadDefaults);
			}
		}

		private void ResetCompanyOptionsToDefault()
		{
			if(_canEditCompanyOptions)
			{
				SaveOptions();
			
				// Overwrites the company page with one built from the master page.
				AI.PageWrite(Application, RPDivisionSettingsPage.GetCompanyPagePath(), new RPDivisionSettingsPage(AI.PageRead<RPDivisionSettingsPage>(Application, RPDivisionSettingsPage.GetMasterPagePath())), "RP options for your company");
				Return(OptionsChangeModeResult.ReloadDefaults);
			}
		}

		#endregion

		private void SaveOptions()
		{
			// Both values are recalculated from the model, so the edits on screen are what get
			// saved.
			QuoteOptions quoteOption = _original.CalQuoteOptions();
			HMRCYear hmrcYear = _original.CalHMRCYear();
			if(RPQuotePage != null)
			{
				// Keeps the quote's own tax year, so editing HMRC figures cannot change which year
				// the quote uses.
				hmrcYear.Year = RPQuotePage.HMRCYear.Year;
				RPQuotePage.QuoteOptions = quoteOption;
				RPQuotePage.HMRCYear = hmrcYear;
				AI.PageWrite(Application, RPQuotePage.Path, RPQuotePage, RPQuotePage.Summary);
			}
			else
			{
				// Division mode stores the options on the division page and then the bank details
				// on the company page, as two separate writes.
				_divisionSettingPage.QuoteOptions = quoteOption;
				AI.PageWrite(Application, RPDivisionSettingsPage.GetPagePath(), _divisionSettingPage, _divisionSettingPage.Summary);
				
				BankDetailsModel bankDetailsModel = _original.CalBankDetails();
				_companySettingsPage.BankName = bankDetailsModel.BankName;
				_companySettingsPage.BankAddress = bankDetailsModel.BankAddress;
				_companySettingsPage.BankAccountName = bankDetailsModel.BankAccountName;
				_companySettingsPage.BankAccountNumber = bankDetailsModel.BankAccountNumber;
				_companySettingsPage.BankSortCode = bankDetailsModel.BankSortCode;
				AI.PageWrite(Application, CompanySettingsPage.GetPagePath(), _companySettingsPage, _companySettingsPage.Summary);
			}
			
		}

		private void Return(OptionsChangeModeResult changeModeResult)
		{
			_complete.Invoke(changeModeResult);
		}

		/// <summary>
		/// Show your solution report
		/// </summary>
		/// <param name="title"></param>
		/// <returns></returns>
		private string YourSolutionsReport(string title)
		{
			string path = null;
			
			QuoteOptions quoteOption = RPQuotePage.QuoteOptions;
			// Returns null when the template has no cached file, and no PDF is made.
			path = AI.GetCachedDocumentFile(quoteOption.RPShowWorkingsDocumentID);

			if (path != null)
			{
				bool largeCompany;
				// The large-company flag is not needed here; only the price options go into the
				// fields.
				IList<PriceOption> priceOptions = Calculator.Pricing(RPQuotePage, true, out largeCompany);
				var fields = ReportFieldReplacer.YourSolutionsReplacementFields(_clientPage, AI, RPQuotePage, priceOptions, Calculator.GetCachedYourSolutions());
				return _pdfTool.CreateDocument(title, new[] { new TemplateDocument(path, fields) }, false);
			}

			return null;
		}

		/// <summary>
		/// Show Custom Solution Report
		/// </summary>
		/// <param name="title"></param>
		/// <returns></returns>
		private string CustomSolutionReport(string title)
		{
			string path = null;
			
			QuoteOptions quoteOption = RPQuotePage.QuoteOptions;
			path = AI.GetCachedDocumentFile(quoteOption.RPYourResultsDocumentID);

			if (path != null)
			{
				bool largeCompany;
				IList<PriceOption> priceOptions = Calculator.Pricing(RPQuotePage, true, out largeCompany);
				var fields = ReportFieldReplacer.CustomSolutionReplacementFields(_clientPage, AI, RPQuotePage, priceOptions, Calculator.GetCachedYourSolutions(), Calculator.GetCustomSolutionStrategy().SolutionFormulas(RPQuotePage), Calculator.GetCustomSolutionStrategy().CachedNetAmounts);
				return _pdfTool.CreateDocument(title, new[] { new TemplateDocument(path, fields) }, false);
			}

			return null;
		}

		/// <summary>
		/// Gets the path of the software guidance workbook document
		/// </summary>
		/// <param name="title"></param>
		/// <returns></returns>
		private string SoftwareGuidance(string title)
		{
			return AI.GetCachedDocumentFile(_rpSoftwareGuideDocumentID);
		}

		/// <summary>
		/// Gets the path of the created document showing the detailed working
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		private string DetailedWorking(int index)
		{
			// The index selects the working type: 0 Bonus, 1 Dividend, 2 Interest and 3 Alpha
			// Index Trades; any other value throws KeyNotFoundException when the IDs are looked up
			// below.
			Dictionary<int, string> titles = new Dictionary<int, string>
			{
				{ 0, "Bonus" },
				{ 1, "Dividend" },
				{ 2, "Interest" },
				{ 3, "Alpha Index Trades" }
			};

			Dictionary<int, int> firstDocumentIds = new Dictionary<int, int>
			{
				{ 0, RPQuotePage.QuoteOptions.BonusFirstDocumentID },
				{ 1, RPQuotePage.QuoteOptions.DividendFirstDocumentID },
				{ 2, RPQuotePage.QuoteOptions.InterestFirstDocumentID },
				{ 3, RPQuotePage.QuoteOptions.AlphaIndexFirstDocumentID }
			};
			
			Dictionary<int, int> secondDocumentIds = new Dictionary<int, int>
			{
				{ 0, RPQuotePage.QuoteOptions.BonusSecondDocumentID },
				{ 1, RPQuotePage.QuoteOptions.DividendSecondDocumentID },
				{ 2, RPQuotePage.QuoteOptions.InterestSecondDocumentID },
				{ 3, RPQuotePage.QuoteOptions.AlphaIndexSecondDocumentID }
			};
			
			Dictionary<int, int> thirdDocumentIds = new Dictionary<int, int>
			{
				{ 0, RPQuotePage.QuoteOptions.BonusThirdDocumentID },
				{ 1, RPQuotePage.QuoteOptions.DividendThirdDocumentID },
				{ 2, RPQuotePage.QuoteOptions.InterestThirdDocumentID },
				{ 3, RPQuotePage.QuoteOptions.AlphaIndexThirdDocumentID }
			};

			string path1 = AI.GetCachedDocumentFile(firstDocumentIds[index]);
			string path2 = AI.GetCachedDocumentFile(secondDocumentIds[index]);
			string path3 = AI.GetCachedDocumentFile(thirdDocumentIds[index]);
			
			// All three templates must have cached files, or no document is made.
			if (string.IsNullOrEmpty(path1) || string.IsNullOrEmpty(path2) || string.IsNullOrEmpty(path3))
			{
				return null;
			}
			else
			{
				// This is null when there is no quote page, and GenerateFields is then called on
				// null.
				ReplacementField[][] fields = WorkingFieldsReplacer.GenerateFields(_clientPage, RPQuotePage, _countryInfoPage.CurrencySymbol, index);
				
				// One opening page, one page per director and one closing page; with 2 directors
				// the four field sets become first, second, second and third, and any other field
				// count returns null.
				TemplateDocument[] templates = new TemplateDocument[RPQuotePage.Directors + 2];
				if (fields != null)
				{
					if (fields.Length == RPQuotePage.Directors + 2)
					{
						templates[0] = new TemplateDocument(path1, fields[0]);
						for (int di = 0; di < RPQuotePage.Directors; di++)
						{
							templates[di + 1] = new TemplateDocument(path2, fields[di + 1]);
						}
						templates[RPQuotePage.Directors + 1] = new TemplateDocument(path3, fields[RPQuotePage.Directors + 1]);
				
						string title = string.Empty;
						titles.TryGetValue(index, out title);
				
						return _pdfTool.CreateDocument(title, templates, false);
					}
				}
				return null;
			}

		}

		private IWorkingFieldsReplacer WorkingFieldsReplacer
		{
			get
			{
				// Built once from the engine for the quote's default tax year, using the same
				// fallback to the first engine.
				if (_workingFieldsReplacer == null)
				{
					// if a RP quote page does not exist then the options mode was invoked from a tool bar item. Use the default tax year.
					if (RPQuotePage != null)
					{
						int idx = RPQuotePage.QuoteOptions.DefaultTaxYearIndex;
						string engineName = (GlobalInfoPage.EngineNames.Length > idx) ? GlobalInfoPage.EngineNames[idx] : GlobalInfoPage.EngineNames[0];
						_workingFieldsReplacer = RemunerationFactory.SharedWorkingFieldsReplacer(engineName);
					}
				}

				return _workingFieldsReplacer;
			}
		}
	}
	
}
