/*
 * Static checks for form input: project name and number rules, and range checks on numeric text
 * against the element and sub-element limits declared here.
 */
using System;

namespace ElementCapture.Tools
{
    public static class DataValidator
    {
        private const int MAX_PROJECTNOLENGTH = 15;

        public const int MIN_SUBELEMENTNOVALUE = 1;
        public const int MAX_SUBELEMENTNOVALUE = 63;
        public const int MIN_ELEMENTNOVALUE = 1;
        public const int MAX_ELEMENTNOVALUE = 65534;

        public static bool IsProjectNameValid(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;

            return true;
        }
        public static bool IsProjectNumberValid(string number)
        {
            if (string.IsNullOrEmpty(number))
                return false;

            // Project numbers can be at most 15 characters, so a 16-character number is rejected.
            if (number.Length > MAX_PROJECTNOLENGTH)
                return false;

            return true;
        }

        /// <summary>
        /// Empty or null text returns the caller's emptyIsValid choice. Any other text must parse
        /// as an unsigned 16-bit value inside [minValue, maxValue], bounds included.
        /// </summary>
        public static bool ValidNumber(string number, int minValue, int maxValue, bool emptyIsValid)
        {
            if (string.IsNullOrEmpty(number))
                return emptyIsValid;

            UInt16 numberI;
            // Parsing as UInt16 rejects negatives and anything above 65535 before the range test.
            // For example, "70000" fails here, while "0" parses but fails the minimum of 1.
            if (!UInt16.TryParse(number, out numberI))
                return false;

            if (numberI >= minValue && numberI <= maxValue)
                return true;
            else
                return false;
        }
    }
}
