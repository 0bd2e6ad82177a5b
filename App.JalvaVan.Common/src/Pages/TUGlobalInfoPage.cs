/*
 * Exposes a page's text values as read-only strings, each read as a StringField under a fixed key.
 * DefaultValue is given an empty string as the fallback for every property.
 */
using System;

using AF.Common;

#pragma warning disable 1591

namespace App.JalvaVan.Common.Pages
{
    public class TUGlobalInfoPage : Page
    {
        /// <summary>
        /// These four description keys are public so other code can name the same fields. The
        /// domain key and the page path stay private.
        /// </summary>
        public const String _descriptionYourBusinessFieldKey = "descriptionyourbusiness";
        public const String _descriptionSpecialProjectsFieldKey = "descriptionspecialprojects";
        public const String _descriptionMortgageReferenceFieldKey = "descriptionmortgagereferences";
        public const String _descriptionYourTaxFieldKey = "descriptionyourtaxes";

        private const String _pelbeVelDomainFieldKey = "pelbeveldomain";

        private const String _tuGlobalInfoPagePath = "@/@/tuglobalinfo";
        
        // Public properties

        public String DescriptionYourBusiness { get { return DefaultValue( GetField<StringField>( _descriptionYourBusinessFieldKey ), f => f.Value, "" ); } }
        /// <summary>
        /// Like the other properties, this property only reads. The class has no setters, so values
        /// change only through the underlying fields.
        /// </summary>
        public String DescriptionSpecialProjects { get { return DefaultValue( GetField<StringField>( _descriptionSpecialProjectsFieldKey ), f => f.Value, "" ); } }
        public String DescriptionMortgageReference { get { return DefaultValue( GetField<StringField>( _descriptionMortgageReferenceFieldKey ), f => f.Value, "" ); } }
        public String DescriptionYourTax { get { return DefaultValue( GetField<StringField>( _descriptionYourTaxFieldKey ), f => f.Value, "" ); } }

        public String PelbeVelDomain { get { return DefaultValue( GetField<StringField>( _pelbeVelDomainFieldKey ), f => f.Value, "" ); } }

        // Path
        public static String GetPagePath() { return _tuGlobalInfoPagePath; }

        /// <summary>
        /// Only the parameterless constructor exists, so fields come from the base Page rather than
        /// from arguments.
        /// </summary>
        public TUGlobalInfoPage() {}
    }
}
