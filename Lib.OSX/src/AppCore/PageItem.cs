namespace Lib.OSX.AppCore
{
	/// <summary>
	/// One page of a CAPageControl: its caption, and whether the user may click to it.
	/// </summary>
	public class PageItem
	{
		public PageItem()
		{
			Enabled = true;
		}

		public string Title { get; set; }

		public bool Enabled { get; set; }
	}
}
