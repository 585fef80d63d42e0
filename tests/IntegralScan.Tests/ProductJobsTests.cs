/*
 * Runs the products pages against the PlatformServer process: each test starts a Server and a
 * Phone pointed at its port, and ToProducts answers the permission dialog, signs in and opens
 * Products from the menu. The tests check search hits with their status colours and a scanned
 * article label filling the search. They also check the article page with its picture and a link
 * to its latest article, the documents grouped by type, and a document download written into the
 * phone's data folder.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace IntegralScan.Tests
{
    /// <summary>
    /// Products (BribeRa) against the server stand-in, through the app's screen: signed in as tech, then menu → Products.
    /// </summary>
    public class ProductJobsTests
    {
        static string ToProducts(Phone phone)
        {
            phone.Do("tap Allow");
            // The numbers address screen items by index, so 1 and 2 are the two login entries.
            phone.Do("type 1 tech");
            phone.Do("type 2 loop1234");
            phone.Do("tap Login");
            // After sign-in the menu lists Products, a row the menu does not show on a plain
            // start.
            Assert.Contains("row \"Products\"", phone.Do("menu"));
            string products = phone.Do("tap Products");
            Assert.Contains("== Products ==", products);
            return products;
        }

        /// <summary>Searches OSD and opens the first hit (200100, OSD 200).</summary>
        static string ToFirstOsd(Phone phone)
        {
            ToProducts(phone);
            phone.Do("type 1 OSD");
            // wait 2000 returns the screen after the search has answered; the first hit's row is
            // item 2, since its colour button is item 3.
            Assert.Contains("row \"OSD 200 | 200100 | Optical smoke detector\"", phone.Do("wait 2000"));
            return phone.Do("tap 2");
        }

        [Fact]
        public void SearchListsTheMatchesWithTheirStatusColour()
        {
            using (var server = new Server())
            using (var phone = new Phone(Phone.NewData(), server))
            {
                ToProducts(phone);
                phone.Do("type 1 OSD");
                string found = phone.Do("wait 2000");
                // Each row is followed by an untitled button whose colour follows the article's
                // status, at items 3, 5 and 7.
                Assert.Contains("row \"OSD 200 | 200100 | Optical smoke detector\"\n  [3] button \"\" (Red)", found);
                Assert.Contains("row \"OSD 210 | 200110 | Optical smoke detector with isolator\"\n  [5] button \"\" (Orange)", found);
                Assert.Contains("row \"OSD 220 | 200120 | Optical smoke detector, dual wavelength\"\n  [7] button \"\" (Green)", found);
                // The count label is in German, and an article that does not match, such as MCP
                // 535X, does not show.
                Assert.Contains("label \"3 Artikel gefunden\"", found);
                Assert.DoesNotContain("MCP 535X", found);
                phone.Quit();
            }
        }

        [Fact]
        public void AScannedArticleLabelSearchesItsArticleNumber()
        {
            using (var server = new Server())
            using (var phone = new Phone(Phone.NewData(), server))
            {
                ToProducts(phone);
                Assert.Contains("scanner scanning=on", phone.Do("tap Scannen"));
                // The label's second field, 200110, becomes the search text and finds only OSD
                // 210.
                string found = phone.Do("scan A|200110|OSD 210|1|Supplier|L1");
                Assert.Contains("== Products ==", found);
                Assert.Contains("search \"", found);
                Assert.Contains("\" = \"200110\"", found);
                Assert.Contains("row \"OSD 210 | 200110 | Optical smoke detector with isolator\"", found);
                Assert.Contains("label \"1 Artikel gefunden\"", found);
                phone.Quit();
            }
        }

        [Fact]
        public void AnArticleShowsStatusDescriptionsPictureAndItsLatestArticleWhichOpens()
        {
            using (var server = new Server())
            using (var phone = new Phone(Phone.NewData(), server))
            {
                string article = ToFirstOsd(phone);
                Assert.Contains("== OSD 200 ==", article);
                // The article page opens with the status box and its text: red and discontinued
                // for OSD 200.
                Assert.Contains("[1] box (Red)\n[2] label \"Entfällt / Discontinued\"", article);
                Assert.Contains("label \"Optical smoke detector\"", article);
                Assert.Contains("label \"Loop powered, without isolator\"", article);
                Assert.Contains("image (stream) (loaded)", article);
                // Under Aktuell the page shows the latest article number as a tappable label, item
                // 10, which opens that article.
                Assert.Contains("[9] label \"Aktuell\"\n[10] label \"200120\" (tap)", article);

                string latest = phone.Do("tap 10");
                Assert.Contains("== OSD 220 ==", latest);
                Assert.Contains("[1] box (Green)\n[2] label \"Neuheit / New\"", latest);
                Assert.Contains("label \"Optical smoke detector, dual wavelength\"", latest);
                // Back returns to the article it came from.
                Assert.Contains("== OSD 200 ==", phone.Do("back"));
                phone.Quit();
            }
        }

        [Fact]
        public void DocumentsListsTheArticlesDocumentsGroupedByType()
        {
            using (var server = new Server())
            using (var phone = new Phone(Phone.NewData(), server))
            {
                ToFirstOsd(phone);
                // Starten opens the article's documents, each group label followed by its indented
                // rows.
                string documents = phone.Do("tap Starten");
                Assert.Contains("group \"Datenblatt\"\n  [6] row \"Data sheet OSD 200\"\n" +
                    "[7] group \"Software\"\n  [8] row \"Firmware 2.4 release notes\"\n" +
                    "[9] group \"Bedienungsanleitung / Montageanleitung\"\n  [10] row \"Loop modules manual\"", documents);
                phone.Quit();
            }
        }

        [Fact]
        public void ChoosingADocumentDownloadsItAndOpensTheFile()
        {
            // The data folder is kept in a variable so the downloaded file can be found there
            // afterwards.
            string data = Phone.NewData();
            using (var server = new Server())
            using (var phone = new Phone(data, server))
            {
                ToFirstOsd(phone);
                phone.Do("tap Starten");
                string opened = phone.Do("tap Data sheet OSD 200");
                // Exactly one [open] line must name the file, its full path in the data folder and
                // the PDF media type.
                string line = opened.Split('\n').Single(l => l.StartsWith("[open] "));
                string path = Path.Combine(data, "osd200-datasheet.pdf");
                Assert.Equal("[open] osd200-datasheet.pdf: " + path + " (application/pdf)", line);
                // The saved file must match, byte for byte, the document the server holds.
                Assert.Equal(File.ReadAllBytes(Path.Combine(Phone.Root, "stubs/PlatformServer/Data/Documents/osd200-datasheet.pdf")), File.ReadAllBytes(path));
                phone.Quit();
            }
        }
    }
}
