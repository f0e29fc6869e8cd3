/*
 * Converts between a firmware version string and a date plus build number. Parsing reads a
 * two-digit year after 2000, a three-digit day of year, one separator and a build, and throws
 * ArgumentException on no match or a bad day. The parameterless constructor leaves the date at
 * tick zero and the build at zero.
 */
using System;
using System.Text.RegularExpressions;

namespace Valberio.Equipment.SMD3Api
{
    public class FirmwareVersion
    {
        /// <summary>
        /// The pattern is unanchored, so Match takes the first fitting run anywhere in the input,
        /// and the separator may be any character except a newline.
        /// </summary>
        private const string exp = @"(\d{2})(\d{3})(?:.)(\d+)";

        public DateTime Date { get; private set; }

        public int BuildNumber { get; private set; }

        public FirmwareVersion()
        {
            Date = new DateTime(0L);
            BuildNumber = 0;
        }

        public FirmwareVersion(string s)
        {
            var reg = new Regex(exp);
            Match regMatch = reg.Match(s);
            if (regMatch.Success)
            {
                int year = Convert.ToInt32(regMatch.Groups[1].Value) + 2000;
                int day = Convert.ToInt32(regMatch.Groups[2].Value);
                BuildNumber = Convert.ToInt32(regMatch.Groups[3].Value);

                // Day 366 is taken only in a leap year, and day 000 is rejected.
                if (day < 1 || day > (DateTime.IsLeapYear(year) ? 366 : 365))
                {
                    throw new ArgumentException("Day of year value is not from 001 to the year's length (365, or 366 in a leap year)");
                }

                // Example: "23045.17" gives year 2023 and day 45, which is January 1 plus 44 days,
                // February 14, with build 17.
                Date = new DateTime(year, 1, 1).AddDays(day - 1);
            }
            else
            {
                throw new ArgumentException($"Firmware version does not match regex '{exp}'");
            }
        }

        public override string ToString()
        {
            // Year minus 2000 is zero-padded to two digits, so the result parses back.
            return $"{Date.Year - 2000:D2}{Date.DayOfYear:D3}.{BuildNumber}";
        }
    }
}
