/*
 * Starts the built app through Phone, sometimes with extra start settings such as "OnlineMode=0"
 * or "AppType=1", and checks the screen text it returns. One test reuses a data location across
 * two starts to show that the theme and the settings switches are saved. Another flips preview
 * features by tapping Menu three times. It then compares the generated entries with counts
 * computed from the loaded element-type settings.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ElementCapture.Tools;
using Xunit;

namespace IntegralScan.Tests
{
    /// <summary>
    /// The start, the settings and the preview features, used from the screen of the built app.
    /// </summary>
    public class StartAndSettingsTests
    {
        /// <summary>
        /// Reads the colour from the first heading line that carries a background tag. With no
        /// match it returns "", which is why the theme test checks for an empty value.
        /// </summary>
        static string Background(string screen) => Regex.Match(screen, @"^== .*\[background (#\w+)\]", RegexOptions.Multiline).Groups[1].Value;

        [Fact]
        public void OfflineStartOpensProjectsAndZenriVikScanShowsItsOwnInfoPage()
        {
            // No server is passed; the third argument is a start setting for the app.
            using (var phone = new Phone(Phone.NewData(), null, "OnlineMode=0"))
            {
                Assert.Contains("== Projects ==", phone.Screen);
                Assert.DoesNotContain("entry \"User name\"", phone.Screen);
                phone.Quit();
            }
            using (var phone = new Phone(Phone.NewData(), null, "AppType=1"))
            {
                phone.Do("tap Allow");
                phone.Do("menu");
                string info = phone.Do("tap Info");
                Assert.Contains("== Info ==", info);
                Assert.Contains("ZenriVikScan captures", info);
                Assert.DoesNotContain("IntegralScan captures", info);
                phone.Quit();
            }
        }

        [Fact]
        public void ThemeRecoloursThePagesAndTheSwitchesStayAfterARestart()
        {
            string data = Phone.NewData();
            string light;
            using (var phone = new Phone(data))
            {
                Assert.Contains("entry \"User name\"", phone.Screen);
                phone.Do("tap Allow");
                phone.Do("menu");
                string dark = Background(phone.Do("tap Settings"));
                // Toggling switch 2 recolours the page, so the background before the toggle and
                // after it must differ.
                light = Background(phone.Do("toggle 2"));
                Assert.NotEqual("", dark);
                Assert.NotEqual(dark, light);
                // Switches 5, 8 and 11 are turned on and must still be on after the restart.
                phone.Do("toggle 5");
                phone.Do("toggle 8");
                string settings = phone.Do("toggle 11");
                Assert.Contains("[2] switch off", settings);
                Assert.Contains("[11] switch on", settings);
                phone.Do("back");
                phone.Quit();
            }
            using (var phone = new Phone(data))
            {
                // Use offline: the start opens Projects, in the light colours.
                Assert.Contains("== Projects ==", phone.Screen);
                // The restarted app keeps the light background picked before the restart.
                Assert.Equal(light, Background(phone.Screen));
                phone.Do("menu");
                string settings = phone.Do("tap Settings");
                foreach (string line in new[] { "[2] switch off", "[5] switch on", "[8] switch on", "[11] switch on" })
                    Assert.Contains(line, settings);
                phone.Quit();
            }
        }

        [Fact]
        public async Task ThreeTapsOnTheHeadingFlipPreviewFeaturesAndGenerateFillsTheProject()
        {
            await ElementTypeSettingsHandler.ReadSettingsfile();
            var modules = ElementTypeSettingsHandler.GetAllSettings().ModulList;
            // Counts element types over every position of every list, treating null arrays as
            // empty. For example, lists whose positions hold 2 and 1 element types give 3. The
            // total over all modules is the expected number of entries.
            int Count(ElementCapture.Models.ElementTypeSettings.ModulType m) =>
                (m.PositionLists ?? new ElementCapture.Models.ElementTypeSettings.PositionList[0]).SelectMany(l => l.Positions ?? new ElementCapture.Models.ElementTypeSettings.Position[0]).Sum(p => p.ElementTypes?.Length ?? 0);

            using (var phone = new Phone(Phone.NewData(), null, "OnlineMode=0"))
            {
                phone.Do("tap Allow");
                phone.Do("menu");
                // The three taps in a row on Menu flip preview features, and the screen after the
                // third shows the toast.
                phone.Do("tap Menu");
                phone.Do("tap Menu");
                string on = phone.Do("tap Menu");
                Assert.Contains("[toast] Preview features enabled", on);
                Assert.Contains("== Projects ==", on);

                // A new project named Hall with number 7; the numbers after "type" address the
                // bracketed controls.
                phone.Do("tap New");
                phone.Do("type 2 Hall");
                phone.Do("type 3 7");
                phone.Do("tap Save");
                Assert.Contains("menu-item \"Generate elements\"", phone.Do("tap Hall"));
                phone.Do("tap Generate elements");
                string list = phone.Do("wait");
                Assert.Contains("label \"Entries: " + modules.Sum(Count) + "\"", list);
                foreach (var module in modules)
                    Assert.Equal(Count(module), Regex.Matches(list, @"row "".* \| " + Regex.Escape(module.Id) + @" \| ").Count);

                phone.Do("menu");
                // The same three taps switch preview features off again, and the project menu then
                // lacks Generate elements.
                phone.Do("tap Menu");
                phone.Do("tap Menu");
                string off = phone.Do("tap Menu");
                Assert.Contains("[toast] Preview features disabled", off);
                Assert.Contains("== Projects ==", off);
                Assert.DoesNotContain("Generate elements", phone.Do("tap Hall"));
                phone.Quit();
            }
        }
    }
}
