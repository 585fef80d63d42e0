/*
 * Exercises element capture inside one project through the app's screen, each test starting from
 * OpenProject, which answers the permission dialog and then creates and opens project P1. The
 * tests check validation messages, the zone and detector numbers proposed for the next element,
 * and duplicate detection by serial and by position. They also cover list order and search, edit
 * and delete, and the scanner's controls and label handling. Before checks the order in which two
 * texts appear on one screen.
 */
using Xunit;

namespace IntegralScan.Tests
{
    /// <summary>
    /// The element jobs of a project, run on ZenriVikScan (offline, Version2 projects) through the screen:
    /// manual add and the element page, edit, search, sort and delete, and scanning module labels.
    /// </summary>
    public class ElementJobsTests
    {
        /// <summary>Answers the start permission dialog, creates project P1 and opens it.</summary>
        static Phone OpenProject(string permission)
        {
            var phone = new Phone(Phone.NewData(), null, "AppType=1");
            // The answer to the start dialog decides whether a later Scan tap opens the scanner or
            // the missing-permission alert.
            Assert.Contains("[permission] android.permission.CAMERA " + (permission == "Allow" ? "granted" : "denied"), phone.Do("tap " + permission));
            phone.Do("tap New");
            phone.Do("type \"Project name\" P1");
            phone.Do("type \"Project number\" N1");
            phone.Do("tap Save");
            Assert.Contains("== P1 ==", phone.Do("tap P1"));
            return phone;
        }

        /// <summary>
        /// Needs first to be present and earlier than second; if second is missing, IndexOf gives
        /// -1, so the check fails and the message prints the whole screen.
        /// </summary>
        static void Before(string screen, string first, string second) =>
            Assert.True(screen.IndexOf(first) >= 0 && screen.IndexOf(first) < screen.IndexOf(second), first + " before " + second + ":\n" + screen);

        [Fact]
        public void ManualAdd_ElementPage_Edit_Search_Sort_Delete()
        {
            using (var phone = OpenProject("Allow"))
            {
                phone.Do("tap New");
                // Saving with no serial raises an alert, which the OK tap that follows closes.
                Assert.Contains("\"Please enter a serial number.\"", phone.Do("tap Save"));
                phone.Do("tap OK");
                Assert.Contains("button \"IOM 220\"", phone.Do("tap Change type"));
                phone.Do("tap IOM 220");
                phone.Do("type \"Serial number\" S100");
                string page = phone.Do("tap Save");
                Assert.Contains("label \"Input/Output\"", page);
                Assert.Contains("entry \"Output\"", page);
                Assert.Contains("button \"Detector\"", phone.Do("tap Change function"));
                // Switching the function to Detector removes the Output entry from the element
                // page.
                Assert.DoesNotContain("entry \"Output\"", phone.Do("tap Detector"));
                phone.Do("tap Change type");
                // After the type sheet the Detector entry is shown empty, ready for the numbers
                // typed below.
                Assert.Contains("entry \"Detector\" = \"\"", phone.Do("tap Detector"));
                // Zone takes 1 to 65534 and detector 1 to 63; each out-of-range value brings an
                // alert that must be closed with OK before the next entry.
                Assert.Contains("\"Please enter a number from 1 to 65534.\"", phone.Do("type Zone 99999"));
                phone.Do("tap OK");
                Assert.Contains("\"Please enter a number from 1 to 63.\"", phone.Do("type Detector 64"));
                phone.Do("tap OK");
                phone.Do("type Zone 12");
                phone.Do("type Detector 3");
                // The row reads function, zone/detector, type and serial, so 12/3 is the zone and
                // detector typed above.
                Assert.Contains("row \"Detector 12/3 | IOM 220 | S100\"", phone.Do("tap Save"));

                phone.Do("tap New");
                phone.Do("tap Change type");
                phone.Do("tap MCP 535X");
                phone.Do("type \"Serial number\" S100");
                // A second element with an existing serial is refused, and the message names the
                // position that serial already holds.
                Assert.Contains("already captured as Detector 12/3", phone.Do("tap Save"));
                phone.Do("type \"Serial number\" S200");
                page = phone.Do("tap Save");
                // With a new serial the page proposes the same zone and the next detector number:
                // zone 12 and detector 3 + 1 = 4.
                Assert.Contains("entry \"Zone\" = \"12\"", page);
                Assert.Contains("entry \"Detector\" = \"4\"", page);
                phone.Do("type Detector 3");
                // A position that is already taken is refused, and the message names the serial
                // that holds it.
                Assert.Contains("already used by S100", phone.Do("tap Save"));
                phone.Do("tap OK");
                phone.Do("type Zone 5");
                phone.Do("type Detector 1");
                string list = phone.Do("tap Save");
                Assert.Contains("Entries: 2", list);
                // The list starts in capture order, so 12/3, saved first, leads; sorting by
                // element puts zone 5 first, and sorting by time brings 12/3 back to the top.
                Before(list, "12/3", "5/1");
                Before(phone.Do("tap Sort by element"), "5/1", "12/3");
                Before(phone.Do("tap Sort by time"), "12/3", "5/1");

                // Each search, by part of the serial, by zone/detector or by type, must show one
                // element and hide the other; the result is read from the screen the following
                // wait returns.
                foreach (var (search, found, gone) in new[] { ("S2", "S200", "S100"), ("12/3", "S100", "S200"), ("MCP", "S200", "S100") })
                {
                    phone.Do("type \"Search elements\" " + search);
                    list = phone.Do("wait");
                    Assert.Contains(found, list);
                    Assert.DoesNotContain(gone, list);
                }
                // The act indices below count on the full list: item 6 edits S100 and item 7
                // deletes S200.
                phone.Do("type \"Search elements\" \"\"");
                phone.Do("wait");

                Assert.Contains("== Edit element ==", phone.Do("act 6 Edit"));
                phone.Do("type Detector 7");
                Assert.Contains("row \"Detector 12/7 | IOM 220 | S100\"", phone.Do("tap Save"));
                list = phone.Do("act 7 Delete");
                Assert.DoesNotContain("S200", list);
                Assert.Contains("Entries: 1", list);
                // Back on the projects list, P1's row shows the one element left.
                Assert.Contains("row \"P1 | N1 | Entries: 1\"", phone.Do("back"));
                phone.Quit();
            }
        }

