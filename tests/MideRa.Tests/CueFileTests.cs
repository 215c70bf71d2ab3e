/*
 * Tests the cue sheet parser on sheets written to disk: each test writes files through Write,
 * parses them with a new CueFile and checks track fields, resolved audio paths or refusal. xUnit
 * builds a new instance for every test, so the constructor gives each test its own empty folder
 * and Dispose removes it with everything written.
 */
using System;
using System.IO;
using MideRa.Utils;
using Xunit;

namespace MideRa.Tests
{
    /// <summary>
    /// Cue sheets are written to a folder of their own; Mono finds the sheet's "folder\file"
    /// paths with MONO_IOMAP=all, as the test command sets it.
    /// </summary>
    public class CueFileTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so the folder name is unique and
        /// runs never share files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "MideRa.Tests." + Guid.NewGuid().ToString("N"));

        public CueFileTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // The recursive delete also removes every file the test wrote.
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Writes text to name inside the test folder, replacing any earlier file, and returns the
        /// full path that ParseCueFile takes.
        /// </summary>
        private string Write(string name, string text)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void TracksTakeTheirFileTitlePerformerAndIndexesInSectors()
        {
            string cue = Write("disc.cue",
                "PERFORMER \"Disc Artist\"\n" +
                "TITLE \"Disc Title\"\n" +
                "FILE \"side one.wav\" WAVE\n" +
                "  TRACK 01 AUDIO\n" +
                "    TITLE \"First Song\"\n" +
                "    PERFORMER Someone\n" +
                "    INDEX 01 00:02:00\n" +
                "  TRACK 02 AUDIO\n" +
                "    TITLE \"Second Song\"\n" +
                "    INDEX 00 01:00:00\n" +
                "    INDEX 01 01:02:10\n");
            var cueFile = new CueFile();

            Assert.True(cueFile.ParseCueFile(cue));

            Assert.Equal(2, cueFile.GetTracksCount());
            CueTrack first = cueFile.GetTrackInfo(0);
            Assert.Equal("First Song", first.sTitle);
            // An unquoted value is read as the bare word.
            Assert.Equal("Someone", first.sPerformer);
            Assert.Equal("side one.wav", first.sFile);
            Assert.Equal(1, first.nTrackId);
            // INDEX 01 00:02:00 is 2 seconds, or 150 sectors, which the 150-sector offset brings
            // to 0.
            Assert.Equal(0, first.nIndex1);
            CueTrack second = cueFile.GetTrackInfo(1);
            Assert.Equal("Second Song", second.sTitle);
            // The disc-level PERFORMER is not copied onto a track that has none of its own.
            Assert.Null(second.sPerformer);
            // Times are minutes:seconds:frames at 75 frames per second, minus 150 sectors:
            // 01:00:00 gives 4500 - 150 = 4350, and 01:02:10 gives 4650 + 10 - 150 = 4510.
            Assert.Equal(60 * 75 - 150, second.nIndex0);
            Assert.Equal(62 * 75 + 10 - 150, second.nIndex1);
        }

        [Fact]
        public void AudioFileIsFoundBesideTheSheetAndAWaveNameFindsItsFlac()
        {
            Write("present.wav", "data");
            Write("packed.flac", "data");
            string cue = Write("disc.cue",
                "FILE \"present.wav\" WAVE\nTRACK 01 AUDIO\n" +
                "FILE \"packed.wav\" WAVE\nTRACK 02 AUDIO\n" +
                "FILE \"missing.mp3\" MP3\nTRACK 03 AUDIO\n");
            var cueFile = new CueFile();
            cueFile.ParseCueFile(cue);

            Assert.Equal(folder + "\\present.wav", cueFile.GetAudioFileName(0));
            // packed.wav does not exist but packed.flac does, so the track's file name itself
            // becomes the flac.
            Assert.Equal("packed.flac", cueFile.GetTrackInfo(1).sFile);
            Assert.Equal(folder + "\\packed.flac", cueFile.GetAudioFileName(1));
            // A file found neither way gives an empty string, not null.
            Assert.Equal("", cueFile.GetAudioFileName(2));
        }

        [Fact]
        public void MissingEmptyAndOversizedSheetsAreRefused()
        {
            var cueFile = new CueFile();

            // A missing path, an empty sheet and a sheet one byte over 1 MiB (1048577 bytes) are
            // all refused.
            Assert.False(cueFile.ParseCueFile(Path.Combine(folder, "none.cue")));
            Assert.False(cueFile.ParseCueFile(Write("empty.cue", "")));
            Assert.False(cueFile.ParseCueFile(Write("large.cue", new string(' ', 1024 * 1024 + 1))));
        }
    }
}
