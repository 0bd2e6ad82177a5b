using System;
using System.Linq;
using AF.Common;
using Lib.Common.Pages;

namespace Lib.Common.Selection
{
  /// <summary>
  /// A country row picked from the countries page; a change of country updates the bound county
  /// and postcode rows.
  /// </summary>
  public class CountrySelectionSchemaItem<TClass> : StringOptionSelectionSchemaItem<TClass>
    where TClass : class, new()
  {
    private readonly CountySelectionSchemaItem<TClass> _county;
    private readonly PostcodeSelectionSchemaItem<TClass> _postcode;
    private readonly CountriesPage _countries;
    private readonly CountiesPage _counties;

    /// <summary>
    /// Reads the countries and counties pages once; a missing page gives no options.
    /// </summary>
    public CountrySelectionSchemaItem(string name, bool optional, Func<TClass, string> propertyGetter, Action<TClass, string> propertySetter,
      CountySelectionSchemaItem<TClass> county, PostcodeSelectionSchemaItem<TClass> postcode, IApplicationInterface aI, IApplication application)
      : base(name, optional, propertyGetter, propertySetter, new string[0])
    {
      _county = county;
      _postcode = postcode;
      _countries = aI.PageRead<CountriesPage>(application, CountriesPage.GetPagePath());
      _counties = aI.PageRead<CountiesPage>(application, CountiesPage.GetPagePath());
      if (_countries != null)
        Options = _countries.Names;
    }

    /// <summary>
    /// Gives the county row the counties whose country id is the named country's, and the
    /// postcode row that country's rules; an unknown country gives no counties and an optional
    /// postcode.
    /// </summary>
    public void UpdateBoundCountyAndPostcode(TClass item, string country)
    {
      string[] names = _countries == null ? new string[0] : _countries.Names;
      int[] ids = _countries == null ? new int[0] : _countries.Ids;
      bool[] mandatoryPostcodes = _countries == null ? new bool[0] : _countries.MandatoryPostcodes;
      int index = Array.IndexOf(names, country);

      string[] counties = new string[0];
      if (index >= 0 && index < ids.Length && _counties != null)
      {
        int[] countryIds = _counties.CountryIds;
        counties = _counties.Names.Where((county, i) => i < countryIds.Length && countryIds[i] == ids[index]).ToArray();
      }
      if (_county != null)
        _county.UpdateForCountry(item, counties);

      if (_postcode != null)
        _postcode.UpdateForCountry(item, index >= 0 && index < mandatoryPostcodes.Length && mandatoryPostcodes[index],
          _countries == null ? 0 : _countries.MaximumPostcodeLength);
    }
  }

} /* ... .Common.Selection namespace ... */
