/*
 * Drives project management and export on the built app started with OnlineMode=0, where both
 * tests go from the permission dialog straight to New on the projects page. The first test covers
 * validation of name and number, the number field's filtering and length limit, and the version
 * choice. It continues with search, editing with a discard on back, opening, and delete with
 * cancel. The second test creates a Version 1 and a Version 2 project and reads the files the
 * share sheet receives.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace IntegralScan.Tests
{
    /// <summary>
    /// The project jobs (new, search, edit, delete, open) and the export, run on the built app
    /// through its screen as a person would.
    /// </summary>
    public class ProjectJobsTests
    {
        [Fact]
        public void Projects_NewSearchEditDeleteAndOpenFromTheScreen()
        {
            using (var phone = new Phone(Phone.NewData(), null, "OnlineMode=0"))
            {
                phone.Do("tap Allow");
                phone.Do("tap New");
                Assert.Contains("\"Please enter a project name.\"", phone.Do("tap Save"));
                phone.Do("tap OK");
                phone.Do("type 2 Alpha");
                // With a name but no number, the save is refused.
                Assert.Contains("\"Please enter a valid project number.\"", phone.Do("tap Save"));
                phone.Do("tap OK");
                // Non-digits typed into the number are dropped, so 12-34/56.78 becomes 12345678.
                Assert.Contains("entry \"Project number\" = \"12345678\"", phone.Do("type 3 12-34/56.78"));
                // Sixteen digits are refused with a dialog, and the earlier value stays.
                string tooLong = phone.Do("type 3 1234567890123456");
                Assert.Contains("dialog \"Project number too long\"", tooLong);
                Assert.Contains("entry \"Project number\" = \"12345678\"", tooLong);
                phone.Do("tap OK");
                // Version 1 is chosen from a sheet and then shown as a label on the page.
                string sheet = phone.Do("tap Change version");
                Assert.Contains("button \"Version 1\"", sheet);
                Assert.Contains("label \"Version 1\"", phone.Do("tap Version 1"));
                Assert.Contains("row \"Alpha | 12345678 | Entries: 0\"", phone.Do("tap Save"));

                // Search also matches part of the number: zzz leaves no row and 5678 finds Alpha;
                // wait 1500 returns the screen after the search.
                phone.Do("type 2 zzz");
                Assert.Contains("label \"Entries: 0\"", phone.Do("wait 1500"));
                phone.Do("type 2 5678");
                Assert.Contains("row \"Alpha | 12345678", phone.Do("wait 1500"));

                Assert.Contains("== Edit project ==", phone.Do("act 3 Edit"));
                phone.Do("type 2 Beta");
                // Leaving the edit page with back drops the typed name, shows an alert and keeps
                // Alpha.
                string left = phone.Do("back");
                Assert.Contains("\"Your changes were discarded.\"", left);
                Assert.Contains("row \"Alpha |", left);
                phone.Do("tap OK");
                phone.Do("act 3 Edit");
                // The edit page keeps the project's Version 1.
                Assert.Contains("label \"Version 1\"", phone.Do("type 2 Beta"));
                Assert.Contains("row \"Beta | 12345678", phone.Do("tap Save"));

                Assert.Contains("== Beta ==", phone.Do("tap Beta"));
                phone.Do("back");
                // Delete asks first: Cancel keeps the row, while OK removes it and leaves no rows.
                Assert.Contains("dialog \"Delete project\"", phone.Do("act 3 Delete"));
                Assert.Contains("row \"Beta |", phone.Do("tap Cancel"));
                phone.Do("act 3 Delete");
                string deleted = phone.Do("tap OK");
                Assert.DoesNotContain("row ", deleted);
                Assert.Contains("label \"Entries: 0\"", deleted);
                phone.Quit();
            }
        }

        /// <summary>Taps Email and returns the file the share sheet was given.</summary>
        static string Export(Phone phone, string extension)
        {
            // Both screens are joined because the share line may print on either; the regex
            // captures the file path, which must end in the given extension.
            string shown = phone.Do("tap Email") + phone.Do("wait");
            Match share = Regex.Match(shown, @"\[share\] IntegralScan Project \w+: (\S+\." + extension + ")");
            Assert.True(share.Success, shown);
            return File.ReadAllText(share.Groups[1].Value);
        }

        [Fact]
        public void Export_Version1SharesTheCsvTextAndVersion2TheXmlOrSaysThereIsNoContent()
        {
            using (var phone = new Phone(Phone.NewData(), null, "OnlineMode=0"))
            {
                phone.Do("tap Allow");
                phone.Do("tap New");
                phone.Do("type 2 One");
                phone.Do("type 3 111");
                phone.Do("tap Change version");
                phone.Do("tap Version 1");
                phone.Do("tap Save");
                phone.Do("tap One");
                // A Version 1 project with no elements has nothing to export: an alert is shown
                // and nothing is shared.
                string empty = phone.Do("tap Email") + phone.Do("wait");
                Assert.Contains("dialog \"No content\" \"There is nothing to export.\"", empty);
                Assert.DoesNotContain("[share]", empty);
                phone.Do("tap OK");

                phone.Do("tap New");
                phone.Do("type 4 SER1");
                phone.Do("tap Save");
                phone.Do("type 7 1");
                phone.Do("type 9 2");
                // The manual element, with the default type MCP 535X, gets detector 1/2 through
                // the page's entries 7 and 9.
                Assert.Contains("row \"Detector 1/2 | MCP 535X | SER1\"", phone.Do("tap 5"));
                // The Version 1 export is one semicolon-separated line: project number, a run of
                // 22 ones, the serial, zone/detector and a timestamp.
                Assert.Matches(@"^111;1{22};;SER1;1/2;;;\d{8}T\d{6};\r?\n$", Export(phone, "txt"));
                phone.Do("back");

                phone.Do("tap New");
                phone.Do("type 2 Two");
                phone.Do("type 3 222");
                phone.Do("tap Save");
                phone.Do("tap Two");
                phone.Do("tap Scan");
                // In the Version 2 project the element is captured by scan, and the label's second
                // field becomes its ArticleNumber.
                phone.Do("scan MCP 535X|4711|x|SN9");
                phone.Do("type 8 3");
                phone.Do("type 10 4");
                phone.Do("tap 6");
                Assert.Contains("row \"Detector 3/4 | MCP 535X | SN9\"", phone.Do("back"));
                // The Version 2 export is XML with one Element carrying serial, article number and
                // type, and a Position whose ElementNumber is the zone and whose IndicatorNumber
                // is the detector.
                XElement element = Assert.Single(XElement.Parse(Export(phone, "xml")).Elements("Element"));
                Assert.Equal("SN9", (string)element.Attribute("SerialNumber"));
                Assert.Equal("4711", (string)element.Attribute("ArticleNumber"));
                Assert.Equal("MCP 535X", (string)element.Attribute("SlaveType"));
                XElement position = element.Elements("Position").Single();
                Assert.Equal("3", (string)position.Attribute("ElementNumber"));
                Assert.Equal("4", (string)position.Attribute("IndicatorNumber"));
                phone.Quit();
            }
        }
    }
}
