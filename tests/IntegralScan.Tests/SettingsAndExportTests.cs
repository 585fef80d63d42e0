/*
 * Loads the element-type settings and checks two things: how
 * ElementTypeSettingsHandler.AddElementListEntries chooses a module type and a position list for a
 * LoopElementModel, and how ScannerFileGenerator writes captured elements as CSV and XML. Every
 * handler test first reads the settings file and then takes the module list from GetAllSettings,
 * so its lookups run on what was loaded. The expected values come from that list instead of being
 * written into the tests. The export tests build elements with a fixed article number and UTC
 * timestamp, so the generated text can be compared line by line or attribute by attribute.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using ElementCapture.Models;
using ElementCapture.Models.ElementTypeSettings;
using ElementCapture.Tools;
using Xunit;

namespace IntegralScan.Tests
{
    public class ElementTypeSettingsHandlerTests
    {
        /// <summary>
        /// Every module type from the loaded settings. Most expected values are read from here, so
        /// the tests follow the settings file rather than fixed numbers.
        /// </summary>
        readonly ModulType[] modules;
        // A module whose v2 lists offer a function that no v1 list of it has.
        readonly ModulType multi;
        /// <summary>
        /// The first non-V1 list of multi that has more than one position and whose Function
        /// appears in no V1 list of multi. Asking for this function under version 1 can therefore
        /// only fall back.
        /// </summary>
        readonly PositionList v2List;

        public ElementTypeSettingsHandlerTests()
        {
            // Wait blocks until the file is read, because the lookups on the next lines need the
            // loaded settings.
            ElementTypeSettingsHandler.ReadSettingsfile().Wait();
            modules = ElementTypeSettingsHandler.GetAllSettings().ModulList;
            // First throws InvalidOperationException when no module matches. If the settings file
            // lacks such a module, every test in this class fails in the constructor.
            multi = modules.First(m => m.PositionLists.Any(p => p.V1) && m.PositionLists.Any(p => !p.V1 && p.Positions.Length > 1 && !m.PositionLists.Any(q => q.V1 && q.Function == p.Function)));
            // Uses the same predicate as the line above, applied to multi. Requiring more than one
            // position gives the position test an index 1 to keep.
            v2List = multi.PositionLists.First(p => !p.V1 && p.Positions.Length > 1 && !multi.PositionLists.Any(q => q.V1 && q.Function == p.Function));
        }

        /// <summary>
        /// Returns RelPos values in list order. Most assertions compare them with the model's
        /// elements in order, so the order of the added elements matters there.
        /// </summary>
        static int[] RelPositions(PositionList list) => list.Positions.Select(p => p.RelPos).ToArray();

        /// <summary>
        /// The rows expect the MCP 535X module for a type written with separators and other case,
        /// and for a longer type that begins with its name. An unknown type should give the default
        /// module, which a null expectedName stands for.
        /// </summary>
        [Theory]
        [InlineData("mcp-535.X", "MCP 535X")]
        [InlineData("MCP 535X R2", "MCP 535X")]
        [InlineData("ZZ 999", null)]
        public void ModuleType_IsFoundByExactIdThenPrefixThenDefault(string type, string expectedName)
        {
            // Single throws if the settings hold no such module or more than one.
            ModulType expected = modules.Single(m => expectedName == null ? m.Id == "default" : m.Name == expectedName);
            // Guard: if both modules shared a SlaveType, the SlaveType check below would also pass
            // when the lookup wrongly fell back to the default.
            Assert.NotEqual(modules.Single(m => m.Id == "default").SlaveType, modules.Single(m => m.Name == "MCP 535X").SlaveType);

            // Passing false selects the non-V1 lists, which the version test below contrasts with
            // true.
            var model = ElementTypeSettingsHandler.AddElementListEntries(new LoopElementModel { Type = type }, false);

            Assert.Equal(expected.SlaveType, model.SlaveType);
            // The input sets no ModulFunction, so the model should take the function and the
            // positions of the module's first position list.
            Assert.Equal(expected.PositionLists[0].Function, model.ModulFunction);
            Assert.Equal(RelPositions(expected.PositionLists[0]), model.Elements.Select(e => e.RelPos));
        }

        [Fact]
        public void Version1_UsesOnlyTheV1ListsAndFallsBackToTheFirstOfThem()
        {
            // The list that version 1 is expected to fall back to.
            PositionList firstV1 = multi.PositionLists.First(p => p.V1);

            // The same type and function are passed once with true and once with false. Because
            // v2List.Function is in no V1 list, the true call must fall back to firstV1, while the
            // false call keeps the requested function.
            var v1 = ElementTypeSettingsHandler.AddElementListEntries(new LoopElementModel { Type = multi.Name, ModulFunction = v2List.Function }, true);
            var v2 = ElementTypeSettingsHandler.AddElementListEntries(new LoopElementModel { Type = multi.Name, ModulFunction = v2List.Function }, false);

            Assert.Equal(firstV1.Function, v1.ModulFunction);
            Assert.Equal(RelPositions(firstV1), v1.Elements.Select(e => e.RelPos));
            Assert.Equal(v2List.Function, v2.ModulFunction);
            Assert.Equal(RelPositions(v2List), v2.Elements.Select(e => e.RelPos));
        }

        [Fact]
        public void Positions_AreAddedAndDroppedWhileEnteredDataStays()
        {
            // Index 1 exists because v2List was chosen with more than one position.
            int kept = v2List.Positions[1].RelPos;
            var entered = new LoopElementInfoModel { RelPos = kept, ElementType = ElementTypeEnum.Zone, ElementNumber = "7" };
            // Placed at a RelPos the test expects v2List not to contain, so the handler should
            // remove it.
            var stale = new LoopElementInfoModel { RelPos = 42 };
            var model = new LoopElementModel { Type = multi.Name, ModulFunction = v2List.Function };
            model.Elements = new ObservableCollection<LoopElementInfoModel> { entered, stale };

            // The return value is ignored. The assertions read the same model object, so the test
            // expects Elements to be changed in place.
            ElementTypeSettingsHandler.AddElementListEntries(model, false);

            Assert.DoesNotContain(stale, model.Elements);
            // Both sides are sorted first, so only the set of positions is compared, not their
            // order.
            Assert.Equal(RelPositions(v2List).OrderBy(x => x), model.Elements.Select(e => e.RelPos).OrderBy(x => x));
            // Same, not just Equal: the entry the user filled in must be kept as the same object,
            // not replaced by a new one.
            Assert.Same(entered, model.Elements.Single(e => e.RelPos == kept));
            Assert.Equal("7", entered.ElementNumber);
            Assert.Equal(ElementTypeEnum.Zone, entered.ElementType);
            // Each added entry should get the first element type listed for its position.
            foreach (var added in model.Elements.Where(e => e != entered))
                Assert.Equal(v2List.Positions.Single(p => p.RelPos == added.RelPos).ElementTypes[0].Type, added.ElementType);
        }
    }

    public class ScannerFileGeneratorTests
    {
        /// <summary>
        /// Adds one entry per number pair, with RelPos 0, 1, 2… and type Input. The fixed article
        /// number and UTC timestamp make the export text predictable.
        /// </summary>
        static LoopElementModel Element(string serial, string type, params (string no, string sub)[] numbers)
        {
            var element = new LoopElementModel { Serial = serial, Type = type, ArticleNumber = "ART1", Timestamp = new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc) };
            for (int i = 0; i < numbers.Length; i++)
                element.Elements.Add(new LoopElementInfoModel { RelPos = i, ElementType = ElementTypeEnum.Input, ElementNumber = numbers[i].no, SubElementNumber = numbers[i].sub });
            return element;
        }

        [Fact]
        public void Csv_OneLinePerNumberedElementPaddedToFiftyFiveCharacters()
        {
            string longSerial = new string('S', 40);
            // S1 has one entry without numbers and two with numbers. S2 has only an entry without
            // numbers. The long serial has only a sub number.
            var list = new ObservableCollection<LoopElementModel>
            {
                Element("S1", "T", ("", ""), ("12", "3"), ("5", "")),
                Element("S2", "T", ("", "")),
                Element(longSerial, "T", ("", "7")),
            };

            // The project number contains ';' and '"'. The expected lines show both replaced by
            // '-'.
            string csv = new ScannerFileGenerator().GenerateScannerFileContent(list, new ProjectModel { Number = "P;1\"2" });

            // Three pieces with an empty last one mean two lines, each ending in a newline. S2,
            // which has no numbered entry, gives no line, and S1 writes only its first numbered
            // entry, as "12/3".
            string[] lines = csv.Split(Environment.NewLine);
            Assert.Equal(3, lines.Length);
            Assert.Equal("", lines[2]);
            // The second field is padded with '1's so the line reaches 55 characters. The other
            // fields take 6 + 32 = 38 characters here, so 17 '1's are added. The timestamp is
            // written compactly, with a T between the date and the time.
            Assert.Equal("P-1-2;" + new string('1', 17) + ";ART1;S1;12/3;;;20240102T030405;", lines[0]);
            Assert.Equal(55, lines[0].Length);
            // This line is already 75 characters long without padding, so the second field keeps a
            // single '1' and the line is not cut.
            Assert.Equal("P-1-2;1;ART1;" + longSerial + ";/7;;;20240102T030405;", lines[1]);
        }

        [Fact]
        public async Task Xml_ExportsElementsWithPositionsAndConfiguredSlaveType()
        {
            await ElementTypeSettingsHandler.ReadSettingsfile();
            ModulType mcp = ElementTypeSettingsHandler.GetAllSettings().ModulList.Single(m => m.Name == "MCP 535X");
            var known = Element("S1", "MCP 535X", ("12", "3"));
            known.ModulFunction = ModulFunctionEnum.PowerSupply;
            var unknown = Element("S2", "ZZ 999");
            unknown.ModulFunction = ModulFunctionEnum.FireDamper;
            unknown.SlaveType = 5;

            string xml = new ScannerFileGenerator().GenerateScannerFileXML(new ObservableCollection<LoopElementModel> { known, unknown });

            XElement root = XElement.Parse(xml);
            Assert.Equal("SlaveElements", root.Name.LocalName);
            XElement[] elements = root.Elements("Element").ToArray();
            Assert.Equal(2, elements.Length);
            Assert.Equal("S1", (string)elements[0].Attribute("SerialNumber"));
            Assert.Equal("MCP 535X", (string)elements[0].Attribute("SlaveType"));
            Assert.Equal(mcp.SlaveType, (int)elements[0].Attribute("SlaveTypeId"));
            // known.ModulFunction was set to PowerSupply, yet the expected Function is the one
            // from the module's first position list. Once the type is found, the configured values
            // are used.
            Assert.Equal(mcp.PositionLists[0].Function.ToString(), (string)elements[0].Attribute("Function"));
            Assert.Equal("ART1", (string)elements[0].Attribute("ArticleNumber"));
            // The attribute is parsed back and converted to UTC, so the same instant matches
            // however the time zone was written.
            Assert.Equal(known.Timestamp, ((DateTime)elements[0].Attribute("Time")).ToUniversalTime());
            // Assert.Single returns the only Position; known was built with a single numbered
            // entry.
            XElement position = Assert.Single(elements[0].Elements("Position"));
            Assert.Equal("0", (string)position.Attribute("relPos"));
            Assert.Equal("Input", (string)position.Attribute("Function"));
            Assert.Equal("12", (string)position.Attribute("ElementNumber"));
            Assert.Equal("3", (string)position.Attribute("IndicatorNumber"));
            // No default fallback on export: an unknown type keeps its own values.
            Assert.Equal("5", (string)elements[1].Attribute("SlaveTypeId"));
            Assert.Equal("FireDamper", (string)elements[1].Attribute("Function"));
            // unknown was built without number pairs, so it has no Position elements.
            Assert.Empty(elements[1].Elements("Position"));
        }
    }
}
