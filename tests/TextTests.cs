/*
 * Tests LegacyTel's number formatting for AU and NZ, TemporaryFile cleanup, Txt's size and version
 * text, and CSV writing, loading and parsing.
 */
using System;
using System.IO;
using CyveTra.IO;
using Xunit;

namespace CyveTra.Tests
{
    public class TextTests
    {
        [Fact]
        public void LegacyTelFormatsAuAndNzNumbers()
        {
            // FormatNumber drops the leading 0 and puts the country code in front, 0412345678
            // giving 61412345678; an input it cannot place, like 12345, gives an empty string.
            Assert.Equal("61412345678", LegacyTel.FormatNumber("0412 345 678", "AU", ""));
            Assert.Equal("0412 345 678", LegacyTel.LocalFormat("+61 412 345 678", "AU", ""));
            Assert.Equal("(02) 9876 5432", LegacyTel.LocalFormat("(02) 9876-5432", "AU", ""));
            Assert.Equal("1300 123 456", LegacyTel.LocalFormat("1300 123 456", "AU", ""));
            Assert.Equal("131 234", LegacyTel.LocalFormat("13 12 34", "AU", ""));
            Assert.Equal("6491234567", LegacyTel.FormatNumber("09 123 4567", "NZ", ""));
            Assert.Equal("", LegacyTel.FormatNumber("12345", "AU", ""));
            Assert.Equal("", LegacyTel.LocalFormat("09 123 4567", "NZ", ""));
        }

        [Fact]
        public void LegacyTelTakesAreaCodeAndPlaceholders()
        {
            // Eight digits take the area code; X digits only where allowed.
            Assert.Equal("61398765432", LegacyTel.FormatNumber("9876 5432", "AU", "03"));
            // Seven NZ digits with area code 09 give 64 + 9 + 3456789.
            Assert.Equal("6493456789", LegacyTel.FormatNumber("345 6789", "NZ", "09"));
            Assert.Equal("", LegacyTel.FormatNumber("9876 5432", "AU", ""));
            // With true, X counts as a digit; as with 0412 345 678, the first character gives way
            // to 61, so XX12345678 gives 61X12345678.
            Assert.Equal("61X12345678", LegacyTel.FormatNumber("XX12345678", "AU", "", true));
            Assert.Equal("", LegacyTel.FormatNumber("XX12345678", "AU", ""));
        }

        [Fact]
        public void TemporaryFileIsRemovedOnDispose()
        {
            string path;
            using (TemporaryFile tmp = new TemporaryFile("txt"))
            {
                path = tmp.FilePath;
                Assert.True(File.Exists(path));
                Assert.EndsWith(".txt", path);
                // Disposing inside the using block means Dispose runs twice, so a second call must
                // not throw.
                tmp.Dispose();
            }
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void FileSizeAndVersionFromFullname()
        {
            Assert.Equal("500 bytes", Txt.FileSize(500));
            Assert.Equal("1.5 KB", Txt.FileSize(1536));
            // 1536 is 1.5 × 1024 and 2415919104 is 2.25 × 1024³.
            Assert.Equal("2.25 GB", Txt.FileSize(2415919104, 2));
            Assert.Equal(new Version(1, 2, 3, 4), Txt.VersionFromFullname("CyveTra, Version=1.2.3.4, Culture=neutral, PublicKeyToken=null"));
            // A full name without a Version part gives null rather than throwing.
            Assert.Null(Txt.VersionFromFullname("CyveTra, Culture=neutral"));
        }

        [Fact]
        public void CsvLoadParseAndLineRoundTrip()
        {
            string[] row = { "a", "b,c", "d\"e", "" };
            string line = Txt.CreateCSVLine(row);
            // Fields holding a comma or quote are quoted with inner quotes doubled, and the empty
            // last field leaves a trailing comma.
            Assert.Equal("a,\"b,c\",\"d\"\"e\",", line);
            // Neither x nor y needs quoting, so the quotes come from the true argument, with ; as
            // separator and ' as quote.
            Assert.Equal("'x';'y'", Txt.CreateCSVLine(new string[] { "x", "y" }, ';', '\'', true));

            using (TemporaryFile tmp = new TemporaryFile("csv"))
            {
                // Rows end at CRLF; the quoted first row must load back as the original array, and
                // 1,,3 must keep its empty middle field.
                File.WriteAllText(tmp.FilePath, line + "\r\n1,,3");
                string[][] rows = Txt.LoadCSV(tmp.FilePath);
                Assert.Equal(2, rows.Length);
                Assert.Equal(row, rows[0]);
                Assert.Equal(new string[] { "1", "", "3" }, rows[1]);
            }
            // A final newline ends the last row and starts no other.
            Assert.Equal(new string[][] { new string[] { "x", "" } }, Txt.ParseCSV("x,\n"));
        }
    }
}