        [Fact]
        public void Scan_WithoutCameraPermission_ShowsThePermissionAlert()
        {
            using (var phone = OpenProject("Deny"))
            {
                // With the camera denied at start, Scan shows an alert and no scanner.
                string screen = phone.Do("tap Scan");
                Assert.Contains("dialog \"Permission missing\" \"The app is not allowed to use the camera.\"", screen);
                Assert.DoesNotContain("scanner", screen);
                phone.Quit();
            }
        }

        [Fact]
        public void Scan_ValidLabelProposesNumbers_DuplicateAndInvalidShowText_TorchAndZoom()
        {
            using (var phone = OpenProject("Allow"))
            {
                // The scanner opens with scanning and analysing on, the torch off and zoom 4;
                // sliding control 3 to 7.6 shows zoom=7, not 8.
                Assert.Contains("scanner scanning=on analyzing=on torch=off zoom=4", phone.Do("tap Scan"));
                Assert.Contains("torch=on", phone.Do("tap Torch"));
                Assert.Contains("zoom=7", phone.Do("slide 3 7.6"));
                Assert.Contains("torch=off", phone.Do("tap Torch"));

                // A label holds four fields split by |; the page shows the serial, and on the next
                // scan the type, as labels.
                string page = phone.Do("scan MCP 535X|30-5000003-01-05|x|S500");
                Assert.Contains("== New element ==", page);
                Assert.Contains("label \"S500\"", page);
                phone.Do("type Zone 12");
                phone.Do("type Detector 3");
                // Saving a scanned element returns to the live scanner for the next label.
                Assert.Contains("scanner scanning=on analyzing=on", phone.Do("tap Save"));

                page = phone.Do("scan OSD 100|30-5000003-01-06|x|S501");
                Assert.Contains("label \"OSD 100\"", page);
                // After 12/3 has been saved, the next scan proposes zone 12 and detector 4.
                Assert.Contains("entry \"Zone\" = \"12\"", page);
                Assert.Contains("entry \"Detector\" = \"4\"", page);
                phone.Do("tap Save");

                // Rescanning S500 reports the position it already holds instead of opening a new
                // page, and text that is not a label shows Invalid code.
                Assert.Contains("This element was already captured as Detector 12/3", phone.Do("scan MCP 535X|30-5000003-01-05|x|S500"));
                Assert.Contains("label \"Invalid code.\"", phone.Do("scan hello"));
                // Only the two saved scans count.
                Assert.Contains("Entries: 2", phone.Do("back"));
                phone.Quit();
            }
        }
    }
}
