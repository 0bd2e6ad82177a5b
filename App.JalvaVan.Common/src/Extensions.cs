/*
 * Extension helpers that write a TUQuotePage through the application interface, titled from the
 * client page's UI title, and filter a sequence by a selected key.
 */
using System;
using System.Collections.Generic;

namespace App.JalvaVan.Common
{
    using App.JalvaVan.Common.Pages;

    using AF.Common;

    using Lib.Common;


    internal static class Extensions
    {
        internal static void WriteQuotePageToDisk(this TUQuotePage tuQuotePage, IApplication application, IApplicationInterface ai, string clientPageUiTitle, string path)
        {
            ai.PageWrite(application, path, tuQuotePage, "Time's Up! quote for '" + clientPageUiTitle + "'");
        }

        internal static void WriteQuotePageToDisk(this TUQuotePage tuQuotePage, IApplication application, IApplicationInterface ai, string clientPageUiTitle)
        {
            // Writes to the page's own Path.
            WriteQuotePageToDisk(tuQuotePage, application, ai, clientPageUiTitle, tuQuotePage.Path);
        }

        internal static IEnumerable<TSource> Distinct<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector)
        {
            // Keys compare with TResult's default equality; the first item per key wins and order
            // is kept, so keys a, b, a yield items one and two.
            var knownValues = new HashSet<TResult>();
            foreach (var item in source)
            {
                var selectedValue = selector(item);
                // Add returns false for an already-seen key, which skips the item.
                if (knownValues.Add(selectedValue))
                    yield return item;
            }
        }
    }


}
