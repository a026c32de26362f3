/*
 * xUnit tests for AppConfig's save-and-load round trip and its fallback to defaults, each working
 * in its own temporary folder that Dispose deletes.
 */
using System;
using System.IO;
using Xunit;

namespace CopyApp.Tests
{
    public class AppConfigTests : IDisposable
    {
        /// <summary>
        /// xUnit creates one instance per test, so a new GUID here keeps each test's files apart.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "CopyAppTests-" + Guid.NewGuid());

        public void Dispose()
        {
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        [Fact]
        public void SavedValuesLoadBack()
        {
            // The folder doesn't exist yet: Save creates it.
            var path = Path.Combine(dir, "CopyApp", "config.xml");
            new AppConfig { Duration = 3, Theme = 2, Position = 5 }.Save(path);

            var loaded = AppConfig.Load(path);

            Assert.Equal(3, loaded.Duration);
            Assert.Equal(2, loaded.Theme);
            Assert.Equal(5, loaded.Position);
        }

        [Fact]
        public void MissingOrInvalidFileGivesDefaults()
        {
            var invalid = Path.Combine(dir, "invalid.xml");
            Directory.CreateDirectory(dir);
            // Content that is not XML makes Deserialize throw, which exercises Load's catch.
            File.WriteAllText(invalid, "not xml");

            // Both a missing file and an unparsable file must yield the property initialisers'
            // defaults.
            foreach (var path in new[] { Path.Combine(dir, "missing.xml"), invalid })
            {
                var config = AppConfig.Load(path);
                Assert.Equal(1.5, config.Duration);
                Assert.Equal(0, config.Theme);
                Assert.Equal(0, config.Position);
            }
        }
    }
}
