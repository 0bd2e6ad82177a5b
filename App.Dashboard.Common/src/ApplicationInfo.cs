/*
 * Pairs an application with the editions found for its features, for the dashboard UI.
 */
using AF.Common;

namespace App.Dashboard.Common
{
   public class ApplicationInfo
   {
      public IApplication Application { get; private set; }
      public Edition[] Editions { get; private set; }
      internal ApplicationInfo(IApplication application, Edition[] editions)
      {
         Application = application;
         Editions = editions; 
      }
   }
}
