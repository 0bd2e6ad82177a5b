/*
 * View contract for results, started with labels, the Result array to show and the
 * illegal-dividend hint.
 */
using App.ITP.Common.Externals;
using Lib.Common;
using Lib.Common.Modes;

namespace App.ITP.Common.ResultsMode
{
    public interface IResultsModeUserInterface : IModeUserInterface
    {
        void Begin(string title, string currencySymbol, Result[] results, Hint illegalDividendHint);
    }
}
