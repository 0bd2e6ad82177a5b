/*
 * Page holding the notification HTML in a string field keyed "html". The setter replaces that
 * field through SetField with a new one.
 */
using AF.Common;

namespace App.Dashboard.Common
{
   internal class NotificationsPage : Page
   {
      private const string _htmlFieldKey = "html";

      public string HTML
      {
         get
         {
            return GetField<StringField>(_htmlFieldKey).Value;
         }
         set
         {
            StringField stringField = new StringField();
            stringField.Key = _htmlFieldKey;
            stringField.Value = value;
            SetField(stringField);
         }
      }
   }
}
