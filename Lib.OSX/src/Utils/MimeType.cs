/*
 * Guesses a file extension from its leading bytes by testing fixed signatures in the order DOCX,
 * PDF, DOC, GIF, JPG, PNG, TIFF. The first match wins, and "pag" is returned when none matches.
 */
using System;
using System.Linq;

namespace Lib.OSX.Utils
{
	public static class MimeType
	{
        public const int MAX_BYTE_HEADER_SIZE = 30;

		/// <summary>
		/// Gets the extenstion of the file extracted from its leading bytes.
		/// </summary>
		/// <returns>The extenstion.</returns>
		/// <param name="file">The file content.</param>
		public static string FileExtension (byte[] file)
		{
			var mimetype = "pag";

			// Take yields fewer bytes for short input, so a file shorter than a signature never
			// matches it and an empty array returns "pag"; a null array throws.
			if (DOCX.SequenceEqual(file.Take(DOCX.Length))) {
				mimetype = "docx";
			} else if (PDF.SequenceEqual(file.Take(PDF.Length))) {
				mimetype = "pdf";
			} else if (DOC.SequenceEqual(file.Take(DOC.Length))) {
				mimetype = "doc";
			} else if (GIF.SequenceEqual(file.Take(GIF.Length))) {
				mimetype = "gif";
			} else if (JPG.SequenceEqual(file.Take(JPG.Length))) {
				mimetype = "jpeg";
			} else if (PNG.SequenceEqual(file.Take(PNG.Length))) {
				mimetype = "png";
			} else if (TIFF.SequenceEqual(file.Take(TIFF.Length))) {
				mimetype = "tiff";
			}
			return mimetype;
		}

		/// <summary>
		/// Signatures are compared as exact prefixes; the longest is 16 bytes.
		/// </summary>
		private static readonly byte[] DOC = new byte[] { 208, 207, 17, 224, 161, 177, 26, 225 };
		private static readonly byte[] GIF = new byte[] { 71, 73, 70, 56 };
		private static readonly byte[] JPG = new byte[] { 255, 216, 255 };
		private static readonly byte[] PDF = new byte[] { 37, 80, 68, 70, 45, 49, 46 };
		private static readonly byte[] PNG = new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82 };
		private static readonly byte[] TIFF = new byte[] { 73, 73, 42, 0 };
		private static readonly byte[] DOCX = new byte[] { 80, 75, 3, 4 };
	}
}
