using System.Xml;
using WelsaRio;
using Xunit;

namespace Tests.SettingsManager
{
    public class TranscodeJobTests
    {
        [Fact]
        public void AJobSerialisesWithItsLogosAndForTheLogWithoutThem()
        {
            var job = new TranscodeInfo
            {
                StaticMediaInfo = new TranscodeInfo_StaticMediaInfo { MediaLogo = "still-logo" },
                OutputMediaInfo = new TranscodeInfo_OutputMediaInfo
                {
                    EofLogo = "end-logo",
                    PrePostRollInfo = new TranscodeInfo_PrePostRollInfo { PreRollLogo = "pre-logo", PostRollLogo = "post-logo" }
                }
            };

            string full = job.XML;
            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"utf-8\"?>", full);
            var document = new XmlDocument();
            document.LoadXml(full);
            Assert.Equal("still-logo", document.SelectSingleNode("/TranscodeInfo/StaticMediaInfo/MediaLogo").InnerText);
            Assert.Equal("pre-logo", document.SelectSingleNode("/TranscodeInfo/OutputMediaInfo/PrePostRollInfo/PreRollLogo").InnerText);

            string logged = job.LoggingXML;
            foreach (string logo in new[] { "still-logo", "end-logo", "pre-logo", "post-logo" })
                Assert.DoesNotContain(logo, logged);
            // The logos are put back once the log text is made.
            Assert.Equal(("still-logo", "end-logo", "post-logo"), (job.StaticMediaInfo.MediaLogo, job.OutputMediaInfo.EofLogo, job.OutputMediaInfo.PrePostRollInfo.PostRollLogo));
        }
    }
}
