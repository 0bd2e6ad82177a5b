/*
 * Contract for view models that expose an array of option field view models.
 */
namespace App.JalvaVan.OSX.Area.Options.FieldViewModels
{
    
    public interface IFieldContainerViewModel
    {
        OptFieldViewModel[] Fields { get; }
    }
}
