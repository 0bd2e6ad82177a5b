/*
 * Offers a static Debug method that callers pass log message strings to.
 */
namespace App.RP.OSX
{
    public class LogHelper
    {
        public LogHelper()
        {
        }

		public static void Debug(string message)
		{
		}
    }
}
