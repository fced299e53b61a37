using Xunit;

namespace RpsObe.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void DetectsInformaticsDomain()
        {
            var rps = new RpsObeGenerator.RpsData { NamaMK = "Pemrograman Web" };
            Assert.Equal(RpsObeGenerator.AcademicDomain.Informatics, RpsObeGenerator.SoalAiEngine.DetectDomain(rps));
        }
    }
}
