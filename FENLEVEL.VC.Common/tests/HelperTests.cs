/* M and FileMan helpers, date functions, Utility's text, record and print-line helpers, RunImage. */
using System;
using System.Collections;
using System.Linq;
using FENLEVEL.VC.Common.VueCentric;
using Xunit;

namespace FENLEVEL.VC.Common.Tests
{
    /// <summary>
    /// Table-driven checks of pure helpers: M piece functions, FileMan, HL7 and text date
    /// conversions, and Utility's text, record and print-line helpers. Most run off the UI thread;
    /// only FormatAge goes through Host.Ui, since it counts from the session's host time. RunImage
    /// starts a real /bin/sh process and reads back the file it writes.
    /// </summary>
    public class HelperTests
    {
        /// <summary>
        /// Pieces are numbered from 1 between delimiters, and a start past the last piece gives an
        /// empty string.
        /// </summary>
        [Theory]
        [InlineData("A^B^C", 2, 2, "B")]
        [InlineData("A^B^C", 2, 3, "B^C")]
        [InlineData("A^B^C", 4, 4, "")]
        public void Piece_TakesPiecesByNumber(string source, int start, int end, string expected)
        {
            Assert.Equal(expected, MFunctions.Piece(source, "^", start, end));
        }

        /// <summary>
        /// SetPiece replaces pieces first through last, where a last of 0 means the first piece
        /// alone; missing pieces are padded, so "A" set at piece 3 gains two delimiters and becomes
        /// A^^X.
        /// </summary>
        [Theory]
        [InlineData("A^B^C", 2, 0, "A^X^C")]   // without last: the one piece
        [InlineData("A^B^C", 1, 0, "X^B^C")]   // piece 1: no delimiter before it
        [InlineData("^B", 2, 0, "^X")]
        [InlineData("A", 3, 3, "A^^X")]        // padded
        [InlineData("A^B^C^D", 2, 3, "A^X^D")]
        [InlineData("A^^", 2, 0, "A^X^")]       // empty pieces after it stay
        public void SetPiece_ReplacesOnlyItsPieces(string source, int first, int last, string expected)
        {
            MFunctions.SetPiece(ref source, "^", "X", first, last);
            Assert.Equal(expected, source);
        }

        /// <summary>
        /// Characters in from map by position to characters in to: '-' becomes '_', and ':' has no
        /// partner in to, so it is deleted.
        /// </summary>
        [Theory]
        [InlineData("a-b:c", "-:", "_", "a_bc")]
        public void Xlate_TranslatesOrDeletes(string source, string from, string to, string expected)
        {
            Assert.Equal(expected, MFunctions.Xlate(source, from, to));
        }

        [Fact]
        public void SortByPiece_SortsOnThePiece()
        {
            var list = new[] { "1^pear", "2^Apple", "3^fig" };
            // Sorts the array in place, and each whole string moves with its second piece.
            MFunctions.SortByPiece(list, "^", 2);
            Assert.Equal(new[] { "2^Apple", "3^fig", "1^pear" }, list);
        }

        /// <summary>
        /// A FileMan date is the year minus 1700, then MMDD, then the time as a fraction HHMMSS:
        /// 3240115.103 is 2024-01-15 10:30:00, and .14305 is 14:30:50 because trailing zeros are
        /// dropped.
        /// </summary>
        [Theory]
        [InlineData(3240115.103, "2024-01-15 10:30:00", "15-Jan-2024 10:30")]
        [InlineData(3240115.1, "2024-01-15 10:00:00", "15-Jan-2024 10:00")]
        [InlineData(3240115.103025, "2024-01-15 10:30:25", "15-Jan-2024 10:30")]
        [InlineData(3240115.14305, "2024-01-15 14:30:50", "15-Jan-2024 14:30")]   // seconds ending in 0; afternoon
        [InlineData(3240115, "2024-01-15 00:00:00", "15-Jan-2024")]
        public void FMDateToDate_ReadsTheTime(double fm, string expected, string shown)
        {
            Assert.Equal(expected, DateFunctions.FMDateToDate(fm).ToString("yyyy-MM-dd HH:mm:ss"));
            Assert.Equal(shown, DateFunctions.DefaultDateFormat(fm));
            Assert.Equal(expected, DateFunctions.FMStringToDate(fm.ToString(System.Globalization.CultureInfo.InvariantCulture)).ToString("yyyy-MM-dd HH:mm:ss"));
            // Converting back must match to 6 decimal places, which covers the seconds digits.
            Assert.Equal(fm, DateFunctions.DateToFMDate(DateTime.Parse(expected)), 6);
        }

        /// <summary>
        /// Text dates with @ before the time are read too; 3261399 has month 13 and gives "", and
        /// hour 24 on 31 January rolls over to 00:00 on 1 February.
        /// </summary>
        [Theory]
        [InlineData("3030126.103", true, "01/26/2003 10:30")]
        [InlineData("3030126", false, "01/26/2003")]
        [InlineData("Jan 26, 2003@10:30", true, "01/26/2003 10:30")]
        [InlineData("not a date", false, "")]
        [InlineData("3261399", false, "")]
        [InlineData("3030131.24", true, "02/01/2003 00:00")]   // 24:00 on the last day of a month
        public void NormalizeDate_ReadsFileManAndText(string date, bool time, string expected)
        {
            Assert.Equal(expected, DateFunctions.NormalizeDate(date, time));
        }

