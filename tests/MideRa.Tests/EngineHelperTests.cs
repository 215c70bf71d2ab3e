/*
 * Checks EngineHelper's static formatting and disc classification helpers with fixed inputs and
 * expected results.
 */
using EngineLib;
using MideRa.Utils;
using Xunit;

namespace MideRa.Tests
{
    public class EngineHelperTests
    {
        [Fact]
        public void SizesAndTimesAreShownInTheirLargestUnit()
        {
            // 1023 is just below 1024, so it stays in bytes with no decimals.
            Assert.Equal("1023 bytes", EngineHelper.GetFileSizeString(1023));
            // The expected text uses the current culture's decimal separator, as the result must:
            // 1536 / 1024 = 1.5 KB.
            Assert.Equal(1.5.ToString("0.00") + " KB", EngineHelper.GetFileSizeString(1536));
            Assert.Equal(700.0.ToString("0.00") + " MB", EngineHelper.GetFileSizeString(700L * 1024 * 1024));
            Assert.Equal("00:00:00", EngineHelper.FormatTime(0));
            // 3723 seconds is 1 hour, 2 minutes and 3 seconds, each padded to two digits.
            Assert.Equal("01:02:03", EngineHelper.FormatTime(3723));
        }

        [Fact]
        public void DiscTypesAreToldApart()
        {
            Assert.True(EngineHelper.IsRWDisc(DiskType.dtCDRW));
            Assert.False(EngineHelper.IsRWDisc(DiskType.dtDVDR));
            Assert.True(EngineHelper.IsCDDisc(DiskType.dtCDR));
            Assert.False(EngineHelper.IsCDDisc(DiskType.dtDVDPLUSRW));
            Assert.True(EngineHelper.IsWritableDisc(DiskType.dtBDR));
            Assert.False(EngineHelper.IsWritableDisc(DiskType.dtDVDROM));
            // No media at all counts as not writable.
            Assert.False(EngineHelper.IsWritableDisc(DiskType.dtNO_MEDIA));
        }

        [Fact]
        public void NamesWithReservedCharactersAreRefused()
        {
            Assert.True(EngineHelper.IsFileFolderNameValid("New folder (2).txt"));
            // Spaces, parentheses and dots pass, while an empty name, a colon and a control
            // character such as tab are refused.
            Assert.False(EngineHelper.IsFileFolderNameValid(""));
            Assert.False(EngineHelper.IsFileFolderNameValid("a:b"));
            Assert.False(EngineHelper.IsFileFolderNameValid("a\tb"));
        }
    }
}
