/*
 * Runs unit tests on Helper, DataValidator, the lookup of module types by name, and the two
 * BarcodeChecker classes, without starting the app or a server. Most cases come from InlineData
 * rows, each giving an input and its expected result.
 */
using System;
using ElementCapture.Tools;
using Xunit;
using Res = ElementCapture.Properties.Resources;

namespace IntegralScan.Tests
{
    public class HelperTests
    {
        /// <summary>
        /// One slash splits the value into number and sub number. No slash leaves the sub number
        /// empty. Two slashes or null give two empty strings.
        /// </summary>
        [Theory]
        [InlineData("12/3", "12", "3")]
        [InlineData("12", "12", "")]
        [InlineData("1/2/3", "", "")]
        [InlineData(null, "", "")]
        public void ReformatElementNumber_SplitsNumberAndSubNumber(string input, string number, string subNumber)
        {
            Helper.ReformatElementNumber(input, out string n, out string s);

            Assert.Equal(number, n);
            Assert.Equal(subNumber, s);
        }

        [Theory]
        [InlineData("", "", "")]
        [InlineData("", "3", " /3")]
        [InlineData("12", "", " 12")]
        [InlineData("12", "3", " 12/3")]
        public void FormatElement_PutsNumbersAfterTheTypeLabel(string number, string subNumber, string suffix)
        {
            // The label comes from the resources. The expected text adds a space, then the number,
            // a slash and the sub number: ("12", "3") gives label + " 12/3", and two empty values
            // give the label alone.
            string label = Res.ResourceManager.GetString("ElementType_Detector");

            Assert.False(string.IsNullOrEmpty(label));
            Assert.Equal(label + suffix, Helper.FormatElement("Detector", number, subNumber));
        }

        /// <summary>
        /// The first row strips every listed separator and expects true. In the second, the space
        /// is kept and the method returns false, since nothing was removed.
        /// </summary>
        [Theory]
        [InlineData("A.B/C\\D:E;F,G-H{I}J[K]L_M", true, "ABCDEFGHIJKLM")]
        [InlineData("ABC 12", false, "ABC 12")]
        public void RemoveSpecialChars_StripsSeparatorsAndTellsWhether(string data, bool removed, string expected)
        {
            Assert.Equal(removed, Helper.RemoveSpecialChars(data, out string value));
            Assert.Equal(expected, value);
        }
    }

    public class DataValidatorTests
    {
        /// <summary>
        /// With the sub-element bounds, the rows expect 1 and 63 to pass and 0, 64 and -1 to fail.
        /// An empty value passes only when emptyIsValid is true.
        /// </summary>
        [Theory]
        [InlineData("", true, true)]
        [InlineData("", false, false)]
        [InlineData("1", false, true)]
        [InlineData("63", false, true)]
        [InlineData("0", false, false)]
        [InlineData("64", false, false)]
        [InlineData("-1", false, false)]
        public void ValidNumber_AcceptsOnlyUnsignedNumbersWithinInclusiveBounds(string number, bool emptyIsValid, bool valid)
        {
            Assert.Equal(valid, DataValidator.ValidNumber(number, DataValidator.MIN_SUBELEMENTNOVALUE, DataValidator.MAX_SUBELEMENTNOVALUE, emptyIsValid));
        }

        [Fact]
        public void ValidNumber_RejectsTextBeyondSixteenBits()
        {
            // "65536" fails even with int.MaxValue as the upper bound, so the limit comes from
            // parsing, not from the bounds.
            Assert.False(DataValidator.ValidNumber("65536", 0, int.MaxValue, false));
        }

        [Fact]
        public void ProjectFields_NeedTextAndANumberOfAtMostFifteenCharacters()
        {
            Assert.False(DataValidator.IsProjectNameValid(""));
            Assert.True(DataValidator.IsProjectNameValid("Site A"));
            Assert.False(DataValidator.IsProjectNumberValid(null));
            Assert.True(DataValidator.IsProjectNumberValid(new string('9', 15)));
            Assert.False(DataValidator.IsProjectNumberValid(new string('9', 16)));
        }
    }

    public class ElementTypeSettingsLookupTests
    {
        [Fact]
        public void ModuleTypeByName_PassesOverATypeWithoutName()
        {
            ElementTypeSettingsHandler.ReadSettingsfile().Wait();
            // Sets the default module's Name to null in the loaded settings, so the name lookup
            // must step over a module that has no name.
            Array.Find(ElementTypeSettingsHandler.GetAllSettings().ModulList, m => m.Id == "default").Name = null;

            // The name is matched without regard to case. An unknown name gives null: this lookup
            // has no default fallback.
            Assert.Equal("mcp535x", ElementTypeSettingsHandler.GetModulTypeSettingByName("mcp 535x").Id);
            Assert.Null(ElementTypeSettingsHandler.GetModulTypeSettingByName("ZZ 999"));
        }
    }

    public class BarcodeCheckerTests
    {
        [Fact]
        public void ElementCapture_ReadsTypeArticleAndSerialFromFieldsZeroOneAndThree()
        {
            DateTime before = DateTime.UtcNow;

            // Fields are separated by '|'. Fields 0, 1 and 3 are read, and fields 2 and 4 are
            // ignored.
            var element = new BarcodeChecker().GetData("MCP 535X|805590|ignored|SN0042|extra");

            Assert.Equal("MCP 535X", element.Type);
            Assert.Equal("805590", element.ArticleNumber);
            Assert.Equal("SN0042", element.Serial);
            // The timestamp is taken in UTC when the code is read.
            Assert.InRange(element.Timestamp, before, DateTime.UtcNow);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("MCP 535X|805590|ignored")]
        public void ElementCapture_RejectsEmptyOrShortCodes(string barcode)
        {
            Assert.Null(new BarcodeChecker().GetData(barcode));
        }

        [Fact]
        public void BribeRa_ReturnsFieldOneOfASixFieldCode()
        {
            // Here the second field, index 1, is the article number, out of six fields.
            Assert.Equal("805590", new BribeRa.Tools.BarcodeChecker().GetArticleNumber("X|805590|Name|3|Supplier|Loc"));
        }

        [Theory]
        [InlineData(null)]
        [InlineData("X|805590|Name|3|Supplier")]
        public void BribeRa_RejectsEmptyOrShortCodes(string barcode)
        {
            Assert.Null(new BribeRa.Tools.BarcodeChecker().GetArticleNumber(barcode));
        }
    }
}
