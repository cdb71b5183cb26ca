using System;
using System.IO;
using System.IO.Pipes;
using AemCompanion.Properties;
using AemCompanionCommon;
using Xunit;

namespace AemCompanion.Tests
{
    /// <summary>
    /// The rules that the jobs rest on: drive and host validation, the content server's paths,
    /// the mounted drive, the pipe's encoding and the cache's checked-out assets.
    /// </summary>
    public class RulesTests
    {
        [Fact]
        public void ValidateDriveAcceptsOnlyUpperCaseLetters()
        {
            Assert.Empty(ApplicationCommon.ValidateDrive('C'));
            Assert.Equal(new[] { Resources.InvalidDrive }, ApplicationCommon.ValidateDrive('c'));
            Assert.Equal(new[] { Resources.InvalidDrive }, ApplicationCommon.ValidateDrive('\0'));
        }

        [Fact]
        public void ValidateHostNeedsAnAbsoluteUrl()
        {
            Assert.Empty(ApplicationCommon.ValidateHost("http://localhost:4502"));
            Assert.Equal(new[] { Resources.InvalidHost }, ApplicationCommon.ValidateHost("foo"));
            Assert.Equal(new[] { Resources.RequiredOptions, Resources.InvalidHost }, ApplicationCommon.ValidateHost(""));
        }

        [Fact]
        public void ValidateOptionsChecksTheUserOnlyWhenAsked()
        {
            Assert.Empty(ApplicationCommon.ValidateOptions("http://h", "a.b_c-1", 'X', true));
            Assert.Equal(new[] { Resources.InvalidUser }, ApplicationCommon.ValidateOptions("http://h", "a b", 'X', true));
            Assert.Equal(new[] { Resources.RequiredOptions }, ApplicationCommon.ValidateOptions("http://h", "", 'X', true));
            Assert.Empty(ApplicationCommon.ValidateOptions("http://h", null, 'X', false));
        }

        [Theory]
        [InlineData("http://localhost:4502", "http://localhost:4502/content/dam.json")]
        [InlineData("http://localhost:4502/", "http://localhost:4502/content/dam.json")]
        [InlineData("https://host/ctx/content/dam/we-retail", "https://host/ctx/content/dam.json")]
        [InlineData("http://host:8080/ctx/", "http://host:8080/ctx/content/dam.json")]
        public void ContentDamJsonPathKeepsTheContextPath(string url, string expected)
        {
            Assert.Equal(expected, WebHandler.GetContentDamJsonPath(new Uri(url)));
        }

        [Fact]
        public void MountLocationIsAPathOnTheMountedLetter()
        {
            Assert.True(WebHandler.IsMountLocation("x:\\we-retail\\a.jpg", 'X'));
            Assert.True(WebHandler.IsMountLocation("X:", 'X'));
            Assert.False(WebHandler.IsMountLocation("Y:\\we-retail", 'X'));
            Assert.False(WebHandler.IsMountLocation("X", 'X'));
            Assert.False(WebHandler.IsMountLocation("X:\\we-retail", '\0'));
        }

        [Fact]
        public void PipeDataKeepsSpacesQuotesAndPlusThroughEncoding()
        {
            string data = "X:\\my folder\\\"a+b\" 100%.jpg";
            string received = null;
            using (var server = new NamedPipeServer(WebHandler.CommandPipeName, PipeTransmissionMode.Byte))
            {
                server.OnRequestEvent += (sender, e) =>
                {
                    received = e.Request;
                    e.Response = "done";
                };
                server.Start(1);

                Assert.Equal("done", ProcessExecutor.WriteToPipe(WebHandler.NotificationRequest, WebHandler.UrlEncode(data), true));
            }

            int lastSpace = received.LastIndexOf(" ");
            Assert.Equal(WebHandler.NotificationRequest, received.Substring(0, lastSpace));
            Assert.Equal(data, WebHandler.UrlDecode(received.Substring(lastSpace + 1)));
        }

        [Fact]
        public void CheckedOutAssetsAreTheCachedFilesOfAFolderOrFile()
        {
            string cache = Path.Combine(Path.GetTempPath(), "aemcache-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(cache, "we-retail", "sub"));
            File.WriteAllText(Path.Combine(cache, "we-retail", "a.jpg"), "a");
            var web = new WebHandler(new ProcessExecutor());
            try
            {
                Assert.Equal(new[] { "X:\\we-retail\\a.jpg" }, web.GetCheckedOutAssets("X:\\we-retail\\", cache));
                Assert.Equal(new[] { "X:\\we-retail\\a.jpg" }, web.GetCheckedOutAssets("X:\\we-retail\\a.jpg", cache));
                Assert.Empty(web.GetCheckedOutAssets("X:\\we-retail\\b.jpg", cache));
            }
            finally
            {
                Directory.Delete(cache, true);
            }
        }

        [Fact]
        public void DisplaySizeSwitchesToGigabytesAt1024Megabytes()
        {
            Assert.Equal("512 MB", ApplicationHandler.GetDisplaySize(512));
            Assert.Equal("1 GB", ApplicationHandler.GetDisplaySize(1024));
            Assert.Equal("10.5 GB", ApplicationHandler.GetDisplaySize(10752));
        }
    }
}
