/*
 * Dashboard icon position, saved per application in user preferences.
 */
namespace App.Dashboard.Common
{
   public class IconLocation
   {
      public float X { get; set; }
      public float Y { get; set; }
   }
}
