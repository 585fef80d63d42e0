/*
 * Tests LocalDatabase directly on a new SQLite file for each test: the constructor clears the
 * DbState flags, opens the file and saves two projects, and Dispose clears the flags again and
 * deletes the file. Add saves a loop element whose timestamp differs only by the given minute,
 * then one info row per position, with RelPos counting from 0. The tests cover search by serial,
 * element number and type, whole-serial lookup, exact position lookup, both orderings, project
 * search and counts, and delete. They also check how reads and saves answer while the database is
 * busy or a cancel is raised.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using ElementCapture.Models;
using ElementCapture.SQL;
using SQLite;
using Xunit;

namespace IntegralScan.Tests
{
    public class LocalDatabaseTests : IDisposable
    {
        /// <summary>
        /// A new GUID for each test instance gives each test its own file in the temp folder.
        /// </summary>
        readonly string file = Path.Combine(Path.GetTempPath(), "is-test-" + Guid.NewGuid().ToString("N") + ".db3");
        readonly LocalDatabase db;
        readonly Guid project = Guid.NewGuid();
        readonly Guid other = Guid.NewGuid();

        public LocalDatabaseTests()
        {
            // The flags are static, so a busy or cancel state left over from another test would
            // make the calls here answer null.
            DbState.IsBusy = false;
            DbState.Cancel = false;
            db = new LocalDatabase(file);
            db.SaveProject(new ProjectModel { Id = project, Name = "Main Hall", Number = "P100" });
            db.SaveProject(new ProjectModel { Id = other, Name = "Annex", Number = "P200" });
        }

        public void Dispose()
        {
            DbState.IsBusy = false;
            DbState.Cancel = false;
            File.Delete(file);
        }

        LoopElementModel Add(Guid projectId, string serial, string type, int minute, params (ElementTypeEnum type, string no, string sub)[] positions)
        {
            // Only the minute varies, so an element added with minute 1 sorts before one added
            // with minute 5 in time order.
            var element = new LoopElementModel { ProjectId = projectId, Serial = serial, Type = type, Timestamp = new DateTime(2024, 5, 1, 8, minute, 0, DateTimeKind.Utc) };
            db.SaveLoopElement(element);
            for (int i = 0; i < positions.Length; i++)
                db.SaveLoopElementInfo(new LoopElementInfoModel { LoopElementId = element.Id, RelPos = i, ElementType = positions[i].type, ElementNumber = positions[i].no, SubElementNumber = positions[i].sub });
            return element;
        }

        /// <summary>
        /// Project holds three elements, and other holds one that shares SN-1001 and position Input
        /// 12/3, so any leak across projects shows up as an extra hit.
        /// </summary>
        void AddSearchData()
        {
            Add(project, "SN-1001", "MCP 535X", 1, (ElementTypeEnum.Input, "12", "3"));
            Add(project, "DOM-2002", "DOM 4000", 2, (ElementTypeEnum.Detector, "4", "1"));
            Add(project, "X77", "IO 3000", 3, (ElementTypeEnum.Output, "5", ""));
            Add(other, "SN-1001", "DOM 4000", 4, (ElementTypeEnum.Input, "12", "3"));
        }

        [Theory]
        [InlineData("sn-10", "SN-1001")]
        [InlineData("12/3", "SN-1001")]
        [InlineData("dom", "DOM-2002")]
        [InlineData("", "SN-1001,DOM-2002,X77")]
        public void GetLoopElements_FindsBySerialElementNumberOrTypeWithinTheProject(string search, string serials)
        {
            AddSearchData();

            var found = db.GetLoopElements(search, project, OrderTypeEnum.time);

            // The expected serials are in time order, which here is also the order they were
            // added; sn-10 matches part of the serial ignoring case, 12/3 matches element/sub
            // number, and the empty search lists all three of project and none of other.
            Assert.Equal(serials.Split(','), found.Select(x => x.Serial));
            // Each hit comes back with its position rows loaded.
            Assert.All(found, x => Assert.Single(x.Elements));
        }

        [Fact]
        public void GetLoopElement_MatchesTheWholeSerialIgnoringCase()
        {
            AddSearchData();

            // The lowercase lookup finds SN-1001 in project, with type MCP 535X, and not the
            // SN-1001 in other, which has type DOM 4000.
            var found = db.GetLoopElement("sn-1001", project);

            Assert.Equal("MCP 535X", found.Type);
            Assert.Equal("12", Assert.Single(found.Elements).ElementNumber);
            // A prefix of the serial is no match.
            Assert.Null(db.GetLoopElement("SN-100", project));
        }

        [Fact]
        public void GetFirstLoopElement_NeedsTheExactNumberAndElementType()
        {
            AddSearchData();

            Assert.Equal("SN-1001", db.GetFirstLoopElement(ElementTypeEnum.Input, "12", "3", project).Serial);
            // Number 1 is not 12, and Output is not Input, so both lookups find nothing.
            Assert.Null(db.GetFirstLoopElement(ElementTypeEnum.Input, "1", "3", project));
            Assert.Null(db.GetFirstLoopElement(ElementTypeEnum.Output, "12", "3", project));
        }

        [Fact]
        public void GetLoopElements_OrdersByTimeOrByFirstElement()
        {
            // Time order gives C D B A E; by element, E and C (detector 9, sub 1 then 2) come
            // before A (detector 10), which shows the numbers are compared as integers and not as
            // text, and B, the only Input, comes after the detectors.
            Add(project, "A", "T", 4, (ElementTypeEnum.Detector, "10", "1"));
            Add(project, "B", "T", 3, (ElementTypeEnum.Input, "1", ""));
            Add(project, "C", "T", 1, (ElementTypeEnum.Detector, "9", "2"));
            Add(project, "D", "T", 2);
            Add(project, "E", "T", 5, (ElementTypeEnum.Detector, "9", "1"));

            Assert.Equal("CDBAE", string.Concat(db.GetLoopElements("", project, OrderTypeEnum.time).Select(x => x.Serial)));
            // No positions first, then by element type, then by number and sub number as integers.
            Assert.Equal("DECAB", string.Concat(db.GetLoopElements("", project, OrderTypeEnum.element).Select(x => x.Serial)));
        }

        [Fact]
        public void GetProjects_FiltersByNameOrNumberAndCountsElements()
        {
            AddSearchData();

            // p1 matches P100 by number and not P200, ignoring case, and ElementCount counts only
            // this project's three elements.
            var byNumber = Assert.Single(db.GetProjects("p1"));
            Assert.Equal(project, byNumber.Id);
            Assert.Equal(3, byNumber.ElementCount);
            Assert.Equal(other, Assert.Single(db.GetProjects("annex")).Id);
            // The lookup by number also ignores case.
            Assert.Equal(other, db.GetProjectFromNumber("p200").Id);
        }

        [Fact]
        public void DeleteProject_RemovesItsElementsAndTheirPositionsOnly()
        {
            AddSearchData();

            db.DeleteProject(project);

            Assert.Null(db.GetProjectFromNumber("P100"));
            Assert.Empty(db.GetLoopElements("", project, OrderTypeEnum.none));
            Assert.Single(db.GetLoopElements("", other, OrderTypeEnum.none));
            // A separate connection counts the info table: only the other project's one position
            // row is left.
            using (var conn = new SQLiteConnection(file))
                Assert.Equal(1, conn.Table<LoopElementInfoModel>().Count());
        }

        [Fact]
        public void BusyDatabase_AnswersNullAndLeavesTheFlagToItsHolder()
        {
            AddSearchData();
            // Set here as if another caller held the database: each read below answers null and
            // the save answers false, and none of them clears the flag.
            DbState.IsBusy = true;

            Assert.Null(db.GetProjects(""));
            Assert.Null(db.GetProjectFromNumber("P100"));
            Assert.Null(db.GetLoopElements("", project, OrderTypeEnum.none));
            Assert.Null(db.GetLoopElement("SN-1001", project));
            Assert.Null(db.GetFirstLoopElement(ElementTypeEnum.Input, "12", "3", project));
            Assert.False(db.SaveLoopElement(new LoopElementModel { ProjectId = project }));
            Assert.True(DbState.IsBusy);
        }

        [Fact]
        public void CancelRaisedDuringALoad_AnswersNullAndFreesTheDatabase()
        {
            // Fifty elements without positions plus A make 51 rows, the count a load must return
            // whenever it is not cancelled.
            for (int i = 0; i < 50; i++)
                Add(project, "E" + i, "T", 1);
            Add(project, "A", "T", 2, (ElementTypeEnum.Input, "1", ""));
            bool stop = false;
            // Another thread raises and clears the cancel, as leaving the list page during a load does.
            var leaving = new Thread(() => { while (!Volatile.Read(ref stop)) { Volatile.Write(ref DbState.Cancel, true); Volatile.Write(ref DbState.Cancel, false); } });
            leaving.Start();
            // Waits until the other thread has raised the flag once, so the loop below runs while
            // the flag is being toggled.
            SpinWait.SpinUntil(() => Volatile.Read(ref DbState.Cancel));
            try
            {
                // Runs until three lookups by serial have been cancelled.
                for (int cancelled = 0; cancelled < 3; )
                {
                    // A load either finishes with all 51 rows or is cancelled and answers null,
                    // never a partial list.
                    Assert.True(db.GetLoopElements("", project, OrderTypeEnum.element)?.Count is null or 51);
                    LoopElementModel found = db.GetLoopElement("a", project);
                    Assert.True(found?.Serial is null or "A");
                    cancelled += found == null ? 1 : 0;
                    // Whether cancelled or not, each call leaves IsBusy cleared, so the next call
                    // can run.
                    Assert.False(DbState.IsBusy);
                }
            }
            finally
            {
                // Stopping and joining the thread in finally ends the toggling even when an assert
                // fails, so the static flag is not left changing under later tests.
                Volatile.Write(ref stop, true);
                leaving.Join();
            }
        }
    }
}