        /// <summary>
        /// HL7 timestamps read as yyyyMMddHHmmss, and a value with only the date gives midnight.
        /// </summary>
        [Theory]
        [InlineData("20030126103025", "2003-01-26 10:30:25")]
        [InlineData("20030126", "2003-01-26 00:00:00")]
        public void HL7DateToDate_ReadsCompactTimestamps(string hl7, string expected)
        {
            Assert.Equal(expected, DateFunctions.HL7DateToDate(hl7).ToString("yyyy-MM-dd HH:mm:ss"));
        }

        [Theory]
        [InlineData("26-Jan-2003", true, "2003-01-26")]
        [InlineData("26-Foo-2003", false, null)]
        public void IsDayMonthYearDate_ReadsDayMonthYear(string text, bool ok, string expected)
        {
            var date = DateTime.MinValue;
            Assert.Equal(ok, DateFunctions.IsDayMonthYearDate(text, ref date));
            if (ok) Assert.Equal(expected, date.ToString("yyyy-MM-dd"));
        }

        [Theory]
        [InlineData("2003-01-26", true)]
        [InlineData("not a date", false)]
        public void IsDate_AnswersWithoutThrowing(string text, bool ok)
        {
            // Both overloads must agree, and neither may throw on text that is not a date.
            var date = DateTime.MinValue;
            Assert.Equal(ok, DateFunctions.IsDate(text, ref date));
            Assert.Equal(ok, DateFunctions.IsDate(text));
        }

        /// <summary>
        /// The unit grows with the gap: 10 days is 1 week, 45 days is 2 months and 800 days is 2
        /// years.
        /// </summary>
        [Theory]
        [InlineData(3, "3 days")]
        [InlineData(10, "1 week")]
        [InlineData(45, "2 months")]
        [InlineData(800, "2 years")]
        public void FormatAge_CountsFromTheHostTime(int daysOld, string expected)
        {
            // The reference time comes from the session's host clock, not the machine's, so the
            // ages are computed relative to it.
            var now = Host.Session.HostDateTime;
            Assert.Equal(expected, Host.Ui(() => DateFunctions.FormatAge(now.AddDays(-daysOld))));
        }

        [Fact]
        public void TextHelpers_SplitAndCase()
        {
            Assert.Equal('b', Utility.CharAt("abc", 2));
            var list = new ArrayList();
            // Quotes are honoured: a quoted comma stays inside its item and a doubled quote
            // becomes one quote; the return value is the number of items.
            Assert.Equal(3, Utility.CommaTextToList("a,\"b,c\",\"d\"\"e\"", list));
            Assert.Equal(new object[] { "a", "b,c", "d\"e" }, list.ToArray());
            list = new ArrayList { "BLOOD PRESSURE", "HEART RATE" };
            // Changes the list in place, capitalising the first letter of each word.
            Utility.MixedCaseList(list);
            Assert.Equal(new object[] { "Blood Pressure", "Heart Rate" }, list.ToArray());
        }

        [Fact]
        public void ParseTextLines_KeepsBlankLines()
        {
            Assert.Equal(new[] { "a", "", "b", "c" }, Utility.ParseTextLines("a\r\n\r\nb\r\nc").Cast<string>());
        }

        [Fact]
        public void FormatPrintTextToLines_KeepsEveryCharacter()
        {
            // Lines are cut at exactly the width, and the remainder becomes a shorter last line.
            Assert.Equal(new[] { "abcde", "fghij", "k" }, Utility.FormatPrintTextToLines("abcdefghijk", 5).Cast<string>());
        }

        [Fact]
        public void RecordHelpers_ParseRecords()
        {
            // A trailing delimiter yields a final empty piece.
            Assert.Equal(new[] { "A", "B", "" }, Utility.ParseData("A^B^", "^", "~", true).Cast<string>());
            Assert.Equal(new[] { "a", "b", "c" }, Utility.SplitRecords("a|b|c", "|").Cast<string>());
            // Only the text before the first line break is kept.
            Assert.Equal("SITE", Utility.StripEOFMarkers("SITE\r\nmore"));
            // Two characters centred in a width of 6 get two spaces on each side.
            Assert.Equal("  ab  ", Utility.CenterPrintLine("ab", 6));
        }

        [Fact]
        public void RunImage_RunsAndWaits()
        {
            var file = System.IO.Path.GetTempFileName();
            // Runs the command through /bin/sh and returns true once the process has finished
            // within the given wait.
            Assert.True(Utility.RunImage("/bin/sh -c \"echo ran > " + file + "\"", 10000));
            Assert.Equal("ran", System.IO.File.ReadAllText(file).Trim());
        }
    }
}
