/*
 * Builds jagged arrays of ReplacementField for a client page, an illustration page and an index,
 * given a currency symbol.
 */
using Lib.Common.Pages;
using Lib.Common.PDF;

namespace App.RP.Common.RemunerationCalculations
{
    internal interface IWorkingFieldsReplacer
    {
        ReplacementField[][] GenerateFields(ClientPage clientPage, Pages.IllustrationPage page, string currencySymbol, int index);
    }
}
