/*
 * Platform helpers: a default font, opening files with their default application, emailing a
 * document through Mail by AppleScript, and converting an NSImage to a System.Drawing image.
 * Emailing builds and runs the script first. If that reports failure, the user can instead save a
 * copy of the file through a save panel.
 */
using System;
using MonoMac.AppKit;
using MonoMac.Foundation;
using System.IO;
using PdfSharp.Drawing;

namespace Lib.OSX
{
	public static class PlatformUtils
	{
		public static NSFont DefaultFont(){
			// A 15-point system font.
			return NSFont.SystemFontOfSize (15.0f);
		}

        public static bool Open(string path)
        {
            // Returns false when the workspace cannot open the file, for example when no
            // application handles its type.
            return NSWorkspace.SharedWorkspace.OpenFile(path);
        }

        public static void SendDocumentWithEmail(string subject, string fileName)
        {
            // Sends with an empty recipient address and the file as the only attachment.
            bool ok = SendEmailWithMail (string.Empty, subject, new string[]{fileName});
            if (ok) {
                return;
            }

            NSAlert alert = NSAlert.WithMessage ("Send email failed.",
                                "OK", 
                                "Cancel", 
                                null,
                                "We were unable to interact with your email client. Do you wish to save the file and send it manually instead?");
            // With this legacy alert API, the first button ("OK") returns 1. Any other choice ends
            // the method without saving.
            int returnValue = alert.RunModal ();
            if (returnValue == 1) {
                NSSavePanel panel = new NSSavePanel ();
                panel.RunModal ();

                NSUrl url = panel.Url;
                // A missing or non-file URL from the panel ends the flow silently.
                if (url == null || !url.IsFileUrl) {
                    return;
                }

                string path = url.Path;

                // Restores the source extension when the user typed none. For example, "report"
                // with a source file "a.pdf" becomes "report.pdf".
                if (string.IsNullOrEmpty (Path.GetExtension (path))) {
                    path += Path.GetExtension (fileName);
                }

                try {
                    // Overwrites any existing file at the chosen path. Copy failures are shown to
                    // the user as an alert rather than thrown.
                    File.Copy (fileName, path, true);
                } catch (Exception exc) {
                    AlertHelper.ShowMessage (exc.Message, null);
                }
            }
        }

        private static bool SendEmailWithMail (string toAddress, string subject, string[] attachments)
        {
            try {
                // Doubled braces are string.Format escapes that emit the literal braces of
                // AppleScript records. The content, sender and recipient name are empty strings.
                string script = string.Format 
                    (
                        "tell application \"Mail\"\n" +
                        "set newMessage to make new outgoing message with properties {{subject:\"{0}\", content:\"{1}\" & return}} \n" +
                        "tell newMessage\n" +
                        "set visible to true\n" +
                        "set sender to \"{2}\"\n" +
                        "make new to recipient at end of to recipients with properties {{name:\"{3}\", address:\"{4}\"}}\n" +
                        "tell content\n",
                        EscapeAppleScript (subject),
                        string.Empty,
                        string.Empty,
                        string.Empty,
                        EscapeAppleScript (toAddress)
                    );

                // Each attachment becomes one line inside the open "tell content" block, placed
                // after the last paragraph.
                foreach (String attachment in attachments) {
                    script += string.Format
                        (
                            " make new attachment with properties {{file name:\"{0}\"}} at after the last paragraph\n",
                            EscapeAppleScript (attachment)
                        );
                }

                // Closes the three nested tell blocks: content, newMessage and the Mail
                // application.
                script +=   " end tell\n" +
                    "end tell\n" +
                    "end tell";

                NSDictionary errors = new NSDictionary ();
                NSAppleScript applescript = new NSAppleScript (script);
                applescript.ExecuteAndReturnError (out errors);

                // A null or empty error dictionary counts as success. Any exception while building
                // or running the script returns false.
                return errors == null ? true : errors.Count == 0;
            } catch (Exception) {
                return false;
            }
        }

        private static string EscapeAppleScript (string value)
        {
            // Null becomes an empty string, so the script never contains a null value.
            if (string.IsNullOrEmpty (value)) {
                return value ?? string.Empty;
            }
            // Backslashes are doubled before quotes are escaped, so the backslashes added for
            // quotes are not doubled again. For example, a"b\c becomes a\"b\\c.
            return value.Replace ("\\", "\\\\").Replace ("\"", "\\\"");
        }

        public static System.Drawing.Image NSImageToBitmap(NSImage nsImage)
        {
            if (nsImage != null)
            {
                using (NSData imageData = nsImage.AsTiff())
                {
                    var imageRep = NSBitmapImageRep.ImageRepFromData(imageData) as NSBitmapImageRep;
                    var imageProps = new NSDictionary();
                    // The TIFF data is re-encoded as PNG, which System.Drawing can read from a
                    // stream.
                    var imgData = imageRep.RepresentationUsingTypeProperties(NSBitmapImageFileType.Png, imageProps);
                    return System.Drawing.Image.FromStream(imgData.AsStream());
                }
            }
            return null;
        }
	}
}
