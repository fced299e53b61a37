using System;
using System.Collections.Generic;

namespace RpsObeGenerator
{
    public static class ExcelHelper
    {
        public static void CreateTemplateExcel(string path)
        {
            throw new NotImplementedException();
        }

        public static CurriculumPackage LoadFile(string path)
        {
            throw new NotImplementedException();
        }

        public static List<CpmkItem> ParseCpmkFromText(string text)
        {
            throw new NotImplementedException();
        }

        public static void ExportObeAssessmentSheet(string path, RpsData rps)
        {
            throw new NotImplementedException();
        }
    }
}
