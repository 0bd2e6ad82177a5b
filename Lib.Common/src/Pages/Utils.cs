/*
 * Holds the fixed GUID from which CompanySettingsPage builds its page paths.
 */
using System;

namespace Lib.Common.Pages
{
    public static class Utils
    {
        public static readonly Guid DashboardGuid = new Guid("917792E7-423D-4D20-B814-052C19461704");
    }
}
