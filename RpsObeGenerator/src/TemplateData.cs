using System;
using System.IO;

namespace RpsObeGenerator
{
    public static class TemplateData
    {
        /// <summary>
        /// Returns the RPS base template, built from Templates/rps into the embedded resource
        /// RpsObeGenerator.rps_template.docx, as a new stream positioned at 0.
        /// </summary>
        public static MemoryStream GetBaseTemplateStream()
        {
            MemoryStream ms = new MemoryStream();
            using (Stream s = typeof(TemplateData).Assembly.GetManifestResourceStream("RpsObeGenerator.rps_template.docx"))
            {
                s.CopyTo(ms);
            }
            ms.Position = 0;
            return ms;
        }
    }
}
