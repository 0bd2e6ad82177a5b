/*
 * Declares one callback that receives a table and a clicked row index.
 */
using MonoMac.Foundation;
using MonoMac.AppKit;

namespace Lib.OSX.AppCore
{
	public interface ICATableViewExtendsDelegate
	{
		void DidClickedRow (CATableView table, int row);
	}
}
