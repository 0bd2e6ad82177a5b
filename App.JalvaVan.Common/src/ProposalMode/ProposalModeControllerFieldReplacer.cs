/*
 * Builds the lists of tag-to-content replacements that fill the proposal and print templates. It
 * covers the mortgage reference and payment-method forms, the main and Your Tax agreement pages, a
 * priced workings table, and a price-list listing of the quote options. Each builder collects
 * ReplacementField entries, each pairing a tag such as "<Price>" with paragraph, image or table
 * sections, and returns them as an array for substitution into a template. Quote data is read from
 * the TUQuotePage and its QuoteOptions, client details from ClientPage, and display settings from
 * CountryInfoPage and CompanySettingsPage. Tables are built as a flat list of TableCell values and
 * then laid out row by row by CreateTableFromCells, so every builder must add cells in whole rows
 * of the table's width. Shared helpers put numbers into words, split client names, format payment
 * amounts and list the chosen extra items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using App.JalvaVan.Common.Pages;
using Lib.Common.PDF;
using App.JalvaVan.Common.ModifyYourBusinessProjectMode;
using AF.Common;
using Lib.Common.Pages;
using App.JalvaVan.Common.Externals;
using App.JalvaVan.Common.Internals;

namespace App.JalvaVan.Common.ProposalMode
{
	/// <summary>
	/// Holds no state besides the N/A constant. Each builder creates its own list and returns a new
	/// array, so the builders do not depend on each other and can be called in any order or
	/// repeatedly for the same quote.
	/// </summary>
	static class ProposalModeControllerFieldReplacer
	{
		/// <summary>
		/// Printed wherever a lookup finds nothing or a value does not apply. It is also the text
		/// that replaces a whole table placeholder when that section of the price list is not
		/// allowed, so the tag never stays in the output.
		/// </summary>
		private const string _notApplicable = "N/A";

		/// <summary>
		/// The price and description are supplied by the caller rather than worked out here. The
		/// price is printed with the currency symbol in front and two decimals in the current
		/// culture, so 250 with "$" gives "$250.00". No sales-tax suffix is added, unlike the
		/// amounts built by GetPaymentMethodAmount.
		/// </summary>
		internal static ReplacementField[] ReplaceMortgageReferenceFPAFields(ClientPage clientPage, TUQuotePage tuQuotePage, string currencySymbol, double price, string description, IImage signature)
		{
			List<ReplacementField> replacementFields = new List<ReplacementField>();
			replacementFields.Add(new ReplacementField("<Price>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, currencySymbol + price.ToString("0.00")) }));
			replacementFields.Add(new ReplacementField("<Description>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, description) }));
			// The date is read from the clock when the fields are built, and the long date format
			// prints only the date part in the current culture.
			replacementFields.Add(new ReplacementField("<Date>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, DateTime.Now.ToLongDateString()) }));

			// Both name fields come from GetClientNamePart. For a three-word name, FirstName gets
			// the first word and LastName the third, so the middle word appears in neither field.
			replacementFields.Add(new ReplacementField("<FirstName>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, GetClientNamePart(clientPage.Name, true)) }));
			replacementFields.Add(new ReplacementField("<LastName>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, GetClientNamePart(clientPage.Name, false)) }));

			// When there is no signature image, the placeholder is replaced with empty text so the
			// template marker does not appear in the output.
			if (signature != null)
			{
				replacementFields.Add(new ReplacementField("<Signature>", false, new ReplacementFieldSection[] { new ImageReplacementFieldSection(signature) }));
			}
			else
			{
				replacementFields.Add(new ReplacementField("<Signature>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, string.Empty) }));
			}

			return replacementFields.ToArray();
		}

        /// <summary>
        /// Fills the payment-method form. The client's bank details passed in are normalised before
        /// printing: the account number is cut or padded and the sort code is cut, padded and
        /// regrouped. The practice's own bank details are printed as stored. The monthly total is
        /// given once in figures and once in words.
        /// </summary>
        internal static ReplacementField[] ReplacePaymentMethodFields(IApplicationInterface AI, TUQuotePage tuQuotePage, CountryInfoPage countryInfoPage, CompanySettingsPage companySettingsPage, IImage signature, string bankName, string bankAddress, string bankAccountName, string bankSortCode, string bankAccountNumber)
        {
            List<ReplacementField> replacementFields = new List<ReplacementField>();
            replacementFields.Add(new ReplacementField("<DivisionAddress>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, AI.UserDivisionAddress) }));
            // A null account name prints blank. Unlike the account number and sort code, the name
            // is not trimmed or reshaped.
            replacementFields.Add(new ReplacementField("<BankAccountName>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, (bankAccountName ?? "")) }));
            // Null becomes empty and surrounding spaces are removed before the length checks, so
            // an eight-digit number with spaces around it still counts as 8 characters and is not
            // cut.
            bankAccountNumber = (bankAccountNumber ?? "").Trim();
            // Account numbers are cut or padded to exactly 8 characters. For example, "1234"
            // becomes "12340000". An empty value stays empty, so the field prints blank rather
            // than all zeros.
            if (bankAccountNumber.Length > 8) bankAccountNumber = bankAccountNumber.Substring(0, 8);
            if (bankAccountNumber != "") bankAccountNumber = bankAccountNumber.PadRight(8, '0');
            replacementFields.Add(new ReplacementField("<AccNumber>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, bankAccountNumber) }));
            // Dashes are removed first so a sort code typed as "12-34-56" or "123456" is handled
            // the same way. It is then cut or padded to 6 digits and regrouped in pairs, so "1234"
            // becomes "12-34-00".
            bankSortCode = (bankSortCode ?? "").Trim().Replace("-", "");
            // The value is cut after the dashes are stripped, so a longer code typed with dashes
            // keeps its first six digits. For example, "12-34-56-78" becomes "12345678", is cut to
            // "123456" and prints as "12-34-56".
            if (bankSortCode.Length > 6) bankSortCode = bankSortCode.Substring(0, 6);
            if (bankSortCode != "")
            {
                bankSortCode = bankSortCode.PadRight(6, '0');
                // After padding the value is exactly 6 characters, so each of the three Substring
                // calls has its 2 characters to take, at offsets 0, 2 and 4.
                bankSortCode = bankSortCode.Substring(0, 2) + "-" + bankSortCode.Substring(2, 2) + "-" + bankSortCode.Substring(4, 2);
            }
            replacementFields.Add(new ReplacementField("<SortCo>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, bankSortCode) }));
            // Bank name and address are joined with CRLF so they print on two lines in one field.
            replacementFields.Add(new ReplacementField("<BankNameAddress>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, bankName + "\r\n" + bankAddress) }));
            // The same image-or-blank rule as the other builders: a signature image is drawn in
            // place of the tag, and without one the tag is replaced with empty text.
            if (signature != null)
            {
                replacementFields.Add(new ReplacementField("<Signature>", false, new ReplacementFieldSection[] { new ImageReplacementFieldSection(signature) }));
            }
            else
            {
                replacementFields.Add(new ReplacementField("<Signature>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, string.Empty) }));
            }

            // The practice's bank name, address, account number and sort code are printed exactly
            // as stored. None of the trimming, padding or dash handling used for the client's
            // details above is applied to them.
            replacementFields.Add(new ReplacementField("<AccountantBankNameAddress>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, companySettingsPage.BankName + "\r\n" + companySettingsPage.BankAddress) }));
            replacementFields.Add(new ReplacementField("<DivisionName>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, AI.UserDivisionName) }));
            replacementFields.Add(new ReplacementField("<AccountantBankAccountNumber>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, companySettingsPage.BankAccountNumber) }));
            replacementFields.Add(new ReplacementField("<AccountantBankSortCode>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, companySettingsPage.BankSortCode) }));
            // MonthlyTotal is formatted in the current culture. The worded total below formats the
            // same figure in the invariant culture, so the split on '.' finds the decimal point
            // even where the current culture uses another separator.
            replacementFields.Add(new ReplacementField("<MonthlyTotal>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, countryInfoPage.CurrencySymbol + tuQuotePage.YourBusinessGetTotalMonthlyInvestmentWithSalesTax(companySettingsPage.SalesTaxRegistered, countryInfoPage.SalesTaxPercentage).ToString("0.00")) }));
            // The total is formatted to two decimals and split on '.', so part [1] is always the
            // two fraction digits. For example, "7.05" gives "05", which parses to 5 and is worded
            // "Five".
            var monthlyTotalParts = tuQuotePage.YourBusinessGetTotalMonthlyInvestmentWithSalesTax(companySettingsPage.SalesTaxRegistered, countryInfoPage.SalesTaxPercentage).ToString("0.00", CultureInfo.InvariantCulture).Split(new[] { '.' });
            // The total is worded as two separate numbers: the whole units, then the two-digit
            // fraction. For example, 123.45 becomes "One hundred and twenty-three. Forty-five."
            replacementFields.Add(new ReplacementField("<MonthlyTotalWorded>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, NumberToWords(int.Parse(monthlyTotalParts[0])) + ". " + NumberToWords(int.Parse(monthlyTotalParts[1])) + ".") }));
            replacementFields.Add(new ReplacementField("<PayMonths>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, tuQuotePage.QuoteOptions.InvestmentMonths.ToString()) }));
            // StartDate and Date both use today's date in the long format, so they print the same
            // text.
            replacementFields.Add(new ReplacementField("<StartDate>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, DateTime.Now.Date.ToLongDateString()) }));
            // The payday is always worded as "one".
            replacementFields.Add(new ReplacementField("<Payday>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, "one") }));
            replacementFields.Add(new ReplacementField("<Date>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, DateTime.Now.Date.ToLongDateString()) }));

            return replacementFields.ToArray();
        }

        /// <summary>
        /// Fields of the main proposal page: the trading entity FPA template, or the special
        /// project FPA template when Your Business is not part of the proposal. The price covers
        /// Your Business and the selected special projects; mortgage references and taxes have
        /// pages of their own.
        /// </summary>
        internal static ReplacementField[] ReplaceMainAndSpecialProjectFPAFields(IApplicationInterface AI, TUQuotePage quotePage, ClientPage clientPage, CountryInfoPage countryInfoPage, CompanySettingsPage companySettingsPage, IImage signature)
        {
            var replacementFields = new List<ReplacementField>();
            // Adds the date, business and client names, the client address, the practice contact
            // and division, and the signature. The Your Tax page uses the same set.
            AddClientAndPracticeFields(replacementFields, AI, clientPage, signature);

            // This flag gates most of the fields below. When it is false, descriptive texts are
            // empty and names are N/A, apart from the trading entity name and the year-end dates,
            // which do not check it.
            bool yourBusiness = quotePage.YourBusinessEnabled && quotePage.YourBusinessCheckFirstSectionComplete();
            var tradingEntity = quotePage.QuoteOptions.TradingEntities.FirstOrDefault(t => t.Name == quotePage.TradingEntity);
            var businessType = quotePage.QuoteOptions.BusinessTypes.FirstOrDefault(b => b.Id == quotePage.YourBusinessBusinessTypeId);
            var auditRiskType = quotePage.QuoteOptions.AuditRiskTypes.FirstOrDefault(a => a.Id == quotePage.YourBusinessAuditRiskTypeId);
            // The quote stores an accounting description id, not a system id, so the system is
            // found as the one whose descriptions include that id. Systems with a null description
            // list are skipped so the Any call is never made on null.
            var accountingSystem = quotePage.QuoteOptions.AccountingSystems.FirstOrDefault(s => s.AccountingDescriptions != null && s.AccountingDescriptions.Any(d => d.Id == quotePage.YourBusinessAccountingDescriptionId));
            var turnoverRange = quotePage.QuoteOptions.TurnoverRanges.FirstOrDefault(t => t.Id == quotePage.YourBusinessTurnoverRangeId);
            // Because of the short-circuit, YourBusinessIsAuditRiskRequired is only called when
            // the section is enabled and complete. The audit-risk fields then depend on this flag,
            // not on yourBusiness alone.
            bool auditRequired = yourBusiness && quotePage.YourBusinessIsAuditRiskRequired();

            replacementFields.Add(CreateTextField("<Description>", yourBusiness ? quotePage.YourBusinessDescription : string.Empty));
            // Unlike its neighbours, TradingEntity prints the entity name whenever the stored name
            // matches an option, even if yourBusiness is false. Only TradingEntityText is limited
            // to a complete section.
            replacementFields.Add(CreateTextField("<TradingEntity>", tradingEntity != null ? tradingEntity.Name : _notApplicable));
            replacementFields.Add(CreateTextField("<TradingEntityText>", yourBusiness && tradingEntity != null ? tradingEntity.FPAText : string.Empty));
            // DateTime.MinValue marks an unset year end. "dd MMMM" prints the two-digit day and
            // full month name, and the year variant adds the four-digit year. Neither field checks
            // yourBusiness.
            replacementFields.Add(CreateTextField("<YearEndDate>", quotePage.YourBusinessYearEnd != DateTime.MinValue ? quotePage.YourBusinessYearEnd.ToString("dd MMMM") : _notApplicable));
            replacementFields.Add(CreateTextField("<YearEndDateWithYear>", quotePage.YourBusinessYearEnd != DateTime.MinValue ? quotePage.YourBusinessYearEnd.ToString("dd MMMM yyyy") : _notApplicable));
            replacementFields.Add(CreateTextField("<BusinessType>", yourBusiness && businessType != null ? businessType.Name : _notApplicable));
            replacementFields.Add(CreateTextField("<BusinessTypeText>", yourBusiness && businessType != null ? businessType.FPAText : string.Empty));
            // The audit risk is part of the agreement only when an audit is required.
            replacementFields.Add(CreateTextField("<AuditRisk>", auditRequired && auditRiskType != null ? auditRiskType.Name : _notApplicable));
            replacementFields.Add(CreateTextField("<AuditRiskText>", auditRequired && auditRiskType != null ? auditRiskType.FPAText : string.Empty));
            // The description is looked up again inside the matched system. First finds it because
            // that system was chosen for holding a description with this id, and the text prints
            // as "system - description".
            replacementFields.Add(CreateTextField("<AccountingSystem>", yourBusiness && accountingSystem != null ? accountingSystem.Name + " - " + accountingSystem.AccountingDescriptions.First(d => d.Id == quotePage.YourBusinessAccountingDescriptionId).Name : _notApplicable));
            // Both limits are printed with default formatting and each gets the currency symbol in
            // front, so a range of 0 to 50000 prints as "$0 - $50000".
            replacementFields.Add(CreateTextField("<TurnoverRange>", yourBusiness && turnoverRange != null ? countryInfoPage.CurrencySymbol + turnoverRange.LowerLimit.ToString() + " - " + countryInfoPage.CurrencySymbol + turnoverRange.UpperLimit.ToString() : _notApplicable));
            // YourBusinessGetServiceLevel is only called when yourBusiness holds; otherwise the
            // field is N/A.
            replacementFields.Add(CreateTextField("<ServiceLevel>", yourBusiness ? quotePage.YourBusinessGetServiceLevel().Name : _notApplicable));

            // Chosen extras of the Your Business groups; limited-company items only count for a
            // limited company.
            var selectedItems = yourBusiness
                ? GetSelectedItemFields(quotePage.QuoteOptions.ExtraGroups.Where(g => !g.RestrictCategories && g.Categories != null).SelectMany(g => g.Categories).ToArray(), !quotePage.YourBusinessGetTradingEntity(false).IsLimitedCompany)
                : new List<ReplacementFieldSection>();
            // An empty item list still replaces the tag, with a single N/A paragraph, so the
            // placeholder does not survive into the output.
            replacementFields.Add(new ReplacementField("<SelectedItems>", false, selectedItems.Any() ? selectedItems.ToArray() : new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, _notApplicable) }));

            // The office-use discount is printed only when it is to be shown on the proposal.
            string discount = string.Empty;
            if (yourBusiness && quotePage.YourBusinessOfficeUseDiscountShownProposal)
            {
                // FixedDiscount prints an amount with the currency symbol and two decimals.
                // Discount prints a percentage with up to two decimals, so 12.5 gives "Discount:
                // 12.5%". Any other state, including FinalFigure, leaves the field empty.
                if (quotePage.YourBusinessOfficeUseState == (int)YourBusinessProject.OfficeUseStates.FixedDiscount)
                    discount = "Discount: " + countryInfoPage.CurrencySymbol + quotePage.YourBusinessOfficeUseValue.ToString("0.00");
                else if (quotePage.YourBusinessOfficeUseState == (int)YourBusinessProject.OfficeUseStates.Discount)
                    discount = "Discount: " + quotePage.YourBusinessOfficeUseValue.ToString("0.##") + "%";
            }
            replacementFields.Add(CreateTextField("<Discount>", discount));

            // Only selected special projects are listed. Each becomes a paragraph titled with its
            // description, and its text is the payment wording followed by a line break.
            var specialProjects = quotePage.GetSpecialProjects().Where(s => s.Selected).ToList();
            // A monthly project shows its price spread over the term, rounded to 2 places, and
            // nothing upfront. An upfront project shows the reverse. For example, 600 over 12
            // months gives "$50.00 payable monthly", with the tax suffix added when registered.
            replacementFields.Add(new ReplacementField("<SpecialProjects>", false, specialProjects.Any()
                ? specialProjects.Select(s => (ReplacementFieldSection)new ParaReplacementFieldSection(s.Description, GetPaymentMethodAmount(countryInfoPage, companySettingsPage.SalesTaxRegistered,
                    s.MonthlyNotUpFront ? Math.Round(s.Price(quotePage.QuoteOptions) / quotePage.QuoteOptions.InvestmentMonths, 2) : 0, s.MonthlyNotUpFront ? 0 : s.Price(quotePage.QuoteOptions)) + "\r\n")).ToArray()
                : new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, _notApplicable) }));

            // <Price> combines these two totals through GetPaymentMethodAmount, including the tax
            // suffix when registered. MonthlyTotal and UpfrontTotal print the same figures bare,
            // with only the currency symbol.
            double totalMonthlyInvestment = quotePage.YourBusinessGetTotalMonthlyInvestment(true);
            double totalUpfrontInvestment = quotePage.YourBusinessGetTotalUpfrontInvestment(true);
            replacementFields.Add(CreateTextField("<Price>", GetPaymentMethodAmount(countryInfoPage, companySettingsPage.SalesTaxRegistered, totalMonthlyInvestment, totalUpfrontInvestment)));
            replacementFields.Add(CreateTextField("<MonthlyTotal>", countryInfoPage.CurrencySymbol + totalMonthlyInvestment.ToString("0.00")));
            replacementFields.Add(CreateTextField("<UpfrontTotal>", countryInfoPage.CurrencySymbol + totalUpfrontInvestment.ToString("0.00")));
            replacementFields.Add(CreateTextField("<PayMonths>", quotePage.QuoteOptions.InvestmentMonths.ToString()));

            return replacementFields.ToArray();
        }

        /// <summary>
        /// Fields of one Your Tax page: the service level, the chosen items, the price, and the
        /// discount for bringing the records in by the set date with part of the fee paid upfront.
        /// </summary>
        internal static ReplacementField[] ReplaceYourTaxFPAFields(IApplicationInterface AI, TUQuotePage quotePage, YourTaxInternal yourTax, ClientPage clientPage, CompanySettingsPage companySettingsPage, CountryInfoPage countryInfoPage, IImage signature)
        {
            var replacementFields = new List<ReplacementField>();
            // Fills the page for a single Your Tax project, so the caller builds it once for each
            // project it prints.
            AddClientAndPracticeFields(replacementFields, AI, clientPage, signature);

            // Null when no level id is set, when the project's level list is null, or when the id
            // matches none of its levels. In every one of these cases the service level prints as
            // N/A.
            var serviceLevel = string.IsNullOrEmpty(yourTax.SelectedServiceLevelId) || yourTax.ServiceLevels == null ? null : yourTax.ServiceLevels.FirstOrDefault(l => l.Id == yourTax.SelectedServiceLevelId);
            replacementFields.Add(CreateTextField("<Description>", yourTax.Description ?? string.Empty));
            replacementFields.Add(CreateTextField("<ServiceLevel>", serviceLevel != null ? serviceLevel.Name : _notApplicable));

            // Null categories are treated as an empty array. The limited-company filter uses the
            // trading entity from the quote page's Your Business section.
            var selectedItems = GetSelectedItemFields(yourTax.ExtraCategories ?? new OptionsExtraCategory[0], !quotePage.YourBusinessGetTradingEntity(false).IsLimitedCompany);
            replacementFields.Add(new ReplacementField("<SelectedItems>", false, selectedItems.Any() ? selectedItems.ToArray() : new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, _notApplicable) }));

            // Without a service level only the items outside the bundles are priced.
            double price = serviceLevel != null || string.IsNullOrEmpty(yourTax.SelectedServiceLevelId) ? yourTax.Price(quotePage.QuoteOptions) : 0;
            // A monthly price is rounded to 2 places per month, so 1000 over 12 months gives
            // 83.33. An upfront project gets 0 here and its whole price on the next line.
            double monthlyPrice = yourTax.MonthlyNotUpFront ? Math.Round(price / quotePage.QuoteOptions.InvestmentMonths, 2) : 0;
            double upfrontPrice = yourTax.MonthlyNotUpFront ? 0 : price;
            replacementFields.Add(CreateTextField("<Price>", GetPaymentMethodAmount(countryInfoPage, companySettingsPage.SalesTaxRegistered, monthlyPrice, upfrontPrice)));
            replacementFields.Add(CreateTextField("<PayMonths>", quotePage.QuoteOptions.InvestmentMonths.ToString()));

            // Both percentages come from the quote options and are printed with default formatting
            // plus "%", so 10 prints as "10%".
            replacementFields.Add(CreateTextField("<DiscountPercentage>", quotePage.QuoteOptions.YourTaxDiscountPercentage.ToString() + "%"));
            // DateTime.MinValue means no bring-in date is set and prints as N/A. Otherwise the
            // date is printed in the long format.
            replacementFields.Add(CreateTextField("<DiscountBringInDate>", quotePage.QuoteOptions.YourTaxDiscountBringInDate == DateTime.MinValue ? _notApplicable : quotePage.QuoteOptions.YourTaxDiscountBringInDate.ToLongDateString()));
            // DiscountedAmount and UpfrontPayment are worked out by the project from the quote
            // options. They are printed here with the currency symbol and two decimals.
            replacementFields.Add(CreateTextField("<DiscountedAmount>", countryInfoPage.CurrencySymbol + yourTax.DiscountedAmount(quotePage.QuoteOptions).ToString("0.00")));
            replacementFields.Add(CreateTextField("<UpfrontPercentage>", quotePage.QuoteOptions.YourTaxDiscountPercentageOfFeePaidUpfront.ToString() + "%"));
            replacementFields.Add(CreateTextField("<UpfrontPayment>", countryInfoPage.CurrencySymbol + yourTax.UpfrontPayment(quotePage.QuoteOptions).ToString("0.00")));

            return replacementFields.ToArray();
        }

        /// <summary>
        /// Appends the header fields shared by the main and Your Tax pages directly to the list the
        /// caller passes in, so nothing is returned.
        /// </summary>
        private static void AddClientAndPracticeFields(List<ReplacementField> replacementFields, IApplicationInterface AI, ClientPage clientPage, IImage signature)
        {
            replacementFields.Add(CreateTextField("<Date>", DateTime.Now.ToLongDateString()));
            // BusinessName comes from the client page's FPATitle, not from its Name, which is only
            // used for the first and last names.
            replacementFields.Add(CreateTextField("<BusinessName>", clientPage.FPATitle));
            replacementFields.Add(CreateTextField("<FirstName>", GetClientNamePart(clientPage.Name, true)));
            replacementFields.Add(CreateTextField("<LastName>", GetClientNamePart(clientPage.Name, false)));
            // Empty address lines are left out, so the address prints without gaps.
            replacementFields.Add(CreateTextField("<ClientAddress>", string.Join("\r\n", new[] { clientPage.Address1, clientPage.Address2, clientPage.Address3, clientPage.Town, clientPage.County, clientPage.Postcode }.Where(l => !string.IsNullOrWhiteSpace(l)))));
            // ContactName, DivisionName and DivisionAddress come from the user properties of the
            // application interface, not from the client page.
            replacementFields.Add(CreateTextField("<ContactName>", AI.UserName));
            replacementFields.Add(CreateTextField("<DivisionName>", AI.UserDivisionName));
            replacementFields.Add(CreateTextField("<DivisionAddress>", AI.UserDivisionAddress));
            // Same signature rule as elsewhere: an image section when a signature exists,
            // otherwise empty text through CreateTextField.
            if (signature != null)
                replacementFields.Add(new ReplacementField("<Signature>", false, new ReplacementFieldSection[] { new ImageReplacementFieldSection(signature) }));
            else
                replacementFields.Add(CreateTextField("<Signature>", string.Empty));
        }

        /// <summary>
        /// Wraps the text in one untitled paragraph section. Null text becomes empty, so callers
        /// can pass possibly-null values and the tag is still replaced.
        /// </summary>
        private static ReplacementField CreateTextField(string tag, string text)
        {
            return new ReplacementField(tag, false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, text ?? string.Empty) });
        }

        /// <summary>
        /// Builds a three-column workings table of description, fee and running sum. The table
        /// shows how the Your Business fee is built up step by step and is followed by one block
        /// for each started and selected other project. Every row adds exactly three cells so
        /// CreateTableFromCells can lay the list out.
        /// </summary>
        internal static ReplacementField[] ReplacePrintWorkingsFields(IApplicationInterface AI, TUQuotePage tuQuotePage, ClientPage clientPage, string currencySymbol)
        {
            var replacementFields = new List<ReplacementField>();

            // This single result gates both the ServiceLevel field and whether unbundled selected
            // extras are listed in the table.
            var completeQuoteUpTo = tuQuotePage.YourBusinessCheckFirstSectionComplete();

            replacementFields.Add(new ReplacementField("<BusinessName>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, clientPage.FPATitle) }));
            replacementFields.Add(new ReplacementField("<ContactName>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, AI.UserName) }));

            replacementFields.Add(new ReplacementField("<FirstName>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, GetClientNamePart(clientPage.Name, true)) }));
            replacementFields.Add(new ReplacementField("<LastName>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, GetClientNamePart(clientPage.Name, false)) }));
            replacementFields.Add(new ReplacementField("<Date>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, DateTime.Now.ToLongDateString()) }));
            // The year-end date prints only when the client has a year end set, and N/A otherwise.
            // Both the date-only and date-with-year variants follow the same rule.
            replacementFields.Add(new ReplacementField("<YearEndDate>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, (clientPage.YearEnd != null) ? tuQuotePage.YourBusinessYearEnd.ToString("dd MMMM") : _notApplicable) }));
            replacementFields.Add(new ReplacementField("<YearEndDateWithYear>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, (clientPage.YearEnd != null) ? tuQuotePage.YourBusinessYearEnd.ToString("dd MMMM yyyy") : _notApplicable) }));
            // The service level name is shown only once the first section of the quote is
            // complete.
            replacementFields.Add(new ReplacementField("<ServiceLevel>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, (completeQuoteUpTo) ? tuQuotePage.YourBusinessGetServiceLevel().Name : _notApplicable) }));

            // Table
            var cells = new List<TableCell>();
            // The business section is built only when it is started, enabled and has a service
            // level. Otherwise the table holds only the other projects.
            if (tuQuotePage.YourBusinessStarted && tuQuotePage.YourBusinessEnabled && !String.IsNullOrEmpty(tuQuotePage.YourBusinessServiceLevelId))
            {
                double runningSum = 0;

                // The bold header row opens the Your Business block. Every step below adds one row
                // of three cells: a label, the step's fee or modifier, and the running sum after
                // the step.
                cells.Add(new TableCell("Your Business", true));
                cells.Add(new TableCell("Fee", true));
                cells.Add(new TableCell("Running sum", true));

                // The selected level's ZeroBaseFigure flag is passed to this lookup, while the
                // other calls in this file pass false. The entity returned supplies the base
                // figure here and the minimum fee later.
                var tradingEntity = tuQuotePage.YourBusinessGetTradingEntity(tuQuotePage.YourBusinessGetServiceLevel().ZeroBaseFigure);
                // An empty business type id gives null, which skips the business-type row and its
                // minimum-fee floor. A non-empty id that matches no option makes First throw.
                var businessType = (!String.IsNullOrEmpty(tuQuotePage.YourBusinessBusinessTypeId)) ? tuQuotePage.QuoteOptions.BusinessTypes.Where(b => b.Id == tuQuotePage.YourBusinessBusinessTypeId).First() : null;

                // With a zero base figure, the trading entity, business type, turnover and
                // accounting steps are all skipped and the running sum stays at 0. The trading
                // entity is still looked up because its minimum fee applies later.
                if (tuQuotePage.YourBusinessGetServiceLevel().ZeroBaseFigure)
                {
                    cells.Add(new TableCell("Zero Base Figure"));
                    cells.Add(new TableCell(currencySymbol + "0.00"));
                    cells.Add(new TableCell(currencySymbol + runningSum.ToString("0.00")));
                }
                else
                {
                    // Base figures are added together, so an entity base of 300 and a business
                    // type base of 200 give a running sum of 500.
                    runningSum += tradingEntity.BaseFigure;
                    cells.Add(new TableCell("Trading Entity: " + tradingEntity.Name));
                    cells.Add(new TableCell(currencySymbol + tradingEntity.BaseFigure.ToString("0.00")));
                    cells.Add(new TableCell(currencySymbol + runningSum.ToString("0.00")));

                    if (businessType != null)
                    {
                        runningSum += businessType.BaseFigure;
                        cells.Add(new TableCell("Business Type: " + businessType.Name));
                        cells.Add(new TableCell(currencySymbol + businessType.BaseFigure.ToString("0.00")));
                        cells.Add(new TableCell(currencySymbol + runningSum.ToString("0.00")));
                    }

                    // A negative base from trading entity plus business type is raised to zero
                    // before any multipliers. Without this, a later percentage would scale a
                    // negative figure.
                    if (runningSum < 0)
                    {
                        runningSum = 0;
                        cells.Add(new TableCell("Running Sum Base Figure Adjustment"));
                        cells.Add(new TableCell(_notApplicable));
                        cells.Add(new TableCell(currencySymbol + runningSum.ToString("0.00")));
                    }

                    if (!String.IsNullOrEmpty(tuQuotePage.YourBusinessTurnoverRangeId))
                    {
                        // First throws if the stored turnover range id matches no option, so a
                        // stored id is expected to exist in the current options.
                        var turnoverRange = tuQuotePage.QuoteOptions.TurnoverRanges.Where(t => t.Id == tuQuotePage.YourBusinessTurnoverRangeId).First();

                        // The turnover modifier is a percentage uplift on the running sum. For
                        // example, a modifier of 20 on 500.00 gives 500 * 120 / 100 = 600.00.
                        runningSum *= (100 + turnoverRange.PriceModifier) / 100d;

                        cells.Add(new TableCell("Turnover Range: " + turnoverRange.LowerLimit.ToString() + " - " + turnoverRange.UpperLimit.ToString()));
                        cells.Add(new TableCell(turnoverRange.PriceModifier.ToString() + "%"));
                        cells.Add(new TableCell(currencySymbol + runningSum.ToString("0.00")));
                    }

                    if (!String.IsNullOrEmpty(tuQuotePage.YourBusinessAccountingDescriptionId))
                    {
                        OptionsAccountingSystem accountingSystem = null;
                        OptionsAccountingDescription accountingDescription = null;
                        // Normally the description is the one stored on the quote, and its system
                        // is the one that lists it.
                        if (!tuQuotePage.YourBusinessIsAccountingSystemOverridden())
                        {
                            accountingSystem = tuQuotePage.QuoteOptions.AccountingSystems.Where(a => a.AccountingDescriptions.Any(d => d.Id == tuQuotePage.YourBusinessAccountingDescriptionId)).First();
                            accountingDescription = accountingSystem.AccountingDescriptions.Where(d => d.Id == tuQuotePage.YourBusinessAccountingDescriptionId).First();
                        }
                        else
                        {
                            // When the accounting system is overridden, the description with the
                            // highest price modifier is used. It is picked from those tied to the
                            // selected extra items' quality ratings, and the system that owns that
                            // description is then found from it.
                            var qualityRatingIds = tuQuotePage.YourBusinessGetSelectedExtraItemQualityRatingModifierAccountingDescriptionIds();
                            // First throws if none of the descriptions tied to the selected items
                            // is found in any system.
                            accountingDescription = tuQuotePage.QuoteOptions.AccountingSystems.SelectMany(a => a.AccountingDescriptions).Where(d => qualityRatingIds.Contains(d.Id)).OrderByDescending(d => d.PriceModifier).First();
                            accountingSystem = tuQuotePage.QuoteOptions.AccountingSystems.Where(a => a.AccountingDescriptions.Any(d => d.Id == accountingDescription.Id)).First();
                        }

                        // The accounting-description modifier is applied as a reduction, which is
                        // why its cell below shows the sign flipped. For example, a modifier of 10
                        // on 600.00 gives 540.00 and prints "-10%".
                        runningSum *= (100 - accountingDescription.PriceModifier) / 100d;

                        cells.Add(new TableCell("Accounting System: " + accountingSystem.Name + " - " + accountingDescription.Name));
                        cells.Add(new TableCell((accountingDescription.PriceModifier * -1).ToString() + "%"));
                        cells.Add(new TableCell(currencySymbol + runningSum.ToString("0.00")));
                    }
                }

                // The audit risk value is added as a flat amount after the turnover and accounting
                // multipliers, so they do not scale it. It sits outside the zero-base branch, so
                // it is also added when the base figure is zero.
                if (tuQuotePage.YourBusinessIsAuditRiskRequired() && !String.IsNullOrEmpty(tuQuotePage.YourBusinessAuditRiskTypeId))
                {
                    var auditRiskType = tuQuotePage.QuoteOptions.AuditRiskTypes.Where(a => a.Id == tuQuotePage.YourBusinessAuditRiskTypeId).First();
                    runningSum += auditRiskType.Value;

                    cells.Add(new TableCell("Audit Risk: " + auditRiskType.Name));
                    cells.Add(new TableCell(auditRiskType.Value.ToString("0.00")));
                    cells.Add(new TableCell(currencySymbol + runningSum.ToString("0.00")));
                }

                // Declared outside the service-level block so the unbundled-extras loop further
                // down can leave out items that are already listed as bundled.
                OptionsExtraItem[] bundledItems = null;

                if (!String.IsNullOrEmpty(tuQuotePage.YourBusinessServiceLevelId))
                {
                    var selectedServiceLevel = tuQuotePage.YourBusinessGetServiceLevel();

                    // The bundle discount is shown negated in brackets, so a 10 percent discount
                    // prints "(-10%)". This row adds nothing to the sum; the discount takes effect
                    // through each bundled item's final price.
                    cells.Add(new TableCell("Service Level: " + selectedServiceLevel.Name + "(" + (selectedServiceLevel.BundledDiscountPercentage * -1).ToString() + "%)"));
                    cells.Add(new TableCell(_notApplicable));
                    cells.Add(new TableCell(currencySymbol + runningSum.ToString("0.00")));

                    // Groups flagged Default are listed first. Limited-company-only items are kept
                    // only when the trading entity is a limited company. An item counts as bundled
                    // only if its bundled list contains the selected service level.
                    bundledItems = tuQuotePage.QuoteOptions.ExtraGroups
                        .OrderByDescending(g => g.Default)
                        .SelectMany(g => g.Categories)
                        .Where(c => c.Items != null)
                        .SelectMany(c => c.Items)
                        .Where(i => i.Selected && (!i.LimitedCompanyOnly || tuQuotePage.YourBusinessGetTradingEntity(false).IsLimitedCompany) && i.BundledInServiceLevelIds != null && i.BundledInServiceLevelIds.Contains(selectedServiceLevel.Id))
                        .ToArray();

                    // Bundled items pass the selected level's id and bundle discount, together
                    // with the salary id, into the item's FinalPrice call.
                    foreach (var item in bundledItems)
                    {
                        // Each call returns the updated running sum through the out parameter, so
                        // items must be added in this order for every row to show the correct
                        // cumulative figure.
                        cells.AddRange(GetPrintWorkingsTableCellsFromExtraItem(item, currencySymbol, selectedServiceLevel.Id, selectedServiceLevel.BundledDiscountPercentage, ModifyYourBusinessProjectModeController.GetSalaryId(), runningSum, out runningSum));
                    }
                }

                // Unbundled selected extras are listed only when the first-section check passed,
                // and they come after all bundled items.
                if (completeQuoteUpTo)
                {
                    // Items already listed as bundled are excluded here, so each selected extra
                    // appears in the table only once. The bundled list is null only when no
                    // service level is selected.
                    foreach (var item in tuQuotePage.QuoteOptions.ExtraGroups
                        .OrderByDescending(g => g.Default)
                        .SelectMany(g => g.Categories)
                        .Where(c => c.Items != null)
                        .SelectMany(c => c.Items)
                        .Where(i => i.Selected && (bundledItems == null || !bundledItems.Any(b => b.Id == i.Id))))
                    {
                        // An empty service level id and a 0% discount mean these items are priced
                        // without any bundling discount.
                        cells.AddRange(GetPrintWorkingsTableCellsFromExtraItem(item, currencySymbol, String.Empty, 0, ModifyYourBusinessProjectModeController.GetSalaryId(), runningSum, out runningSum));
                    }
                }

                // Minimum fees are checked only after every extra has been added, so they act as a
                // floor on the whole subtotal. The trading-entity floor is applied first, then the
                // business-type floor.
                if (runningSum < tradingEntity.MinimumFee)
                {
                    // For example, a running sum of 180 with a trading-entity minimum fee of 250
                    // becomes 250, and an adjustment row records the change.
                    runningSum = tradingEntity.MinimumFee;
                    cells.Add(new TableCell("Running Sum Trading Entity Adjustment"));
                    cells.Add(new TableCell(_notApplicable));
                    cells.Add(new TableCell(currencySymbol + runningSum.ToString("0.00")));
                }
                // The null check is needed because an empty business type id leaves businessType
                // null. When both floors apply, the higher minimum wins, because the business-type
                // check runs on the already raised sum.
                if (businessType != null && runningSum < businessType.MinimumFee)
                {
                    runningSum = businessType.MinimumFee;
                    cells.Add(new TableCell("Running Sum Business Type Adjustment"));
                    cells.Add(new TableCell(_notApplicable));
                    cells.Add(new TableCell(currencySymbol + runningSum.ToString("0.00")));
                }

                // The office-use state picks the final adjustment: FinalFigure replaces the sum
                // outright, FixedDiscount subtracts a fixed amount, and Discount applies a
                // percentage reduction. Any other value leaves the sum unchanged.
                if (tuQuotePage.YourBusinessOfficeUseState == (int)YourBusinessProject.OfficeUseStates.FinalFigure)
                {
                    // FinalFigure replaces the running sum outright, so every step above,
                    // including the minimum-fee floors, no longer affects the total.
                    runningSum = tuQuotePage.YourBusinessOfficeUseValue;
                    cells.Add(new TableCell("Office Use Final Figure"));
                    cells.Add(new TableCell(_notApplicable));
                    cells.Add(new TableCell(currencySymbol + runningSum.ToString("0.00")));
                }
                else if (tuQuotePage.YourBusinessOfficeUseState == (int)YourBusinessProject.OfficeUseStates.FixedDiscount)
                {
                    // For example, a running sum of 500 with a fixed discount of 50 gives 450. The
                    // fee column shows the amount taken off.
                    runningSum -= tuQuotePage.YourBusinessOfficeUseValue;
                    cells.Add(new TableCell("Office Use Fixed Discount"));
                    cells.Add(new TableCell(currencySymbol + tuQuotePage.YourBusinessOfficeUseValue.ToString("0.00")));
                    cells.Add(new TableCell(currencySymbol + runningSum.ToString("0.00")));
                }
                else if (tuQuotePage.YourBusinessOfficeUseState == (int)YourBusinessProject.OfficeUseStates.Discount)
                {
                    // The percentage reduction here uses the office-use value directly as a
                    // percentage of the running sum.
                    runningSum *= (100 - tuQuotePage.YourBusinessOfficeUseValue) / 100;
                    // For example, a value of 15 on 400 gives 400 * 85 / 100 = 340, and the fee
                    // column shows "15.00%".
                    cells.Add(new TableCell("Office Use Discount"));
                    cells.Add(new TableCell(tuQuotePage.YourBusinessOfficeUseValue.ToString("0.00") + "%"));
                    cells.Add(new TableCell(currencySymbol + runningSum.ToString("0.00")));
                }

                // The TOTAL row leaves the fee column blank and shows the final running sum.
                cells.Add(new TableCell("TOTAL:"));
                cells.Add(new TableCell(String.Empty));
                cells.Add(new TableCell(currencySymbol + runningSum.ToString("0.00")));

                // The three blank cells form an empty row that separates this block from the next
                // project's header while keeping the row width at 3.
                cells.Add(new TableCell(String.Empty));
                cells.Add(new TableCell(String.Empty));
                cells.Add(new TableCell(String.Empty));
            }

            // Other projects are added after the Your Business block, in the order the quote page
            // returns them. A null list adds nothing.
            var otherProjects = tuQuotePage.GetOtherProjects();
            if (otherProjects != null)
            {
                // Only projects that are both started and selected get a block in the table.
                foreach (var otherProject in otherProjects
                    .Where(o => o.Started && o.Selected))
                {
                    // Each case casts the project to the class that matches its stored type before
                    // pricing it.
                    switch ((OtherProject.ProjectType)otherProject.Type)
                    {
                        case OtherProject.ProjectType.SpecialProject:
                            var specialProject = (SpecialProject)otherProject;

                            // Special projects and mortgage references show only a header row and
                            // their total price, with no breakdown and no blank row after them.
                            cells.Add(new TableCell("Special Project - " + specialProject.Description, true));
                            cells.Add(new TableCell("Fee", true));
                            cells.Add(new TableCell("Running sum", true));

                            cells.Add(new TableCell("TOTAL:"));
                            cells.Add(new TableCell(String.Empty));
                            cells.Add(new TableCell(currencySymbol + specialProject.Price(tuQuotePage.QuoteOptions).ToString("0.00")));
                            break;

                        case OtherProject.ProjectType.MortgageReference:
                            var mortgageReference = (MortgageReference)otherProject;

                            cells.Add(new TableCell("Mortgage Reference", true));
                            cells.Add(new TableCell("Fee", true));
                            cells.Add(new TableCell("Running sum", true));

                            cells.Add(new TableCell("TOTAL:"));
                            cells.Add(new TableCell(String.Empty));
                            cells.Add(new TableCell(currencySymbol + mortgageReference.Price(tuQuotePage.QuoteOptions).ToString("0.00")));
                            break;

                        case OtherProject.ProjectType.YourTaxInternal:
                            var yourTaxInternal = (YourTaxInternal)otherProject;

                            // Each Your Tax project keeps its own running sum, starting at 0 and
                            // separate from the Your Business sum.
                            double yourTaxRunningSum = 0;

                            cells.Add(new TableCell("Your Tax", true));
                            cells.Add(new TableCell("Fee", true));
                            cells.Add(new TableCell("Running sum", true));

                            // Restricted-bundling categories are summed before the service-level
                            // row, and unrestricted ones after it with the level's discount. This
                            // matches the order shown in the printed workings.
                            foreach (var item in yourTaxInternal.ExtraCategories
                            .Where(c => c.RestrictBundling)
                            .SelectMany(c => c.Items)
                            .Where(i => i.Selected))
                            {
                                // Restricted-bundling items pass an empty level id, 0% discount
                                // and an empty salary id, so no bundle discount is applied to
                                // them.
                                cells.AddRange(GetPrintWorkingsTableCellsFromExtraItem(item, currencySymbol, String.Empty, 0, String.Empty, yourTaxRunningSum, out yourTaxRunningSum));
                            }

                            if (!String.IsNullOrEmpty(yourTaxInternal.SelectedServiceLevelId))
                            {
                                // The level is looked up through the quote page. A null result
                                // skips both the level row and every unrestricted item, so those
                                // items are then left out of the Your Tax total.
                                var selectedServiceLevel = tuQuotePage.YourTaxGetServiceLevel(yourTaxInternal.SelectedServiceLevelId);

                                if (selectedServiceLevel != null)
                                {
                                    cells.Add(new TableCell("Service Level: " + selectedServiceLevel.Name + "(" + (selectedServiceLevel.BundledDiscountPercentage * -1).ToString() + "%)"));
                                    cells.Add(new TableCell(_notApplicable));
                                    cells.Add(new TableCell(currencySymbol + yourTaxRunningSum.ToString("0.00")));

                                    foreach (var item in yourTaxInternal.ExtraCategories
                                        .Where(c => !c.RestrictBundling)
                                        .SelectMany(c => c.Items)
                                        .Where(i => i.Selected))
                                    {
                                        // Unrestricted items get the level's id and bundle
                                        // discount, so bundling can change their price. An empty
                                        // salary id is passed, as for restricted items.
                                        cells.AddRange(GetPrintWorkingsTableCellsFromExtraItem(item, currencySymbol, selectedServiceLevel.Id, selectedServiceLevel.BundledDiscountPercentage, String.Empty, yourTaxRunningSum, out yourTaxRunningSum));
                                    }
                                }
                            }

                            cells.Add(new TableCell("TOTAL:"));
                            cells.Add(new TableCell(String.Empty));
                            cells.Add(new TableCell(currencySymbol + yourTaxRunningSum.ToString("0.00")));

                            // A blank row ends each Your Tax block, as it ends the Your Business
                            // block.
                            cells.Add(new TableCell(String.Empty));
                            cells.Add(new TableCell(String.Empty));
                            cells.Add(new TableCell(String.Empty));
                            break;

                        default:
                            // Any project type without a case here stops document generation
                            // rather than silently leaving the project out.
                            throw new NotSupportedException();
                    }
                }
            }

            // The workings placeholder is added only when there are rows. With no rows the
            // placeholder is left unreplaced in the document.
            if (cells.Any())
            {
                // The cells are laid out in three columns. If the count were not a multiple of
                // three, CreateTableFromCells would return an empty table.
                replacementFields.Add(new ReplacementField("<WorkingsTable>", false, new ReplacementFieldSection[] { CreateTableFromCells(cells, 3) }));
            }

            return replacementFields.ToArray();
        }

        /// <summary>
        /// Lists the quote options as reference tables: service levels first, then trading
        /// entities, business types, turnover ranges, accounting systems and audit risks when Your
        /// Business is allowed, then the optional extras. Sections that are not allowed still have
        /// their tags replaced with N/A.
        /// </summary>
        internal static ReplacementField[] ReplacePrintPriceListsFields(IApplicationInterface AI, QuoteOptions quoteOptions, string pelbeVelDomain, string currencySymbol, int[] relevantQuotePageFeatureCodes, bool allowYourBusiness, bool allowYourTax)
        {
            var replacementFields = new List<ReplacementField>();

            // Document links are formed as domain + "/view/" + id. An id of 0 means no document
            // and prints N/A.
            pelbeVelDomain = pelbeVelDomain + "/view/";

            replacementFields.Add(new ReplacementField("<DivisionName>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, AI.UserDivisionName) }));
            replacementFields.Add(new ReplacementField("<Date>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, DateTime.Now.Date.ToLongDateString()) }));

            // Tables
            var cells = new List<TableCell>();

            // The service-level table is built when either the business or the tax section is
            // allowed.
            if (allowYourBusiness || allowYourTax)
            {
                // Service Levels
                cells.Add(new TableCell("Name", true));
                cells.Add(new TableCell("Bundled Discount", true));
                cells.Add(new TableCell("Related System Builder Document", true));
                cells.Add(new TableCell("Zero Base Figure", true));

                // A collection with no feature-code restrictions is listed only when the business
                // section is allowed. A restricted collection is listed when any of its codes is
                // among the relevant feature codes.
                foreach (var serviceLevelCollection in quoteOptions.ServiceLevelCollections
                    .Where(c =>
                        ((allowYourBusiness && (c.FeatureCodeRestrictions == null || !c.FeatureCodeRestrictions.Any())) || (c.FeatureCodeRestrictions != null && c.FeatureCodeRestrictions.Any(r => relevantQuotePageFeatureCodes.Contains(r))))
                        && c.ServiceLevels != null))
                {
                    // Each level becomes one row of four cells, labelled "collection - level".
                    foreach (var serviceLevel in serviceLevelCollection.ServiceLevels)
                    {
                        cells.Add(new TableCell(serviceLevelCollection.Name + " - " + serviceLevel.Name));
                        cells.Add(new TableCell(serviceLevel.BundledDiscountPercentage.ToString() + "%"));
                        // A document id of 0 prints N/A. Any other id prints as the domain prefix
                        // followed by the id.
                        cells.Add(new TableCell(serviceLevel.RelatedDocumentId == 0 ? _notApplicable : pelbeVelDomain + serviceLevel.RelatedDocumentId.ToString()));
                        // The boolean prints in its default text form, True or False.
                        cells.Add(new TableCell(serviceLevel.ZeroBaseFigure.ToString()));
                    }
                }
                // Each "else" branch fills the same placeholders with N/A, so every table
                // placeholder is always replaced.
                replacementFields.Add(new ReplacementField("<ServiceLevelTable>", false, new TableReplacementFieldSection[] { CreateTableFromCells(cells, 4) }));
            }
            else
            {
                replacementFields.Add(new ReplacementField("<ServiceLevelTable>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, _notApplicable) }));
            }

            if (allowYourBusiness)
            {
                // Trading Entities
                cells = new List<TableCell>();

                cells.Add(new TableCell("Name", true));
                cells.Add(new TableCell("Base Figure", true));
                cells.Add(new TableCell("Limited Company?", true));
                cells.Add(new TableCell("Audit Required?", true));
                cells.Add(new TableCell("Minimum Fee", true));
                cells.Add(new TableCell("FPA Text", true));
                cells.Add(new TableCell("Related System Builder Document", true));

                // Trading entities and business types are sorted by name. Turnover ranges,
                // accounting systems and audit risks keep the order they have in the options.
                foreach (var tradingEntity in quoteOptions.TradingEntities.OrderBy(t => t.Name))
                {
                    cells.Add(new TableCell(tradingEntity.Name));
                    cells.Add(new TableCell(currencySymbol + tradingEntity.BaseFigure.ToString("0.00")));
                    cells.Add(new TableCell(tradingEntity.IsLimitedCompany.ToString()));
                    cells.Add(new TableCell(tradingEntity.IsAuditRequired.ToString()));
                    cells.Add(new TableCell(currencySymbol + tradingEntity.MinimumFee.ToString("0.00")));
                    cells.Add(new TableCell(tradingEntity.FPAText));
                    cells.Add(new TableCell(tradingEntity.FPADocumentId == 0 ? _notApplicable : pelbeVelDomain + tradingEntity.FPADocumentId.ToString()));
                }
                // The width of 7 matches the seven headers, and each entity adds seven cells, so
                // the layout holds.
                replacementFields.Add(new ReplacementField("<TradingEntityTable>", false, new TableReplacementFieldSection[] { CreateTableFromCells(cells, 7) }));

                // Business Types
                cells = new List<TableCell>();

                cells.Add(new TableCell("Name", true));
                cells.Add(new TableCell("Base Figure", true));
                cells.Add(new TableCell("Audit Required?", true));
                cells.Add(new TableCell("Minimum Fee", true));
                cells.Add(new TableCell("FPA Text", true));

                foreach (var businessType in quoteOptions.BusinessTypes.OrderBy(b => b.Name))
                {
                    cells.Add(new TableCell(businessType.Name));
                    cells.Add(new TableCell(currencySymbol + businessType.BaseFigure.ToString("0.00")));
                    cells.Add(new TableCell(businessType.IsAuditRequired.ToString()));
                    cells.Add(new TableCell(currencySymbol + businessType.MinimumFee.ToString("0.00")));
                    cells.Add(new TableCell(businessType.FPAText));
                }
                // Five columns, matching the five header cells and the five cells added for each
                // business type.
                replacementFields.Add(new ReplacementField("<BusinessTypesTable>", false, new TableReplacementFieldSection[] { CreateTableFromCells(cells, 5) }));

                // Turnover Ranges
                cells = new List<TableCell>();

                cells.Add(new TableCell("Range", true));
                cells.Add(new TableCell("Price Modifier", true));

                foreach (var turnoverRange in quoteOptions.TurnoverRanges)
                {
                    cells.Add(new TableCell(turnoverRange.LowerLimit.ToString() + " - " + turnoverRange.UpperLimit.ToString()));
                    cells.Add(new TableCell(turnoverRange.PriceModifier.ToString() + "%"));
                }
                // Two columns: the range as "lower - upper" and its modifier as a percentage.
                replacementFields.Add(new ReplacementField("<TurnoverRangeTable>", false, new TableReplacementFieldSection[] { CreateTableFromCells(cells, 2) }));

                // Accounting systems
                cells = new List<TableCell>();

                cells.Add(new TableCell("Name", true));
                cells.Add(new TableCell("Price Modifier", true));

                // Systems with a null description list are skipped. Each description of a system
                // is its own row, labelled "system - description".
                foreach (var accountingSystem in quoteOptions.AccountingSystems.Where(s => s.AccountingDescriptions != null))
                {
                    foreach (var accountingSystemDescription in accountingSystem.AccountingDescriptions)
                    {
                        cells.Add(new TableCell(accountingSystem.Name + " - " + accountingSystemDescription.Name));
                        cells.Add(new TableCell(accountingSystemDescription.PriceModifier.ToString() + "%"));
                    }
                }
                replacementFields.Add(new ReplacementField("<AccountingSystemsTable>", false, new TableReplacementFieldSection[] { CreateTableFromCells(cells, 2) }));

                // Audit risk
                cells = new List<TableCell>();

                cells.Add(new TableCell("Name", true));
                cells.Add(new TableCell("Value", true));
                cells.Add(new TableCell("FPA Text", true));

                foreach (var auditRiskType in quoteOptions.AuditRiskTypes)
                {
                    cells.Add(new TableCell(auditRiskType.Name));
                    cells.Add(new TableCell(currencySymbol + auditRiskType.Value.ToString("0.00")));
                    cells.Add(new TableCell(auditRiskType.FPAText));
                }

                // Three columns, matching the name, value and FPA text headers.
                replacementFields.Add(new ReplacementField("<AuditRiskTable>", false, new TableReplacementFieldSection[] { CreateTableFromCells(cells, 3) }));

            }
            else
            {
                // These five N/A entries match the five tables built above, so no placeholder is
                // left in the output when Your Business is not allowed.
                replacementFields.Add(new ReplacementField("<TradingEntityTable>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, _notApplicable) }));
                replacementFields.Add(new ReplacementField("<BusinessTypesTable>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, _notApplicable) }));
                replacementFields.Add(new ReplacementField("<TurnoverRangeTable>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, _notApplicable) }));
                replacementFields.Add(new ReplacementField("<AccountingSystemsTable>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, _notApplicable) }));
                replacementFields.Add(new ReplacementField("<AuditRiskTable>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, _notApplicable) }));
            }

            // Optional extras
            if (allowYourBusiness || allowYourTax)
            {
                // This flag starts false and is never set in this method, so every item takes the
                // text-block branch below. The 13-column branch is reached only if the flag is set
                // to true.
                var first = false;
                // Collects the table sections for every item. They all become the sections of the
                // single OptionalExtrasTable tag.
                var tableSections = new List<TableReplacementFieldSection>();

                // A group needs a non-null category list and must pass the same feature-code rule
                // as the service-level collections.
                foreach (var extraGroup in quoteOptions.ExtraGroups
                    .Where((g) =>
                        g.Categories != null
                        && ((allowYourBusiness && (g.FeatureCodeRestrictions == null || !g.FeatureCodeRestrictions.Any()))
                        || (g.FeatureCodeRestrictions != null
                        && g.FeatureCodeRestrictions.Any(c => relevantQuotePageFeatureCodes.Contains(c))))))
                {
                    // Categories with a null item list are skipped. Items are walked in their
                    // stored order.
                    foreach (var extraCategory in extraGroup.Categories.Where(c => c.Items != null))
                    {
                        var items = extraCategory.Items;
                        for (int i = 0; i < items.Length; i++)
                        {
                            var extraItem = items[i];

                            cells = new List<TableCell>();

                            if (first)
                            {
                                cells.Add(new TableCell("Group Name", true));
                                cells.Add(new TableCell("Category Name", true));
                                cells.Add(new TableCell("Item Name", true));
                                cells.Add(new TableCell("Fee Type", true));
                                cells.Add(new TableCell("Choice", true));
                                cells.Add(new TableCell("Lower", true));
                                cells.Add(new TableCell("Upper", true));
                                cells.Add(new TableCell("Price", true));
                                cells.Add(new TableCell("Limited Company Only?", true));
                                cells.Add(new TableCell("Quality Rating Modifier", true));
                                cells.Add(new TableCell("Supporting System Builder Document", true));
                                cells.Add(new TableCell("Other Categories Shown In", true));
                                cells.Add(new TableCell("Service Levels Bundled In", true));

                                switch (extraItem.GetExtraItemType())
                                {
                                    case OptionsExtraItem.ItemTypes.FixedPrice:
                                        // A fixed price gives one row with only the price column
                                        // filled, with Choice, Lower and Upper left blank, and it
                                        // carries the per-item columns.
                                        cells.AddRange(CreatePrintPriceListsExtraItemTableCells(quoteOptions, pelbeVelDomain, extraGroup, extraCategory, extraItem, SpaceStringOnUpper(extraItem.GetExtraItemType().ToString()), String.Empty, String.Empty, String.Empty, currencySymbol + extraItem.FixedPrice.ToString("0.00"), true));
                                        break;

                                    case OptionsExtraItem.ItemTypes.LookupTable:
                                    case OptionsExtraItem.ItemTypes.PriceMultiple:
                                        // Only the first lookup row carries the group, category,
                                        // item and other per-item columns. Later rows leave them
                                        // blank so the item reads as one block.
                                        for (int j = 0; j < extraItem.LookupTableItems.Length; j++)
                                            cells.AddRange(CreatePrintPriceListsExtraItemTableCells(quoteOptions, pelbeVelDomain, extraGroup, extraCategory, extraItem, SpaceStringOnUpper(extraItem.GetExtraItemType().ToString()), String.Empty, extraItem.LookupTableItems[j].LowerFigure.ToString(), extraItem.LookupTableItems[j].UpperFigure.ToString(), currencySymbol + extraItem.LookupTableItems[j].Price.ToString("0.00"), j == 0));
                                        break;

                                    case OptionsExtraItem.ItemTypes.PayrollTable:
                                        // Weekly rows come first, and only the first weekly row
                                        // carries the per-item columns. The monthly rows that
                                        // follow leave those columns blank.
                                        for (int j = 0; j < extraItem.WeeklyPayrollTableItems.Length; j++)
                                            cells.AddRange(CreatePrintPriceListsExtraItemTableCells(quoteOptions, pelbeVelDomain, extraGroup, extraCategory, extraItem, SpaceStringOnUpper(extraItem.GetExtraItemType().ToString()), String.Empty, extraItem.WeeklyPayrollTableItems[j].LowerFigure.ToString(), extraItem.WeeklyPayrollTableItems[j].UpperFigure.ToString(), currencySymbol + extraItem.WeeklyPayrollTableItems[j].Price.ToString("0.00"), j == 0));
                                        for (int j = 0; j < extraItem.MonthlyPayrollTableItems.Length; j++)
                                            cells.AddRange(CreatePrintPriceListsExtraItemTableCells(quoteOptions, pelbeVelDomain, extraGroup, extraCategory, extraItem, SpaceStringOnUpper(extraItem.GetExtraItemType().ToString()), String.Empty, extraItem.MonthlyPayrollTableItems[j].LowerFigure.ToString(), extraItem.MonthlyPayrollTableItems[j].UpperFigure.ToString(), currencySymbol + extraItem.MonthlyPayrollTableItems[j].Price.ToString("0.00"), false));
                                        // The fixed-salary discount is added as its own row, with
                                        // the percentage in the Choice column and no bounds or
                                        // price.
                                        cells.AddRange(CreatePrintPriceListsExtraItemTableCells(quoteOptions, pelbeVelDomain, extraGroup, extraCategory, extraItem, "Fixed Salary Discount", extraItem.FixedSalaryReductionPercentage.ToString() + "%", String.Empty, String.Empty, String.Empty, false));
                                        break;
                                }

                                // Each item becomes two tables: the 13-column price grid, then a
                                // one-column table for its description.
                                tableSections.Add(CreateTableFromCells(cells, 13));

                                cells = new List<TableCell>();

                                cells.Add(new TableCell(extraItem.Description ?? String.Empty));

                                tableSections.Add(CreateTableFromCells(cells, 1));
                            }
                            else
                            {
                                // This branch writes one labelled line per field into a single
                                // cell, giving one one-column table for each item.
                                var sb = new StringBuilder();

                                sb.AppendLine("Group Name: " + extraGroup.Title);
                                sb.AppendLine("Category Name: " + extraCategory.Title);
                                sb.AppendLine("Item Name: " + extraItem.Name);
                                // The enum name is split on capital letters for display, so
                                // "PayrollTable" prints as "Payroll Table".
                                sb.AppendLine("Fee Type: " + SpaceStringOnUpper(extraItem.GetExtraItemType().ToString()));

                                switch (extraItem.GetExtraItemType())
                                {
                                    case OptionsExtraItem.ItemTypes.FixedPrice:
                                        sb.AppendLine("Price: " + currencySymbol + extraItem.FixedPrice.ToString("0.00"));
                                        break;

                                    case OptionsExtraItem.ItemTypes.LookupTable:
                                    case OptionsExtraItem.ItemTypes.PriceMultiple:
                                        // Each lookup row prints as three lines: lower figure,
                                        // upper figure and price.
                                        for (int j = 0; j < extraItem.LookupTableItems.Length; j++)
                                        {
                                            sb.AppendLine("Lower: " + extraItem.LookupTableItems[j].LowerFigure.ToString());
                                            sb.AppendLine("Upper: " + extraItem.LookupTableItems[j].UpperFigure.ToString());
                                            sb.AppendLine("Price: " + currencySymbol + extraItem.LookupTableItems[j].Price.ToString("0.00"));
                                        }
                                        break;

                                    case OptionsExtraItem.ItemTypes.PayrollTable:
                                        for (int j = 0; j < extraItem.WeeklyPayrollTableItems.Length; j++)
                                        {
                                            sb.AppendLine("Lower: " + extraItem.WeeklyPayrollTableItems[j].LowerFigure.ToString());
                                            sb.AppendLine("Upper: " + extraItem.WeeklyPayrollTableItems[j].UpperFigure.ToString());
                                            sb.AppendLine("Price: " + currencySymbol + extraItem.WeeklyPayrollTableItems[j].Price.ToString("0.00"));
                                        }
                                        for (int j = 0; j < extraItem.MonthlyPayrollTableItems.Length; j++)
                                        {
                                            sb.AppendLine("Lower: " + extraItem.MonthlyPayrollTableItems[j].LowerFigure.ToString());
                                            sb.AppendLine("Upper: " + extraItem.MonthlyPayrollTableItems[j].UpperFigure.ToString());
                                            sb.AppendLine("Price: " + currencySymbol + extraItem.MonthlyPayrollTableItems[j].Price.ToString("0.00"));
                                        }
                                        // The fixed-salary reduction is printed after both payroll
                                        // tables, as a percentage.
                                        sb.AppendLine("Fixed Salary Discount: " + extraItem.FixedSalaryReductionPercentage.ToString() + "%");
                                        break;
                                }

                                sb.AppendLine("Limited Company Only: " + extraItem.LimitedCompanyOnly.ToString());
                                // The modifier is shown by the name of its accounting description.
                                // First throws if the id is not found in any system with a
                                // description list.
                                if (!String.IsNullOrEmpty(extraItem.QualityRatingModifierAccountingDescriptionId))
                                    sb.AppendLine("Quality Rating Modifier: " + quoteOptions.AccountingSystems.Where(s => s.AccountingDescriptions != null).SelectMany(s => s.AccountingDescriptions).Where(d => d.Id == extraItem.QualityRatingModifierAccountingDescriptionId).First().Name);
                                // A link line is written only for a positive document id;
                                // otherwise the line is left out.
                                if (extraItem.RelatedDocumentId > 0)
                                    sb.AppendLine("Supporting System Builder Document: " + pelbeVelDomain + extraItem.RelatedDocumentId.ToString());

                                // Titles of the other categories are sorted and joined with
                                // commas. At least one listed id must match a category, because
                                // Aggregate without a seed throws on an empty sequence.
                                if (extraItem.ShownInExtraCategories != null && extraItem.ShownInExtraCategories.Any())
                                    sb.AppendLine("Other Categories Shown In: " + quoteOptions.ExtraGroups.Where(g => g.Categories != null).SelectMany(g => g.Categories).Where(c => extraItem.ShownInExtraCategories.Any(f => f.ExtraCategoryId == c.Id)).Select(c => c.Title).OrderBy(t => t).Aggregate((a, b) => a + ", " + b));
                                if (extraItem.BundledInServiceLevelIds != null && extraItem.BundledInServiceLevelIds.Any())
                                {
                                    // Level names are sorted and joined with String.Join, which
                                    // gives empty text rather than an exception when no id matches
                                    // a level.
                                    var serviceLevels = quoteOptions.ServiceLevelCollections.Where(c => c.ServiceLevels != null).SelectMany(c => c.ServiceLevels).Where(l => extraItem.BundledInServiceLevelIds.Contains(l.Id)).Select(l => l.Name).ToArray();
                                    serviceLevels = serviceLevels.OrderBy(n => n).ToArray();

                                    sb.AppendLine("Service Levels Bundled In: " + String.Join(", ", serviceLevels));
                                }

                                // The description line is written only when the text is not empty.
                                if (!String.IsNullOrEmpty(extraItem.Description)) sb.AppendLine("Description: " + extraItem.Description);

                                // Ends the item's text with an empty line inside its cell.
                                sb.AppendLine();

                                cells.Add(new TableCell(sb.ToString()));

                                tableSections.Add(CreateTableFromCells(cells, 1));
                            }
                        }
                    }
                }

                // All item tables are placed under this one tag in the order they were built. If
                // no group qualifies, the tag gets no sections at all.
                replacementFields.Add(new ReplacementField("<OptionalExtrasTable>", false, tableSections.ToArray()));
            }
            else
            {
                replacementFields.Add(new ReplacementField("<OptionalExtrasTable>", false, new ReplacementFieldSection[] { new ParaReplacementFieldSection(null, _notApplicable) }));
            }

            return replacementFields.ToArray();
        }

        #region Common Methods

        /// <summary>
        /// Works recursively by millions, thousands and hundreds. "and" is inserted before the last
        /// two digits only when a larger part precedes them. For example, 1005 gives "One thousand
        /// and five" and 40 gives "Forty".
        /// </summary>
        private static string NumberToWords(int number)
        {
            // Zero is only handled at the top level. Each scale is worded only when its quotient
            // is positive, so the recursive calls never receive 0.
            if (number == 0)
                return "zero";

            // Negative input is worded as "minus" followed by the absolute value.
            if (number < 0)
                return "minus " + NumberToWords(Math.Abs(number));
            string words = "";

            // Each scale takes its quotient, words it through a recursive call and keeps the
            // remainder. For example, 2345678 is worded as 2 million, then 345 thousand, then 678.
            if ((number / 1000000) > 0)
            {
                words += NumberToWords(number / 1000000) + " million ";
                number %= 1000000;
            }
            if ((number / 1000) > 0)
            {
                words += NumberToWords(number / 1000) + " thousand ";
                number %= 1000;
            }
            if ((number / 100) > 0)
            {
                words += NumberToWords(number / 100) + " hundred ";
                number %= 100;
            }
            if (number > 0)
            {
                if (words != "")
                    words += "and ";
                // Numbers below 20 have their own words. From 20 to 99, the tens word is followed
                // by a hyphen and the unit when the unit is not zero, so 42 gives "Forty-two" at
                // the top level and 40 gives "Forty".
                var unitsMap = new[] { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine", "ten", "eleven", "twelve", "thirteen", "fourteen", "fifteen", "sixteen", "seventeen", "eighteen", "nineteen" };
                var tensMap = new[] { "zero", "ten", "twenty", "thirty", "forty", "fifty", "sixty", "seventy", "eighty", "ninety" };

                if (number < 20)
                    words += unitsMap[number];
                else
                {
                    words += tensMap[number / 10];
                    if ((number % 10) > 0)
                        words += "-" + unitsMap[number % 10];
                }
            }
            // Only the first letter of the whole phrase is capitalised. Recursive calls also
            // capitalise, so inner group words may start with a capital. One-character results are
            // returned unchanged.
            return words.Length < 2 ? words : char.ToUpper(words[0]) + words.Substring(1);
        }

        /// <summary>
        /// Lays a flat list of cells out as a grid of the given width, filling each row from left
        /// to right.
        /// </summary>
        private static TableReplacementFieldSection CreateTableFromCells(List<TableCell> tableCells, int columns)
        {
            // Starts as an empty table, which is what is returned when the cells do not fit the
            // width.
            var tableSection = new TableReplacementFieldSection(0, 0);

            // Cells fill the grid row by row, so the count must be a whole multiple of the column
            // count. Otherwise the empty 0 x 0 table is returned and nothing is drawn. For
            // example, 9 cells in 3 columns give 3 rows, but 10 cells give an empty table.
            if (tableCells.Count > 0 && columns <= tableCells.Count && ((double)tableCells.Count / (double)columns) % 1 == 0)
            {
                // The row count is the cell count divided by the width, so 12 cells in 4 columns
                // give 3 rows.
                tableSection = new TableReplacementFieldSection(tableCells.Count / columns, columns);

                int row = 0;
                int column = 0;
                foreach (var tableCell in tableCells)
                {
                    // Copies the text, bold flag and alignment into the section cell at the
                    // current position.
                    tableSection[row, column] = new TableReplacementFieldSectionCell(tableCell.Text, tableCell.Bold, tableCell.Alignment);

                    // The column moves right until the last column, then goes back to column 0 on
                    // the next row.
                    if (column < (columns - 1))
                    {
                        column++;
                    }
                    else
                    {
                        column = 0;
                        row++;
                    }
                }
            }

            return tableSection;
        }

        /// <summary>
        /// Returns one three-cell row: the item's description, its final price and the new running
        /// sum. The price comes from the item's FinalPrice, with the level id, bundle discount and
        /// salary id passed through unchanged.
        /// </summary>
        private static List<TableCell> GetPrintWorkingsTableCellsFromExtraItem(OptionsExtraItem item, string currencySymbol, string selectedServiceLevelId, int serviceLevelDiscountPercentage, string salaryId, double runningSum, out double newRunningSum)
        {
            var tableCells = new List<TableCell>();

            var finalPriceForItem = item.FinalPrice(selectedServiceLevelId, serviceLevelDiscountPercentage, salaryId);

            // For example, a running sum of 100 and an item price of -150 give 0 as the new sum,
            // while the fee cell still shows the negative price.
            newRunningSum = runningSum + finalPriceForItem;
            // The running sum is never allowed below zero, even when an item's final price is
            // negative.
            if (newRunningSum < 0)
            {
                newRunningSum = 0;
            }
            // The discount note is appended only for a positive item discount.
            var discountText = item.DiscountPercentage > 0 ? " (Discount: " + item.DiscountPercentage.ToString() + "%)" : String.Empty;

            // The wording of the first cell depends on the item type: the plain name, the chosen
            // bounds, the payroll description, or the multiple.
            switch (item.GetExtraItemType())
            {
                case OptionsExtraItem.ItemTypes.FixedPrice:
                    tableCells.Add(new TableCell(item.Name + discountText));
                    break;

                case OptionsExtraItem.ItemTypes.LookupTable:
                    // This assumes exactly one selected lookup row. First() throws if none of the
                    // item's rows are selected.
                    tableCells.Add(new TableCell(item.Name + ": " + item.LookupTableItems.Where(i => item.SelectedTableItemIds.Contains(i.Id)).First().LowerFigure.ToString() + " - " + item.LookupTableItems.Where(i => item.SelectedTableItemIds.Contains(i.Id)).First().UpperFigure.ToString() + discountText));
                    // The row is printed as "name: lower - upper", with the discount note at the
                    // end when there is one.
                    break;

                case OptionsExtraItem.ItemTypes.PayrollTable:
                    // Salary versus hourly depends on whether the salary id is among the selected
                    // ids, not on the chosen row.
                    var isSalary = item.SelectedTableItemIds.Contains(salaryId);
                    bool isMonthly;
                    LookupTableItem lookupTableItem;
                    // Monthly rows are checked first, and weekly is used only when no monthly row
                    // is selected.
                    if (item.MonthlyPayrollTableItems.Any(i => item.SelectedTableItemIds.Contains(i.Id)))
                    {
                        isMonthly = true;
                        // The first selected monthly row gives the bounds shown in the
                        // description.
                        lookupTableItem = item.MonthlyPayrollTableItems.Where(i => item.SelectedTableItemIds.Contains(i.Id)).First();
                    }
                    else
                    {
                        isMonthly = false;
                        // First throws if no weekly row is selected either, so a payroll item
                        // needs a selected row in one of its two tables.
                        lookupTableItem = item.WeeklyPayrollTableItems.Where(i => item.SelectedTableItemIds.Contains(i.Id)).First();
                    }
                    // For example, a selected monthly row from 1 to 5 with the salary id selected
                    // reads "name: 1 - 5 employees paid monthly on a salary basis".
                    tableCells.Add(new TableCell(item.Name + ": " + lookupTableItem.LowerFigure.ToString() + " - " + lookupTableItem.UpperFigure.ToString() + " employees paid " + (isMonthly ? "monthly" : "weekly") + " on a " + (isSalary ? "salary" : "hourly") + " basis" + discountText));
                    break;

                case OptionsExtraItem.ItemTypes.PriceMultiple:
                    // The multiple uses default formatting, so a multiple of 3 reads "name x 3".
                    tableCells.Add(new TableCell(item.Name + " x " + item.PriceMultiple.ToString() + discountText));
                    break;
            }

            // The fee cell shows the item's own final price, taken before the running sum is held
            // at zero.
            tableCells.Add(new TableCell(currencySymbol + finalPriceForItem.ToString("0.00")));
            tableCells.Add(new TableCell(currencySymbol + newRunningSum.ToString("0.00")));

            return tableCells;
        }

        /// <summary>
        /// Used to turn item-type enum names into readable labels for the price lists.
        /// </summary>
        private static string SpaceStringOnUpper(string text)
        {
            var sb = new StringBuilder();

            foreach (var character in text)
            {
                // A space is inserted before each capital except the first character, so
                // "FixedPrice" becomes "Fixed Price".
                if (Char.IsUpper(character) && sb.Length > 0) sb.Append(' ');
                // Capitals that follow each other each get a space, so "ABC" becomes "A B C".
                sb.Append(character);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Builds one 13-cell row that matches the 13 headers of the grid layout. When first is
        /// false, only fee type, choice, bounds and price are filled, so extra rows of the same
        /// item sit under the first as one block.
        /// </summary>
        private static List<TableCell> CreatePrintPriceListsExtraItemTableCells(QuoteOptions quoteOptions, string pelbeVelDomain, OptionsExtraGroup extraGroup, OptionsExtraCategory extraCategory, OptionsExtraItem extraItem, string feeType, string choice, string lower, string upper, string price, bool first)
        {
            var cells = new List<TableCell>();

            cells.Add(new TableCell(first ? extraGroup.Title : String.Empty));
            cells.Add(new TableCell(first ? extraCategory.Title : String.Empty));
            cells.Add(new TableCell(first ? extraItem.Name : String.Empty));
            cells.Add(new TableCell(feeType));
            cells.Add(new TableCell(choice));
            cells.Add(new TableCell(lower));
            cells.Add(new TableCell(upper));
            cells.Add(new TableCell(price));
            cells.Add(new TableCell(first ? extraItem.LimitedCompanyOnly.ToString() : String.Empty));
            // First throws when the quality rating id matches no accounting description in any
            // system that has a description list.
            cells.Add(new TableCell(first ? (String.IsNullOrEmpty(extraItem.QualityRatingModifierAccountingDescriptionId) ? String.Empty : quoteOptions.AccountingSystems.Where(s => s.AccountingDescriptions != null).SelectMany(s => s.AccountingDescriptions).Where(d => d.Id == extraItem.QualityRatingModifierAccountingDescriptionId).First().Name) : String.Empty));
            cells.Add(new TableCell(first ? (extraItem.RelatedDocumentId == 0 ? _notApplicable : pelbeVelDomain + extraItem.RelatedDocumentId.ToString()) : String.Empty));
            // The titles of the categories where the item is also shown are sorted and joined with
            // commas. Aggregate needs at least one listed id to match a category.
            cells.Add(new TableCell(first ? (extraItem.ShownInExtraCategories != null && extraItem.ShownInExtraCategories.Any() ? quoteOptions.ExtraGroups.Where(g => g.Categories != null).SelectMany(g => g.Categories).Where(c => extraItem.ShownInExtraCategories.Any(f => f.ExtraCategoryId == c.Id)).Select(c => c.Title).OrderBy(t => t).Aggregate((i, j) => i + ", " + j) : String.Empty) : String.Empty));
            cells.Add(new TableCell(first ? (extraItem.BundledInServiceLevelIds != null && extraItem.BundledInServiceLevelIds.Any() ? quoteOptions.ServiceLevelCollections.Where(c => c.ServiceLevels != null).SelectMany(c => c.ServiceLevels).Where(l => extraItem.BundledInServiceLevelIds.Contains(l.Id)).Select(l => l.Name).OrderBy(n => n).Aggregate((i, j) => i + ", " + j) : String.Empty) : String.Empty));

            return cells;
        }

        /// <summary>
        /// Negative amounts count as not positive and are left out. For example, 50 monthly and 200
        /// upfront with "$", registered, and suffix S give "$50.00 S payable monthly plus $200.00 S
        /// payable upfront".
        /// </summary>
        private static string GetPaymentMethodAmount(CountryInfoPage countryInfoPage, bool salesTaxRegistered, double totalMonthlyInvestment, double totalUpfrontInvestment)
        {
            string text = string.Empty;
            // Monthly and upfront amounts are combined, or shown alone when only one is positive.
            // The tax suffix is appended only when sales-tax registered. When neither is positive
            // the text is "0".
            if (totalMonthlyInvestment > 0 && totalUpfrontInvestment > 0)
                text = countryInfoPage.CurrencySymbol + totalMonthlyInvestment.ToString("0.00") + (salesTaxRegistered ? " " + countryInfoPage.SalesTaxSuffix : string.Empty) + " payable monthly plus " + countryInfoPage.CurrencySymbol + totalUpfrontInvestment.ToString("0.00") + (salesTaxRegistered ? " " + countryInfoPage.SalesTaxSuffix : string.Empty) + " payable upfront";
            else if (totalMonthlyInvestment > 0)
                text = countryInfoPage.CurrencySymbol + totalMonthlyInvestment.ToString("0.00") + (salesTaxRegistered ? " " + countryInfoPage.SalesTaxSuffix : string.Empty) + " payable monthly";
            else if (totalUpfrontInvestment > 0)
                text = countryInfoPage.CurrencySymbol + totalUpfrontInvestment.ToString("0.00") + (salesTaxRegistered ? " " + countryInfoPage.SalesTaxSuffix : string.Empty) + " payable upfront";
            else
                text = "0";

            return text;
        }

        /// <summary>
        /// Each selected item becomes one paragraph section, titled with its name plus its chosen
        /// range or multiple, with its description and a line break as the text.
        /// </summary>
        private static List<ReplacementFieldSection> GetSelectedItemFields(OptionsExtraCategory[] extraCategories, bool removeLimitedCompanyOnlyItems)
        {
            var re = new List<ReplacementFieldSection>();

            // When removeLimitedCompanyOnlyItems is true, limited-company-only items are left out.
            // Items in categories with a null item list are skipped.
            foreach (var item in extraCategories.Where(c => c.Items != null).SelectMany(c => c.Items).Where(i => i.Selected && (!i.LimitedCompanyOnly || !removeLimitedCompanyOnlyItems)))
            {
                switch (item.GetExtraItemType())
                {
                    case OptionsExtraItem.ItemTypes.FixedPrice:
                        // A fixed-price item is titled with its name only.
                        re.Add(new ParaReplacementFieldSection(item.Name, item.Description + "\r\n"));
                        break;

                    case OptionsExtraItem.ItemTypes.LookupTable:
                        // A lookup item adds its chosen bounds in brackets. First throws if none
                        // of its rows is selected.
                        re.Add(new ParaReplacementFieldSection(item.Name + " (" + item.LookupTableItems.Where(i => item.SelectedTableItemIds.Contains(i.Id)).First().LowerFigure.ToString() + " - " + item.LookupTableItems.Where(i => item.SelectedTableItemIds.Contains(i.Id)).First().UpperFigure.ToString() + ")", item.Description + "\r\n"));
                        break;

                    case OptionsExtraItem.ItemTypes.PayrollTable:
                        // Every caller, the Your Tax page included, takes the salary id from the
                        // Your Business controller.
                        var isSalary = item.SelectedTableItemIds.Contains(ModifyYourBusinessProjectModeController.GetSalaryId());
                        bool isMonthly;
                        LookupTableItem lookupTableItem;
                        // Monthly rows are checked before weekly ones, as in the workings table.
                        if (item.MonthlyPayrollTableItems.Any(i => item.SelectedTableItemIds.Contains(i.Id)))
                        {
                            isMonthly = true;
                            lookupTableItem = item.MonthlyPayrollTableItems.Where(i => item.SelectedTableItemIds.Contains(i.Id)).First();
                        }
                        else
                        {
                            isMonthly = false;
                            lookupTableItem = item.WeeklyPayrollTableItems.Where(i => item.SelectedTableItemIds.Contains(i.Id)).First();
                        }
                        re.Add(new ParaReplacementFieldSection(item.Name + " " + lookupTableItem.LowerFigure.ToString() + " - " + lookupTableItem.UpperFigure.ToString() + " employees paid " + (isMonthly ? "monthly" : "weekly") + " on a " + (isSalary ? "salary" : "hourly") + "basis", item.Description + "\r\n"));
                        break;

                    case OptionsExtraItem.ItemTypes.PriceMultiple:
                        // A price-multiple item is titled "name x multiple", using the multiple's
                        // default formatting.
                        re.Add(new ParaReplacementFieldSection(item.Name + " x " + item.PriceMultiple.ToString(), item.Description + "\r\n"));
                        break;
                }
            }

            return re;
        }

        /// <summary>
        /// The first name is the text before the first space. The last name is the text after the
        /// last space, and stays empty for a single-word name. Splitting on single spaces means a
        /// double space yields an empty part.
        /// </summary>
        private static string GetClientNamePart(string clientName, bool firstNotLast)
        {
            // An empty or all-space name leaves both parts empty.
            string namePart = string.Empty;
            // Only blank names are skipped here. A null name throws on Trim.
            if (!string.IsNullOrEmpty(clientName.Trim()))
            {
                // The name is split without trimming, so a leading or trailing space gives an
                // empty first or last part.
                var clientNameParts = clientName.Split(new char[] { ' ' }).ToList();
                if (firstNotLast)
                    namePart = clientNameParts[0];
                else
                {
                    // With a single word there is no last part, so that word appears only as the
                    // first name.
                    if (clientNameParts.Count > 1)
                        namePart = clientNameParts[clientNameParts.Count - 1];
                }
            }

            return namePart;
        }

        #region Helper classes

        /// <summary>
        /// A single cell awaiting placement in the grid, left-aligned and not bold by default.
        /// Header cells pass bold as true.
        /// </summary>
        private class TableCell
        {
            /// <summary>
            /// These values are fixed at construction. CreateTableFromCells copies text, bold flag
            /// and alignment into the section cell.
            /// </summary>
            public string Text { get; private set; }
            public bool Bold { get; private set; }
            public TableReplacementFieldSectionCell.CellAlignment Alignment { get; private set; }

            public TableCell(string text, bool bold = false, TableReplacementFieldSectionCell.CellAlignment alignment = TableReplacementFieldSectionCell.CellAlignment.Left)
            {
                this.Text = text;
                this.Bold = bold;
                this.Alignment = alignment;
            }
        }

        #endregion

        #endregion
    }
}
