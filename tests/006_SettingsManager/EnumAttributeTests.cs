using EnumExtensions;
using WelsaRio;
using Xunit;

namespace Tests.SettingsManager
{
    public class EnumAttributeTests
    {
        [Fact]
        public void TheSiteOfAnAmazonDomainIsItsAttributeText()
        {
            Assert.Equal("www.amazon.co.uk", AmazonDomain.UK.GetStringValue());
            // Austria has no site of its own.
            Assert.Equal("www.amazon.de", AmazonDomain.Austria.GetStringValue());
        }
    }
}
