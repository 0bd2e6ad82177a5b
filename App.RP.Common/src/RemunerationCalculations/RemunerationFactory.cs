/*
 * Hands out one engine object and one working-fields replacer per engine name, each created on
 * first request and kept in its own dictionary under a single lock. Both methods first normalise
 * the name through Key, so every spelling of a known name, and every unknown name, ends on one of
 * three keys. The two caches fill independently: asking for an engine's calculations does not
 * create its replacer.
 */
using System;
using System.Collections.Generic;

namespace App.RP.Common.RemunerationCalculations
{
    /// <summary>
    /// Gives the calculation engine named by RPGlobalInfoPage.EngineNames for a tax year. One
    /// instance of each engine is shared, so its cached solutions serve every screen of a quote.
    /// </summary>
    internal static class RemunerationFactory
    {
        /// <summary>
        /// These constants are both the dictionary keys and the only values Key returns, so each
        /// cache holds at most three entries.
        /// </summary>
        internal const string Engine1Name = "RPEngine1";
        internal const string Engine2Name = "RPEngine2";
        internal const string Engine3Name = "RPEngine3";

        /// <summary>
        /// One lock guards both dictionaries. Lookup and insert happen inside it, so two threads
        /// asking for the same engine at once still share one instance.
        /// </summary>
        private static readonly object _lock = new object();
        private static readonly Dictionary<string, IRemunerationCalculations> _calculations = new Dictionary<string, IRemunerationCalculations>();
        private static readonly Dictionary<string, IWorkingFieldsReplacer> _replacers = new Dictionary<string, IWorkingFieldsReplacer>();

        internal static IRemunerationCalculations SharedRemunerationCalculations(string engineName)
        {
            var key = Key(engineName);
            lock (_lock)
            {
                IRemunerationCalculations calculations;
                if (!_calculations.TryGetValue(key, out calculations))
                {
                    // Key returns only the three constants, so the else branch is RPEngine3.
                    if (key == Engine1Name)
                        calculations = new RPEngine1.RemunerationCalculations();
                    else if (key == Engine2Name)
                        calculations = new RPEngine2.RemunerationCalculations();
                    else
                        calculations = new RPEngine3.RemunerationCalculations();
                    _calculations.Add(key, calculations);
                }
                return calculations;
            }
        }

        internal static IWorkingFieldsReplacer SharedWorkingFieldsReplacer(string engineName)
        {
            var key = Key(engineName);
            lock (_lock)
            {
                IWorkingFieldsReplacer replacer;
                if (!_replacers.TryGetValue(key, out replacer))
                {
                    if (key == Engine1Name)
                        replacer = new RPEngine1.WorkingFieldsReplacer();
                    else if (key == Engine2Name)
                        replacer = new RPEngine2.WorkingFieldsReplacer();
                    else
                        replacer = new RPEngine3.WorkingFieldsReplacer();
                    // Added only after the miss above, so Add never meets a duplicate key while
                    // the lock is held.
                    _replacers.Add(key, replacer);
                }
                return replacer;
            }
        }

        /// <summary>
        /// Names are matched without regard to case or surrounding spaces. A name that matches no
        /// engine gets the newest engine, RPEngine3.
        /// </summary>
        private static string Key(string engineName)
        {
            // For example, " rpengine2 " becomes RPEngine2. Null becomes empty, which matches
            // neither name, so null and "RPEngine9" both give RPEngine3.
            var name = (engineName ?? string.Empty).Trim();
            if (string.Equals(name, Engine1Name, StringComparison.OrdinalIgnoreCase))
                return Engine1Name;
            if (string.Equals(name, Engine2Name, StringComparison.OrdinalIgnoreCase))
                return Engine2Name;
            return Engine3Name;
        }
    }
}
