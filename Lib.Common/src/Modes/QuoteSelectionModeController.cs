/*
 * Runs the quote list mode over a list supplied by the caller: Execute starts the UI with a
 * provider that returns that same list object. Selecting, duplicating and going back to clients
 * are handed to the completion callback with a CompleteResult. Deleting removes the page through
 * AI and drops the matching entry from the shared list, so the provider then returns it without
 * that quote.
 */
using System;
using System.Collections.Generic;
using AF.Common;
using Lib.Common.Pages;
using Lib.Common.Selection;
using System.Linq;

namespace Lib.Common.Modes
{
    public class QuoteSelectionModeController : ModeController<IQuoteSelectionModeUserInterface>, IQuoteSelectionModeController
    {
        public enum CompleteResult
        {
            LoadQuote,
            DuplicateQuote,
            ReturnToClients,
            /// <summary>
            /// Aliases share the underlying values: New equals LoadQuote, Duplicate equals
            /// DuplicateQuote and Back equals ReturnToClients.
            /// </summary>
            New = LoadQuote,
            Duplicate = DuplicateQuote,
            Back = ReturnToClients
        }

        private string _title;
        private bool _showDashboard;
        private List<SelectionItem<QuotePage>> _quotes;
        private Action<CompleteResult, QuotePage> _complete;

        public QuoteSelectionModeController(IApplication application, IApplicationInterface aI, string title, bool showDashboard, List<SelectionItem<QuotePage>> quotes, Action<CompleteResult, QuotePage> complete) : base(application, aI)
        {
            _title = title;
            _showDashboard = showDashboard;
            _quotes = quotes;
            _complete = complete;
        }

        public override void Execute()
        {
            UI.Begin(_title, _showDashboard, ItemProvider);
        }

        #region IQuoteSelectionModeController implementation

        public void ItemDeleted(QuotePage item)
        {
            AI.PageDelete(Application, item.Path);
            // Matches by page path; First throws if no entry has that path, and only the first
            // match is removed.
            _quotes.Remove(_quotes.First(q => q.Item.Path == item.Path));

        }

        public void ItemSelected(QuotePage item)
        {
            _complete.Invoke(CompleteResult.LoadQuote, item);
        }

    public void ItemDuplication(QuotePage item)
    {
      _complete.Invoke(CompleteResult.DuplicateQuote,item);
    }
    public void ShowDashboard()
    {
      if (_showDashboard)
        AI.ActivateApplication(AI.Applications[0]);
    }

    public void ShowClients()
    {
      // Going back carries no quote, so the callback receives null.
      _complete.Invoke(CompleteResult.ReturnToClients, null);
    }

    #endregion

    private IList<SelectionItem<QuotePage>> ItemProvider()
    {
      return _quotes;
    }

  }
}
