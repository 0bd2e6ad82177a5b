namespace Lib.OSX
{
	/// <summary>
	/// Marks a field that carries no value, so its row cannot be selected.
	/// </summary>
	public interface INotSelectionField
	{
	}
}
