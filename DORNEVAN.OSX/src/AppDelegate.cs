/*
 * At launch, this code points Aspose.Words at its font folders and loads its license. It then
 * registers the AppCore assembly with the Objective-C runtime and migrates old page files. Last,
 * it creates the platform object, which boots the application framework.
 */
using System;
using System.IO;
using Aspose.Words;
using Aspose.Words.Fonts;
using AF.Common;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace DORNEVAN.OSX
{
    [Register("AppDelegate")]
    public class AppDelegate : NSApplicationDelegate
    {
        public AppDelegate()
        {
        }

        public IPlatform Platform { get; private set; }

        public NSWindow Window { get; set; }

        public override void DidFinishLaunching(NSNotification notification)
        {
            var applicationFolder = Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory).Parent.FullName;
            var currentFolder = NSBundle.MainBundle.BundlePath;
            // The bundled fonts folder is paired with the system /Library/Fonts folder below. The
            // true flag makes Aspose scan both folders recursively.
            var asposeFontFolder = Path.Combine(applicationFolder, "Resources", "Fonts");

            // Define the locations of the fonts folders
            FontSettings.SetFontsFolders(new[] { "/Library/Fonts", asposeFontFolder }, true);

            // Set Aspose license
            var license = new License();
            // The license is read from an embedded resource of this assembly. Without a license,
            // Aspose.Words runs in evaluation mode.
            license.SetLicense(GetType().Assembly.GetManifestResourceStream("AF.OSX.Aspose.Words.lic"));

            NSApplication.CheckForIllegalCrossThreadCalls = false;

            // Register the AppCore assembly
            Runtime.RegisterAssembly(typeof(Lib.OSX.AppCore.ViewHelper).Assembly);

            // Migration runs before the platform is created, so the framework booted in the
            // OSXPlatform constructor sees the copied files in the Users and Shared folders.
            OSXPlatform.PageFileCopyFromCommonDocsToLocalAppData();
            
            // Constructing the platform boots the application framework. Platform stays null until
            // then.
            Platform = new OSXPlatform();
        }

        void ReleaseDesignerOutlets()
        {
        }
    }

}
