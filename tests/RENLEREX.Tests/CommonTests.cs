/*
 * xUnit tests that pin down the behaviour of the RENLEREX common helpers by checking exact outputs
 * for chosen inputs, edge cases included. The covered areas are event-log entries, validation and
 * conversion extenders, GenUtils parsers and formatters, SQL text builders, path and file helpers,
 * image resizing, HTML markup builders, DataTable helpers and duration text. The log and
 * file-deletion tests write through TestLog and read entries back by a marker string placed in
 * each message. The file tests work inside a fresh temporary folder per call, so no test depends
 * on another's state or run order.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using RENLEREX.Common;
using RENLEREX.Common.Utils;
using Xunit;

namespace RENLEREX.Tests
{
    public class LogTests
    {
        [Fact]
        public void EachEntryKindIsWrittenToTheEventLog()
        {
            Log log = TestLog.Init();
            // Each call carries a distinct marker text so that its entry can be found again in the
            // event log below.
            log.Info("info-1", "alice", "Here.Info");
            log.Warning("warn-1");
            log.Error("error-1", null, "Here.Error");
            log.Audit("audit-1");
            log.AccessViolation("mallory", "access-1");
            log.Exception(new InvalidOperationException("handled-1"), "Here.Exception");
            // The inner exception's message is expected straight after the outer one with no
            // separator, as the assertion further down shows.
            log.UnHandledException(new Exception("outer-1", new Exception("inner-1")));
            log.SqlException(null, "Here.Sql", "sql-1");

            EventLogEntry info = TestLog.Last("info-1");
            Assert.Equal(EventLogEntryType.Information, info.EntryType);
            Assert.Contains("User:\t\t alice", info.Message);
            Assert.Contains("Location:\t Here.Info", info.Message);
            // Without user or location, no header and no separator line.
            Assert.DoesNotContain("-----", TestLog.Last("warn-1").Message);
            Assert.Equal(EventLogEntryType.Warning, TestLog.Last("warn-1").EntryType);
            Assert.Equal(EventLogEntryType.Error, TestLog.Last("error-1").EntryType);
            Assert.Equal(EventLogEntryType.SuccessAudit, TestLog.Last("audit-1").EntryType);
            EventLogEntry violation = TestLog.Last("access-1");
            Assert.Equal(EventLogEntryType.Warning, violation.EntryType);
            Assert.Contains("ACCESS VIOLATION!", violation.Message);
            Assert.Contains("User:\t\t mallory", violation.Message);
            Assert.Contains("HANDLED EXCEPTION:", TestLog.Last("handled-1").Message);
            Assert.NotNull(TestLog.Last("*** UNHANDLED EXCEPTION:\r\nouter-1"));
            // The outer and inner messages run together here ("outer-1inner-1") because the log
            // concatenates them as-is.
            Assert.Contains("* INNER EXCEPTIONS: \r\nouter-1inner-1", TestLog.Last("inner-1").Message);
            Assert.Contains("SQL EXCEPTION (NULL)", TestLog.Last("sql-1").Message);
        }
    }

    public class ValidationTests
    {
        [Fact]
        public void ExtendersValidateCompareAndCut()
        {
            // Guid.Empty and default(DateTime) both count as unset, so IsValid rejects them.
            Assert.False(Guid.Empty.IsValid());
            Assert.True(Guid.NewGuid().IsValid());
            Assert.False(default(DateTime).IsValid());
            // The string overload rejects an empty string, while the object overload on the next
            // line accepts the same empty value once it is boxed.
            Assert.False("".IsValid());
            Assert.True(((object)"").IsValid());
            Assert.True(((object)" x ").IsValidString());
            // IsValidString checks the runtime type, so a boxed int fails even though it is
            // non-null.
            Assert.False(((object)5).IsValidString());
            Assert.True(((object)"2024-01-05").IsValidDateTime());
            Assert.True("Abc".IsEqual("aBC"));
            Assert.Equal("x y", "  x y ".ValidateText());
            Assert.Equal("", ((string)null).ValidateText());
            Guid g = Guid.NewGuid();
            Assert.Equal(g, ((object)g.ToString()).ToGuid());
            // Unparseable text falls back to Guid.Empty instead of throwing.
            Assert.Equal(Guid.Empty, ((object)"not a guid").ToGuid());
            Assert.Equal(g.ToString("N"), g.ToDevEx());
            Assert.Equal("5 January 2024", new DateTime(2024, 1, 5).ToLongStringNullable());
        }

        [Fact]
        public void LeftKeepsTextThatFitsAndCutsTheRest()
        {
            // With the ellipsis flag, text at or under the limit is returned unchanged. An
            // 11-character input becomes 7 kept characters plus "...", which is exactly 10.
            Assert.Equal("abcdefghij", "abcdefghij".Left(10, true));
            Assert.Equal("abc", "abc".Left(10, true));
            Assert.Equal("abcdefg...", "abcdefghijk".Left(10, true));
            Assert.Equal("abcdefghij", "abcdefghijk".Left(10));
            // A limit of 3 leaves no room for the ellipsis, so the text is cut plainly to "abc".
            Assert.Equal("abc", "abcdef".Left(3, true));
            Assert.Equal("", ((string)null).Left(3));
        }

        [Fact]
        public void ToDataRowNeedsExactlyOneRow()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("A", typeof(int));
            // ToDataRow only returns a row when there is exactly one. Zero rows, two rows and a
            // null table all give null.
            Assert.Null(dt.ToDataRow());
            dt.Rows.Add(1);
            Assert.Equal(1, dt.ToDataRow()["A"]);
            dt.Rows.Add(2);
            Assert.Null(dt.ToDataRow());
            Assert.Null(((DataTable)null).ToDataRow());
        }

        [Fact]
        public void NationalIdNeedsThirteenDigitsAndARealBirthDate()
        {
            DateTime dob = DateTime.MinValue;
            // The first six digits are read as YYMMDD. "80" maps to 1980 and "05" maps to 2005,
            // and the parsed birth date is written back through the ref argument.
            Assert.True(GenUtils.IsValidNationalID("8001015009087", false, ref dob));
            Assert.Equal(new DateTime(1980, 1, 1), dob);
            Assert.True(GenUtils.IsValidNationalID("0502285009087", false, ref dob));
            Assert.Equal(new DateTime(2005, 2, 28), dob);
            // 30 February is not a real date, so validation fails and dob keeps the value from the
            // previous successful call.
            Assert.False(GenUtils.IsValidNationalID("8002305009087", false, ref dob));
            Assert.Equal(new DateTime(2005, 2, 28), dob);
            Assert.False(GenUtils.IsValidNationalID("800101500908", false));
            Assert.False(GenUtils.IsValidNationalID("80010150090A7", false));
            // The second argument lets an empty ID pass; without it the empty ID is invalid.
            Assert.True(GenUtils.IsValidNationalID("", true));
            Assert.False(GenUtils.IsValidNationalID("", false));
        }

        [Fact]
        public void EmailNeedsOneAtADotAndEightCharacters()
        {
            Assert.True(GenUtils.IsValidEmailAddress("ann@ex.com"));
            Assert.False(GenUtils.IsValidEmailAddress("a@b.com"));
            Assert.False(GenUtils.IsValidEmailAddress("ann@x@ex.com"));
            Assert.False(GenUtils.IsValidEmailAddress("ann@excom"));
            Assert.False(GenUtils.IsValidEmailAddress("ann(at)ex.com"));
            // The second argument accepts a blank address. The third allows several addresses
            // separated by semicolons.
            Assert.True(GenUtils.IsValidEmailAddress("  ", true, false));
            Assert.False(GenUtils.IsValidEmailAddress("ann@ex.com;bob@ex.com"));
            Assert.True(GenUtils.IsValidEmailAddress("ann@ex.com; bob@ex.com", false, true));
            // A trailing semicolon leaves an empty entry, which is rejected unless blanks are
            // allowed.
            Assert.False(GenUtils.IsValidEmailAddress("ann@ex.com;", false, true));
            Assert.True(GenUtils.IsValidEmailAddress("ann@ex.com;", true, true));
        }

        [Fact]
        public void IPv4IsPackedLowQuadFirst()
        {
            // The quads are packed low byte first: 192 becomes 0xC0 in the lowest byte, 168
            // becomes 0xA8, then 0 and 1, giving 0x0100A8C0. An out-of-range quad, a missing quad
            // or a non-number all give 0.
            Assert.Equal(0x0100A8C0, GenUtils.GetIPv4Address("192.168.0.1"));
            Assert.Equal(0, GenUtils.GetIPv4Address("192.168.0.256"));
            Assert.Equal(0, GenUtils.GetIPv4Address("192.168.0"));
            Assert.Equal(0, GenUtils.GetIPv4Address("192.168.0.x"));
        }

        [Fact]
        public void CharacterRules()
        {
            Assert.True(GenUtils.IsInvalidStr("  "));
            // Passing false stops whitespace-only text from counting as invalid.
            Assert.False(GenUtils.IsInvalidStr("  ", false));
            Assert.True(GenUtils.IsInvalidID("00000000-0000-0000-0000-000000000000"));
            // A GUID wrapped in braces is treated as invalid, as is the all-zero GUID.
            Assert.True(GenUtils.IsInvalidID("{" + Guid.NewGuid() + "}"));
            Assert.False(GenUtils.IsInvalidID(Guid.NewGuid().ToString()));
            Assert.True(GenUtils.IsValidTelNr("(012) 345 678"));
            Assert.False(GenUtils.IsValidTelNr("012-345-6789"));
            Assert.True(GenUtils.IsValidTelNr("", true));
            Assert.True(GenUtils.IsValidPostalCode("0181"));
            Assert.False(GenUtils.IsValidPostalCode("181"));
            Assert.True(GenUtils.IsValidPostalCode("SW1A 1AA", false, false));
            Assert.True(GenUtils.IsValidAlphanumeric("Smith, John 2", false));
            Assert.False(GenUtils.IsValidMachineName("pc_1"));
            Assert.True(GenUtils.IsValidWindowsUsername("dom.user_1@corp"));
            Assert.True(GenUtils.IsValidPrice("1,250.00", false));
            // The currency prefix, the space and the thousands comma are stripped, leaving
            // "1250.00".
            Assert.Equal("1250.00", GenUtils.ValidatePrice("R 1,250.00"));
            // A semicolon makes the whole query value unusable, so an empty string is returned
            // rather than a partial value.
            Assert.Equal("", GenUtils.GetSafeQueryString("a;b"));
            // The angle brackets, the slash and the DELETE keyword are removed and the result is
            // trimmed.
            Assert.Equal("scriptalert x", GenUtils.ValidateSearchText(" <scriptalert x/>DELETE"));
            Assert.Equal("A b", GenUtils.CleanupWhiteSpaces(" A \t\r\n b "));
            Assert.Equal("Abc", GenUtils.Capitalize("abc"));
            // MinMax clamps the value into the range, so 15 is pulled down to the upper bound of
            // 10.
            Assert.Equal(10, GenUtils.MinMax(15, 0, 10));
        }

        [Fact]
        public void GetSafeConversionsFallBack()
        {
            Assert.Equal(0, GenUtils.GetSafeInt(DBNull.Value));
            // Every failed conversion below falls back to the type's default: bad text, DBNull,
            // null, or a value such as 1e12 that does not fit in an int.
            Assert.Equal(0, GenUtils.GetSafeInt("12x"));
            Assert.Equal(0, GenUtils.GetSafeInt(1e12));
            Assert.Equal(2, GenUtils.GetSafeInt(2.5));
            Assert.Equal(0u, GenUtils.GetSafeUInt32(-1));
            Assert.Equal(0.0, GenUtils.GetSafeDouble(null));
            Assert.Equal(1250.5m, GenUtils.GetSafeDecimal("R 1,250.50"));
            Assert.Equal(0m, GenUtils.GetSafeDecimal("abc"));
            // Only real strings come through GetSafeString, so a boxed 42 yields "".
            Assert.Equal("", GenUtils.GetSafeString(42));
            // The number 1 is not taken as true, while the text "TRUE" is accepted regardless of
            // case.
            Assert.False(GenUtils.GetSafeBool(1));
            Assert.True(GenUtils.GetSafeBool("TRUE"));
            Assert.Equal(new DateTime(2024, 1, 5), GenUtils.GetSafeDateTime("2024-01-05"));
            Assert.Equal(DateTime.MinValue, GenUtils.GetSafeDateTime("someday"));
            // GetSafeColor only passes through actual Color values. A color name as text falls
            // back to Black.
            Assert.Equal(Color.Black, GenUtils.GetSafeColor("Red"));
            Assert.Equal(Color.Red, GenUtils.GetSafeColor(Color.Red));
            Assert.Equal(0, GenUtils.GetGuidHash(Guid.Empty));
        }
    }

    public class SqlTextTests
    {
        [Fact]
        public void FiltersAndSetPhrasesAreBuiltInOrder()
        {
            string filter = "";
            // The first condition opens a " WHERE (" clause, and each later one is appended as "
            // AND (". Every condition is closed with ") ", which leaves the double space seen in
            // the expected text.
            SqlUtils.AndCondition(ref filter, "A = 1");
            // ToSql quotes the text and doubles the embedded apostrophe.
            SqlUtils.AndCondition(ref filter, "B = " + "O'Brien".ToSql());
            Assert.Equal(" WHERE (A = 1)  AND (B = 'O''Brien') ", filter);

            string bare = "";
            // Passing false leaves out the WHERE keyword and returns just the bracketed condition.
            SqlUtils.AndCondition(ref bare, "A = 1", false);
            Assert.Equal("(A = 1) ", bare);

            string set = "";
            // Without a value, the column is bound to a parameter with the same name. With a
            // value, the literal is written in its place. The first item opens with " SET " and
            // later ones are joined with ", ".
            SqlUtils.AddUpdateParam(ref set, "Status");
            SqlUtils.AddUpdateParam(ref set, "Name", "x".ToSqlNullable());
            Assert.Equal(" SET Status = @Status, Name = 'x'", set);

            Guid a = Guid.NewGuid(), b = Guid.NewGuid();
            Assert.Equal("('" + a + "','" + b + "')", SqlUtils.ToSqlCollectionString(new System.Collections.Generic.List<Guid> { a, b }));
            // A null list still produces empty brackets.
            Assert.Equal("()", SqlUtils.ToSqlCollectionString(null));
        }

        [Fact]
        public void EmptyValuesBecomeNothingOrNull()
        {
            // An empty string gives empty text rather than quoted empty text.
            Assert.Equal("", "".ToSql());
            Assert.Equal("NULL", ((string)null).ToSqlNullable());
            // The Nullable variants turn empty or default values (an empty Guid, 0, default
            // DateTime) into NULL. Plain ToSql still quotes Guid.Empty.
            Assert.Equal("NULL", Guid.Empty.ToSqlNullable());
            Assert.Equal("'" + Guid.Empty + "'", Guid.Empty.ToSql());
            Assert.Equal("NULL", 0.ToSqlNullable());
            Assert.Equal("7", 7.ToSqlNullable());
            Assert.Equal("'True'", true.ToSql());
            DateTime t = new DateTime(2024, 1, 5, 9, 30, 15, 500);
            // Dates are written to whole seconds, so the 500 milliseconds are dropped.
            Assert.Equal("'2024-01-05 09:30:15'", t.ToSql());
            Assert.Equal("'2024-01-05 09:30:15'", t.ToSqlNullable());
            Assert.Equal("NULL", default(DateTime).ToSqlNullable());
        }
    }

    public class FileTests
    {
        private static string NewFolder()
        {
            // A GUID in "N" format gives each test its own folder name, so runs do not collide.
            string folder = Path.Combine(Path.GetTempPath(), "renlerex-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void PathHelpersUseBackslashes()
        {
            // Only the last extension counts: ".gz" is the extension and "b.tar" the base name.
            Assert.Equal("b.tar.gz", FileUtils.GetFileName("C:\\a\\b.tar.gz"));
            Assert.Equal("b.tar", FileUtils.GetFileBaseName("C:\\a\\b.tar.gz"));
            Assert.Equal(".gz", FileUtils.GetFileExtension("C:\\a\\b.tar.gz"));
            Assert.Equal("", FileUtils.GetFileName("C:\\a\\"));
            // Sub-folder paths always end with a backslash.
            Assert.Equal("C:\\a\\b\\", FileUtils.RenderSubFolder("C:\\a", "b"));
            Assert.Equal("C:\\a\\f.txt", FileUtils.RenderRelativeFilePath("C:\\a", "f.txt"));
            Assert.Equal("f.txt", FileUtils.RenderRelativeFilePath("", "f.txt"));
            Assert.False(FileUtils.VerifyFolder(Path.GetTempPath().TrimEnd('/')));

            string root = NewFolder();
            // The leading "~/" is resolved against the root and forward slashes become
            // backslashes.
            Assert.Equal((root + "/img/a.png").Replace('/', '\\'), FileUtils.RenderAbsoluteFilePath(root, "~/img/a.png", false));
            // With the third argument true, the same relative path yields an empty result.
            Assert.Equal("", FileUtils.RenderAbsoluteFilePath(root, "~/img/a.png", true));
            // A root folder that does not exist also yields an empty path.
            Assert.Equal("", FileUtils.RenderAbsoluteFilePath(root + "/missing", "a.png", false));
        }

        [Fact]
        public void WriteAndDeleteFilesAndFolders()
        {
            TestLog.Init();
            string root = NewFolder();
            Directory.CreateDirectory(Path.Combine(root, "sub"));
            // This path is built with the library helpers, so it has backslashes and a
            // trailing-slash sub-folder.
            string path = FileUtils.RenderAbsoluteFilePath(FileUtils.RenderSubFolder(root, "sub"), "data.bin", false);
            byte[] data = { 1, 2, 3 };

            Assert.True(FileUtils.WriteBinaryFile(path, ref data));
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(root, "sub", "data.bin")));
            Assert.True(FileUtils.VerifyFilePath(path));
            // A whitespace-only path makes the write fail instead of throwing.
            Assert.False(FileUtils.WriteBinaryFile(" ", ref data));

            // The folder still holds the written file, so deleting it fails and the failure is
            // logged.
            Assert.False(FileUtils.DeleteFolder(FileUtils.RenderSubFolder(root, "sub")));
            // The root, folder and file name are combined by DeleteFile itself.
            Assert.True(FileUtils.DeleteFile(root, "sub", "data.bin"));
            Assert.False(File.Exists(Path.Combine(root, "sub", "data.bin")));
            Assert.True(FileUtils.DeleteFolder(FileUtils.RenderSubFolder(root, "sub")));
            Assert.False(Directory.Exists(Path.Combine(root, "sub")));
            // The logged failure message must include the folder path.
            Assert.Contains(root, TestLog.Last("Failed to delete folder: " + root).Message);
        }

        private static Image NewPng(string folder, int width, int height)
        {
            // Naming the file by its size lets several test images sit in the same folder.
            string path = Path.Combine(folder, width + "x" + height + ".png");
            using (Bitmap bmp = new Bitmap(width, height))
            {
                bmp.Save(path, ImageFormat.Png);
            }
            // Image.FromFile keeps the file open while the image lives, so the bitmap is saved and
            // closed first.
            return Image.FromFile(path);
        }

        [Fact]
        public void SaveImageCustomSizeKeepsTheAspectRatioAndFormat()
        {
            string root = NewFolder();
            int w = 0, h = 0;
            // 160x120 scaled into an 80x80 box uses a factor of 0.5, giving 80x60, and the PNG
            // format is kept.
            Assert.True(GenUtils.SaveImageCustomSize(Path.Combine(root, "wide.png"), NewPng(root, 160, 120), 80, 80, ref w, ref h));
            using (Image small = Image.FromFile(Path.Combine(root, "wide.png")))
            {
                Assert.Equal(new Size(80, 60), small.Size);
                Assert.Equal(ImageFormat.Png, small.RawFormat);
            }
            // For 100x200 into 80x50, the height limits the scale to 0.25, giving 25x50, which is
            // reported through the ref arguments.
            Assert.True(GenUtils.SaveImageCustomSize(Path.Combine(root, "tall.png"), NewPng(root, 100, 200), 80, 50, ref w, ref h));
            Assert.Equal(new Size(25, 50), new Size(w, h));
            // Scaling 400x1 to a width of 80 leaves a height of 0.2 pixels, and the call reports
            // failure.
            Assert.False(GenUtils.SaveImageCustomSize(Path.Combine(root, "thin.png"), NewPng(root, 400, 1), 80, 80, ref w, ref h));

            // Extension matching ignores case and accepts JPEG but not BMP. A bare ".png" with no
            // file name is rejected.
            Assert.True(GenUtils.IsImageFile("C:\\x\\a.JPEG"));
            Assert.False(GenUtils.IsImageFile("C:\\x\\a.bmp"));
            Assert.False(GenUtils.IsImageFile(".png"));
        }
    }

    public class HtmlTests
    {
        [Fact]
        public void ReportIsEncodedMarkup()
        {
            string html = HtmlUtils.DocStart() + HtmlUtils.Head("R&D", new[] { "td{}" }) + HtmlUtils.BodyStart()
                + HtmlUtils.Heading(2, "Sessions") + HtmlUtils.Par("a<b\nc") + HtmlUtils.TableStart()
                + HtmlUtils.TableAddRow(new[] { "x", "y" }, "first", "") + HtmlUtils.TableEnd()
                + HtmlUtils.Image("a.png", "it's", "pic") + HtmlUtils.HyperLink("http://h/?a=1&b=2", "link")
                + HtmlUtils.BodyEnd() + HtmlUtils.DocEnd();

            // The title is HTML-encoded and the styles are placed inside a text/css style block in
            // the head.
            Assert.StartsWith("<!DOCTYPE html>\n<html>\n<head>\n<title>R&amp;D</title>\n<style type='text/css'>\ntd{}</style>\n</head><body>\n", html);
            // Paragraph text is encoded, and each newline becomes a line break followed by a
            // newline.
            Assert.Contains("<h2>Sessions</h2>\n<p>a&lt;b<br/>\nc</p>\n", html);
            // The class argument applies to the first cell only. The empty second argument leaves
            // the next cell without a class attribute.
            Assert.Contains("<tr>\n<td class='first'>\nx\n</td>\n<td>\ny\n</td>\n</tr>\n", html);
            // The apostrophe in the alt text is encoded as a numeric entity, so it cannot end the
            // single-quoted attribute early.
            Assert.Contains("<img src='a.png' alt='it&#39;s' class='pic'/>\n", html);
            Assert.Contains("<a href='http://h/?a=1&amp;b=2' style='color:#3f3d53;'>link</a>", html);
            Assert.EndsWith("</body>\n</html>\n", html);
            // Without styles, the head has no style block.
            Assert.Equal("<head>\n<title>t</title>\n</head>", HtmlUtils.Head("t"));
            // Level 5 returns the text with no heading tags, while level 2 above wraps it in h2.
            Assert.Equal("x", HtmlUtils.Heading(5, "x"));
            Assert.Equal("<br/>\n<br/>\n", HtmlUtils.Break(2));
            Assert.Equal("<li>i</li>\n", HtmlUtils.ListItem("i"));
        }
    }

    public class TableTests
    {
        [Fact]
        public void ColumnsAreRemovedAndMoved()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("ID", typeof(Guid));
            dt.Columns.Add("Name", typeof(string));
            dt.Columns.Add("OwnerID", typeof(Guid));
            dt.Columns.Add("Size", typeof(int));

            // The table is changed in place and the same instance is returned. The ID and OwnerID
            // columns are removed.
            Assert.Same(dt, DataUtils.RemoveIDColumns(dt));
            Assert.Equal(new[] { "Name", "Size" }, new[] { dt.Columns[0].ColumnName, dt.Columns[1].ColumnName });
            DataUtils.SetColumnOrdinal(dt, "Size", 0);
            // An ordinal past the end does not throw here, and Size stays first.
            DataUtils.SetColumnOrdinal(dt, "Name", 5);
            Assert.Equal("Size", dt.Columns[0].ColumnName);
            // Removing a column that does not exist is a no-op.
            DataUtils.RemoveDataColumn(dt, "Missing");
            DataUtils.RemoveDataColumn(dt, "Name");
            Assert.Single(dt.Columns);
        }

        [Fact]
        public void RandomizeDataTableSortsByANewIndexColumn()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("N", typeof(int));
            for (int i = 0; i < 50; i++) dt.Rows.Add(i);

            // The RandomIndex column is added to the input table itself. The returned rows are
            // ordered by it in ascending order, with ties allowed.
            DataTable shuffled = GenUtils.RandomizeDataTable(dt);
            Assert.NotNull(dt.Columns["RandomIndex"]);
            Assert.Equal(50, shuffled.Rows.Count);
            for (int i = 1; i < shuffled.Rows.Count; i++)
                Assert.True((int)shuffled.Rows[i - 1]["RandomIndex"] <= (int)shuffled.Rows[i]["RandomIndex"]);
        }
    }

    public class DurationTests
    {
        [Fact]
        public void DurationsAreSpelledOut()
        {
            Assert.Equal("1 Minute  1 Second", GenUtils.TotalSecondsToString(61));
            // 90061 seconds is 86400 + 3600 + 60 + 1, so one of each unit. Parts are joined by two
            // spaces.
            Assert.Equal("1 Day  1 Hour  1 Minute  1 Second", GenUtils.TotalSecondsToString(90061));
            Assert.Equal("0 Seconds", GenUtils.TotalSecondsToString(0));
            // The compact form does not roll hours into days, so 90061 seconds shows as 25 hours,
            // and 360000 seconds shows as 100 hours.
            Assert.Equal("25:01:01", GenUtils.TotalSecondsToStringCompact(90061));
            Assert.Equal("100:00:00", GenUtils.TotalSecondsToStringCompact(360000));

            uint total = GenUtils.GetTotalHours(1, 2, 3, 4);
            Assert.Equal("1 Year  2 Months  3 Days", GenUtils.TotalHoursToString(total));
            // Hours are left out unless the second argument asks for them. When the total is below
            // a day, as in the 5-hour case, they are shown anyway.
            Assert.Equal("1 Year  2 Months  3 Days  4 Hours", GenUtils.TotalHoursToString(total, true));
            Assert.Equal("7 Days", GenUtils.TotalHoursToString(168));
            Assert.Equal("5 Hours", GenUtils.TotalHoursToString(5));
            // 720 hours counts as one month here, and the zero day count is still printed.
            Assert.Equal("1 Month  0 Days", GenUtils.TotalHoursToString(720));
            uint y = 0, m = 0, d = 0, h = 0;
            // ParseTotalHours recovers the same year, month, day and hour parts that GetTotalHours
            // took in.
            GenUtils.ParseTotalHours(total, ref y, ref m, ref d, ref h);
            Assert.Equal(new uint[] { 1, 2, 3, 4 }, new[] { y, m, d, h });
        }

        [Fact]
        public void DatesAndCodecCodes()
        {
            DateTime t = new DateTime(2024, 2, 10, 15, 30, 0);
            Assert.Equal(new DateTime(2024, 2, 1), GenUtils.GetMonthStartDate(t));
            // February 2024 has 29 days, so the month ends on the 29th at 23:59:59.
            Assert.Equal(new DateTime(2024, 2, 29, 23, 59, 59), GenUtils.GetMonthEndDate(t));
            Assert.Equal(new DateTime(2024, 2, 10, 23, 59, 59), GenUtils.GetEndOfDay(t));
            // Only the calendar date is compared, so the different times of day do not matter.
            Assert.True(GenUtils.IsSameDate(t, new DateTime(2024, 2, 10, 1, 0, 0)));
            // The expected result reads the four-character code low byte first. A code of 0 falls
            // back to "MJPG".
            Assert.Equal("H264", GenUtils.CodecFCC(0x34363248));
            Assert.Equal("MJPG", GenUtils.CodecFCC(0));
        }
    }
}
