/*
 * Carries the result of ValidInput to IsValidChanged subscribers; the value is fixed once
 * constructed.
 */
namespace Lib.OSX
{
	public class ValidChangedEventArgs
	{
		public ValidChangedEventArgs (bool valid)
		{
			IsValid = valid;
		}

		public bool IsValid { get; private set; }
	}
}
