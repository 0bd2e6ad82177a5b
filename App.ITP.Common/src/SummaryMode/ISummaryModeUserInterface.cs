/*
 * View contract for the summary: Begin shows the first Summary with its input, extraction-button
 * flag and hint; Update redraws with new values.
 */
using App.ITP.Common.Externals;
using Lib.Common;
using Lib.Common.Modes;

namespace App.ITP.Common.SummaryMode
{
    public interface ISummaryModeUserInterface : IModeUserInterface
    {
        void Begin(string title, string currencySymbol, Summary summary, SummaryInput input,  bool fullExtractionButtonsEnabled, Hint illegalDividendHint);
        void Update(Summary summary, SummaryInput input);
    }
}
