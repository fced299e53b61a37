using System;
using System.IO;

namespace RpsObeGenerator
{
    public static class TemplateData
    {
        public static MemoryStream GetBaseTemplateStream()
        {
            throw new NotImplementedException();
        }
    }
}
