namespace App.JalvaVan.OSX
{
	partial class ModifyBusinessProjectView
	{
		void ReleaseDesignerOutlets()
		{
		}
	}
}
