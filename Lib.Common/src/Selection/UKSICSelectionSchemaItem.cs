using System;
using AF.Common;
using Lib.Common.Pages;

namespace Lib.Common.Selection
{
  /// <summary>
  /// A UK SIC 2007 row picked from the codes of the SIC codes page, each as "code: description".
  /// </summary>
  public class UKSICSelectionSchemaItem<TClass> : StringOptionSelectionSchemaItem<TClass>
    where TClass : class, new()
  {
    /// <summary>
    /// A missing SIC codes page gives no options.
    /// </summary>
    public UKSICSelectionSchemaItem(string name, bool optional, Func<TClass, string> propertyGetter, Action<TClass, string> propertySetter,
      IApplicationInterface aI, IApplication application)
      : base(name, optional, propertyGetter, propertySetter, new string[0])
    {
      UKSICsPage page = aI.PageRead<UKSICsPage>(application, UKSICsPage.GetPagePath());
      if (page != null)
        Options = page.Codes;
    }
  }

} /* ... .Common.Selection namespace ... */
