// Stand-in for Aspose.Words (a paid library that can't be had): the licence check, which refuses every licence.
namespace Aspose.Words
{
    using System;
    using System.IO;

    public class License
    {
        public License()
        {
        }

        /// <summary>
        /// No licence key format exists for this stand-in, so every stream, null or not, is refused.
        /// </summary>
        public void SetLicense(Stream stream)
        {
            if (stream == null)
                throw new InvalidOperationException("Aspose.Words licence refused: no licence stream was found.");
            throw new InvalidOperationException("Aspose.Words licence refused: this build accepts no licence.");
        }
    }
}
