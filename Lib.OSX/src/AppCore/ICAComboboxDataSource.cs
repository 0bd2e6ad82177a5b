/*
 * Declares the callbacks a combobox manager uses to get the row count, text by row and row by
 * text, and to report selection, edits and popup show and hide.
 */
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.CoreGraphics;

namespace Lib.OSX.AppCore
{
	public interface ICAComboboxDataSource
	{
		int GetRowCount (CAComboboxManager manager);

		string GetText (CAComboboxManager manager, int row);

		int GetRow (CAComboboxManager manager, string text);

		void RowSelected (CAComboboxManager manager, string text, int row);

		void Changed (CAComboboxManager manager);

		void PopupWillShow (CAComboboxManager manager);

		void PopupDidHidden (CAComboboxManager manager);
	}
}
