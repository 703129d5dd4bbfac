using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using HtkJSeBvm6As3dyZ716;
using MediaDeviceControl;
using MediaFormats;
using ResourceStrings;
using WelsaRio;
using WelsaRio.Util;
using Xunit;

namespace Tests.SettingsManager
{
    public class MediaDataTests
    {
        [Fact]
        public void TheFormatRegistryKnowsCodesContentTypesAndKinds()
        {
            Assert.True(MediaFormatRegistry.IsFirstSetFormat(MediaFormat.Mp3Audio));
            Assert.False(MediaFormatRegistry.IsFirstSetFormat(MediaFormat.Mpeg2TSVideo));
            Assert.Equal(MediaFormat.WebMVideo, MediaFormatRegistry.FormatFromName("WebMVideo"));
            Assert.Equal(Localization.StringTable.Get(60650), MediaFormatRegistry.GetFormatContentType(MediaFormat.Mpeg4Video));
            Assert.Equal(MediaFormat.H264AACMpeg2TSVideo, MediaFormatRegistry.ParseFormat(MediaFormatRegistry.GetFormatCode(MediaFormat.H264AACMpeg2TSVideo)));
        }

        [Fact]
        public void AnAddressRangeTableHoldsItsRangesAndSingleAddresses()
        {
            var table = new AddressRanges.AddressRangeTable();
            table.AddRange("192.168.0.0", "192.168.255.255");
            table.AddRange("10.0.0.5", "10.0.0.9");
            table.InsertAddress("172.16.0.1");
            Assert.True(table.ContainsAddress("192.168.7.20"));
            Assert.True(table.ContainsAddress("10.0.0.9"));
            Assert.False(table.ContainsAddress("10.0.0.10"));
            Assert.True(table.ContainsAddress("172.16.0.1"));
            Assert.False(table.ContainsAddress("172.16.0.2"));
            table.AddRange("255.255.255.1", "255.255.255.255");
            Assert.True(table.ContainsAddress("255.255.255.255"));
            Assert.False(table.ContainsAddress("255.255.255.0"));
            table.ResetEntries();
            Assert.False(table.ContainsAddress("192.168.7.20"));
        }

        [Fact]
        public void ARendererProfileTakesItsFormatAndBitrateFromItsSettings()
        {
            string plain = MediaFormatRegistry.GetFormatCode(MediaFormat.Mpeg2TSVideo), h264 = MediaFormatRegistry.GetFormatCode(MediaFormat.H264AACMpeg2TSVideo);
            var settings = new PropertyTable { { Caching.StringTable.Text11, "Off" }, { Caching.StringTable.Text24, "1.5" } };
            var device = new UpnpMediaDevice("tv", "Living room", "192.168.1.20", settings);
            Assert.Equal(MediaFormat.Mpeg4Video, device.FindFormat(MediaFormat.Mpeg4Video));
            Assert.Equal(1.5, device.GetBitrate(MediaFormat.Mpeg4Video));
            Assert.False(device.CanUseFormat(false));

            settings = new PropertyTable { { Caching.StringTable.Text11, "Off" }, { Caching.StringTable.Text31, "0" }, { Caching.StringTable.Text25, h264 }, { Caching.StringTable.Text28, "ProfileFormat*1:" + plain + ",2:" + h264 } };
            device = new UpnpMediaDevice("tv", "Living room", "192.168.1.20", settings);
            Assert.Equal(MediaFormat.H264AACMpeg2TSVideo, device.FindFormat(MediaFormat.Mpeg4Video));
            SettingsStore.SetValue(StringTable.Get(12332), "ProfileFormat", 1);
            try
            {
                Assert.Equal(MediaFormat.Mpeg2TSVideo, device.FindFormat(MediaFormat.Mpeg4Video));
            }
            finally
            {
                SettingsStore.DeleteValue(StringTable.Get(12332), "ProfileFormat");
            }
        }

        [Fact]
        public void AContentKeyIsEncryptedOnlyWithAValidPublicKey()
        {
            string key;
            using (var rsa = new RSACryptoServiceProvider(1024))
                key = rsa.ToXmlString(false);
            Assert.Equal(128, KeyExchange.RSAPublicKey.ParsePublicKey(key).Modulus.Length);
            Assert.Throws<CryptographicException>(() => KeyExchange.RSAPublicKey.ParsePublicKey("not a key"));

            var device = new UpnpMediaDevice("tv", null, "192.168.1.20", new PropertyTable { { Caching.StringTable.Text11, "Off" } });
            var request = new KeyExchange.ContentKeyRequest(new WelsaRio.Plugin.VideoResource { Id = "clip" }, "clip", null, device);
            request.SetAlgorithm(Security3.AccessLevel.AES);
            Assert.Equal(32, request.GetContentKey().Length);
            Assert.Equal("clip", request.GetSession().Id);
        }

        [Fact]
        public void AnAreaIsKeptByHostAndSizeAndTheDefaultHostsClickInTheCentre()
        {
            string file = AppData.AppPaths.GetCacheFolder();
            File.Delete(file);
            SettingsStore.SetValue(StringTable.Get(12332), "CaptureHosts", new[] { "video.example" });
            try
            {
                AreaMapping.AreaMap.AddArea("https://clips.example", new Size(1024, 768), Rectangle.FromLTRB(10, 20, 650, 380), new Point(300, 200), false);
                Assert.Equal(Rectangle.FromLTRB(10, 20, 650, 380), AreaMapping.AreaMap.GetAreaRectangle("clips.example", new Size(1280, 768), false));
                Assert.Equal(new Point(300, 200), AreaMapping.AreaMap.GetClickLocation("clips.example", new Size(800, 768), false));
                Assert.Null(AreaMapping.AreaMap.GetClickLocation("clips.example", new Size(800, 600), false));
                Assert.Equal(new Point(400, 384), AreaMapping.AreaMap.GetClickLocation("video.example", new Size(800, 768), true));
            }
            finally
            {
                File.Delete(file);
                SettingsStore.DeleteValue(StringTable.Get(12332), "CaptureHosts");
            }
        }

        [Fact]
        public void TheITunesLibraryIsReadFromItsPlistAndITunesIsNotThereOffWindows()
        {
            Func<int, string> tag = id => StringTable.Get(id);
            string plist = Path.Combine(Install.TempDir(), "library.xml");
            File.WriteAllText(plist, "<" + tag(26284) + "><" + tag(26312) + "><" + tag(26324) + ">" + tag(26142) + "</" + tag(26324) + "><" + tag(26312) + "><"
                + tag(26324) + ">a</" + tag(26324) + "><" + tag(26312) + "><" + tag(26324) + ">" + tag(20022) + "</" + tag(26324) + "><" + tag(26364)
                + ">file://localhost/tmp/Music \U0001F3B5/</" + tag(26364) + "></" + tag(26312) + "></" + tag(26312) + "></" + tag(26312) + "></" + tag(26284) + ">");
            List<object> document = ITunesLibrary.ITunesLibraryLocator.LoadPlistDocument(plist, tag(26142));
            var folders = (App.Properties.PlistDictionary)((App.Properties.PlistDictionary)document[0])[tag(26142)];
            Assert.Equal("file://localhost/tmp/Music \U0001F3B5/", ((App.Properties.PlistDictionary)folders["a"])[tag(20022)]);
            Assert.False(ITunesLibrary.ITunesLibraryLocator.IsItunesInstalled());
        }
    }
}
