/*
 * Drives the built app as a child process through Phone, sending one text command at a time and
 * asserting on the screen text printed after each. The first test goes from the start screen,
 * where the permission dialog sits over the login page, through the menu to each menu page, and
 * ends with a clean quit. The second test passes the AppType=1 extra and expects the projects page
 * at once.
 */
using Xunit;

namespace IntegralScan.Tests
{
    /// <summary>
    /// Starts the built app on the phone stand-in with a fresh data folder and checks the screens it prints.
    /// </summary>
    public class AppScreenTests
    {
        [Fact]
        public void IntegralScanStartsWithThePermissionDialogAndTheLoginPageAndOpensEachMenuPage()
        {
            using (var phone = new Phone(Phone.NewData()))
            {
                Assert.Contains("dialog \"Permission\"", phone.Screen);
                Assert.Contains("entry \"User name\"", phone.Screen);
                Assert.Contains("(back)", phone.Screen);

                string allowed = phone.Do("tap Allow");
                Assert.Contains("[permission] android.permission.CAMERA granted", allowed);
                // Once Allow is tapped the dialog is gone, so no line of the new screen opens a
                // dialog.
                Assert.DoesNotContain("dialog ", allowed);

                string menu = phone.Do("menu");
                Assert.Contains("== menu:", menu);
                foreach (string entry in new[] { "Projects", "Info", "Settings" })
                    Assert.Contains("row \"" + entry + "\"", menu);

                Assert.Contains("== Projects ==", phone.Do("tap Projects"));
                phone.Do("menu");
                Assert.Contains("== Info ==", phone.Do("tap Info"));
                phone.Do("menu");
                Assert.Contains("switch", phone.Do("tap Settings"));
                // Quit returns everything the app printed, so its last line must be the close
                // notice.
                Assert.EndsWith("[app] closed\n", phone.Quit());
            }
        }

        [Fact]
        public void ZenriVikScanStartsOnItsProjectsPage()
        {
            using (var phone = new Phone(Phone.NewData(), null, "AppType=1"))
            {
                Assert.Contains("== Projects ==", phone.Screen);
                Assert.Contains("toolbar \"New\"", phone.Screen);
                phone.Quit();
            }
        }
    }
}
