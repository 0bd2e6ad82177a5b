/*
 * Builds the ordered list of PDF template documents for a quote's proposal. It first resolves
 * cached file paths for each selected part: trading entity or special project, mortgage
 * references, taxes, and a direct debit or standing order page. An uncached required template sets
 * an error. With no error, it creates TemplateDocuments whose field values come from
 * ProposalModeControllerFieldReplacer, one per selected mortgage reference and tax item. It then
 * returns them in a fixed order, or returns null with the error message.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using AF.Common;

using Lib.Common.Pages;
using Lib.Common.PDF;

#pragma warning disable 1591

namespace App.JalvaVan.Common.ProposalMode
{
    internal static class ProposalModeControllerGenerator
    {
        internal static List<TemplateDocument> CreateProposalTemplates( IApplicationInterface AI, ClientPage clientPage, App.JalvaVan.Common.Pages.TUQuotePage quotePage, out String error,
                                                                        CountryInfoPage countryInfoPage, CompanySettingsPage companySettingsPage,
                                                                        String bankName = "", String bankAddress = "", String bankAccountName = "", String bankSortCode = "", String bankAccountNumber = "", IImage signature = null )
        {
            // The error is collected here and copied to the out parameter just before each return.
            String error_ ; 

            // Check the paths to documents exist
            String tradingEntityTemplatePath   = String.Empty ;
            String mortgageReferenceTemplatePath = String.Empty ;
            String yourTaxTemplatePath = String.Empty ;
            String bankTransferTemplatePath    = String.Empty ;
            error_ = String.Empty ;

            // With neither your-business nor any selected other project, no paths are looked up
            // and the method returns null with this message.
            if( !quotePage.YourBusinessEnabled && !quotePage.GetOtherProjects().Any( o => o.Selected ) )
                error_ = "The proposal cannot be created as no parts of the quote are selected" ;
            else
            {
                if( quotePage.YourBusinessEnabled )
                {
                    bool hasLevel1   = quotePage.YourBusinessCheckFirstSectionComplete() ;
                    // The level-1 trading entity is used only when the first section is complete
                    // and the service level has ZeroBaseFigure set.
                    bool useTemplateLevel1 = hasLevel1 && quotePage.YourBusinessGetServiceLevel().ZeroBaseFigure ;
                    tradingEntityTemplatePath = AI.GetCachedDocumentFile(quotePage.YourBusinessGetTradingEntity( useTemplateLevel1 ).FPADocumentId ) ;  
                    if( String.IsNullOrEmpty( tradingEntityTemplatePath ) )
                        error_ = "This document is not currently cached : trading entity template" ;
                }
                else if( quotePage.GetOtherProjects().Any( o => o.Selected && o.Type == 1 ) )
                {
                    // The special-project template is used only when your-business is off and a
                    // type 1 project is selected, so your-business takes precedence for this
                    // single document.
                    tradingEntityTemplatePath = AI.GetCachedDocumentFile(quotePage.QuoteOptions.SpecialProjectFPATemplateDocumentId) ;  
                    if( String.IsNullOrEmpty( tradingEntityTemplatePath ) )
                        error_ = "This document is not currently cached : special project template" ;
                }

                // Each failed check overwrites error_, so with several uncached templates only the
                // last message survives. For example, if both the mortgage and tax templates are
                // missing, the tax message is reported.
                if( quotePage.GetOtherProjects().Any( o => o.Selected && o.Type == 2 ) )
                {
                    mortgageReferenceTemplatePath = AI.GetCachedDocumentFile( quotePage.QuoteOptions.MortgageReferenceFPATemplateDocumentId ) ;
                    if( String.IsNullOrEmpty( mortgageReferenceTemplatePath ) )
                        error_ = "This document is not currently cached : mortgage reference template" ;
                }

                if( quotePage.GetOtherProjects().Any( o => o.Selected && o.Type == 3 ) )
                {
                    yourTaxTemplatePath = AI.GetCachedDocumentFile( quotePage.QuoteOptions.YourTaxFPATemplateDocumentId ) ;
                    if( String.IsNullOrEmpty( yourTaxTemplatePath ) )
                        error_ = "This document is not currently cached : your tax template" ;
                }

                // DirectDebitNotStandingOrder picks which template to use. An empty path here is
                // not an error and only drops the bank page.
                if( quotePage.QuoteOptions.DirectDebitNotStandingOrder )
                    bankTransferTemplatePath = AI.GetCachedDocumentFile( quotePage.QuoteOptions.DirectDebitTemplateDocumentId ) ;
                else
                    bankTransferTemplatePath = AI.GetCachedDocumentFile( quotePage.QuoteOptions.StandingOrderTemplateDocumentId ) ;
                // Bank transfer url is optional, so no need to check path for it

            }

            List<TemplateDocument> templates = new List<TemplateDocument>();

            Lib.Common.PDF.TemplateDocument tradingEntityTemplate = null;
            List<Lib.Common.PDF.TemplateDocument> mortgageTemplates = new List<Lib.Common.PDF.TemplateDocument>();
            List<Lib.Common.PDF.TemplateDocument> yourTaxTemplates = new List<Lib.Common.PDF.TemplateDocument>();
            Lib.Common.PDF.TemplateDocument bankTransferTemplate = null;
            // Trading entity and/or special project 
            if( string.IsNullOrEmpty( error_ ) )
            {
                tradingEntityTemplate = null ;
                mortgageTemplates = new List<TemplateDocument>();
                yourTaxTemplates = new List<TemplateDocument>();
                bankTransferTemplate = null;

                // The same replacer fills fields for both the your-business and the
                // special-project template.
                if( !string.IsNullOrEmpty( tradingEntityTemplatePath ) )
                {
                    tradingEntityTemplate = new Lib.Common.PDF.TemplateDocument( tradingEntityTemplatePath,
                                                                 ProposalModeControllerFieldReplacer.ReplaceMainAndSpecialProjectFPAFields(AI, quotePage, clientPage, countryInfoPage, companySettingsPage, signature ) ) ;
                }

                // Mortgage references
                if( !string.IsNullOrEmpty( mortgageReferenceTemplatePath ) )
                {
                    // One document is built per selected mortgage reference, all from the same
                    // template file, each with its own price from QuoteOptions and its own
                    // description. If none are selected, the list stays empty.
                    var refs = quotePage.GetMortgageReferences().Where( m => m.Selected ) ;
                    foreach( var o in refs )
                        mortgageTemplates.Add( new Lib.Common.PDF.TemplateDocument( mortgageReferenceTemplatePath,
                                                                ProposalModeControllerFieldReplacer.ReplaceMortgageReferenceFPAFields( clientPage, quotePage, countryInfoPage.CurrencySymbol, o.Price( quotePage.QuoteOptions ), o.Description, signature))) ;
                }

                // Your Tax
                if( !string.IsNullOrEmpty( yourTaxTemplatePath ) )
                {
                    // As with mortgage references, one document is built per selected tax item,
                    // and the item itself is passed to the replacer.
                    var refs = quotePage.GetYourTaxes().Where( m => m.Selected ) ;
                    foreach( var y in refs )
                        yourTaxTemplates.Add( new Lib.Common.PDF.TemplateDocument( yourTaxTemplatePath,
                                                                ProposalModeControllerFieldReplacer.ReplaceYourTaxFPAFields( AI, quotePage, y, clientPage, companySettingsPage, countryInfoPage, signature ))) ;
                }

                // Bank transfer
                if( !string.IsNullOrEmpty( bankTransferTemplatePath ) && 
                    ( ( tradingEntityTemplate != null || mortgageTemplates.Any() ) || yourTaxTemplates.Any()) )
                    bankTransferTemplate = new Lib.Common.PDF.TemplateDocument( bankTransferTemplatePath,
                                            ProposalModeControllerFieldReplacer.ReplacePaymentMethodFields( AI, quotePage, countryInfoPage, companySettingsPage, signature, bankName, bankAddress, bankAccountName, bankSortCode, bankAccountNumber ) ) ;
            }

            // Pack up results...
            if( string.IsNullOrEmpty( error_ ) )
            {
                // The output order is trading entity, then mortgage references, then taxes, then
                // the bank page. The bank page is created only if at least one of the others
                // exists. For example, with your-business off, two selected mortgage references
                // and a cached direct debit template, the result holds three documents: two
                // mortgage documents and one bank page.
                if( tradingEntityTemplate != null)
                    templates.Add( tradingEntityTemplate ) ;

                if( mortgageTemplates.Any() )
                    templates.AddRange( mortgageTemplates);
                
                if( yourTaxTemplates.Any() )
                    templates.AddRange( yourTaxTemplates);

                if( bankTransferTemplate != null )
                    templates.Add( bankTransferTemplate ) ;

                error = error_ ;
                return templates ;
            }

            // This is reached only when error_ is non-empty, so callers get null rather than an
            // empty list on failure.
            error = error_ ;
            return null ;
        }
    }
}
