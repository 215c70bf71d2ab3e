/*
 * Writes a number and a string under a test-only namespace, then checks Settings returns them and
 * returns the given default for an unwritten key.
 */
using MideRa.Utils;
using Xunit;

namespace MideRa.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void ValuesAreReadBackByANewReadAndMissingOnesGiveTheDefault()
        {
            Settings.SetValue("TestNamespace", "CurrentDevice", 3);
            Settings.SetString("TestNamespace", "SaveImageFolder", "C:\\Images\\");

            Assert.Equal(3, Settings.GetValue("TestNamespace", "CurrentDevice", 0));
            Assert.Equal("C:\\Images\\", Settings.GetString("TestNamespace", "SaveImageFolder", ""));
            // Only the default argument can supply 7.
            Assert.Equal(7, Settings.GetValue("TestNamespace", "NeverWritten", 7));
        }
    }
}
