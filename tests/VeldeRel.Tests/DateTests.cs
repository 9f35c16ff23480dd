/*
 * Checks the era date conversions in CM_Date across three forms: one era digit with a two-digit
 * era year and month, the dotted letter form, and plain yyyymm. It covers the first month of each
 * era and the inputs that yield an empty string and a log line.
 */
using System;
using VeldeRel.Common;
using Xunit;

namespace VeldeRel.Tests {
    public class DateTests : TestBase {
        [Fact]
        public void ConvertsEraYearMonths() {
            // The expected value is May 2019 in digit form, one month after the date given.
            Assert.Equal("50105", CM_Date.CM_ToGYYMMByMonth(new DateTime(2019, 4, 30), 1));
            Assert.Equal("50812", CM_Date.CM_StrongAddG("0812"));
            Assert.Equal("43104", CM_Date.CM_StrongAddG("3104"));
            Assert.Equal("R08.12.18 09:05", CM_Date.CM_ToDateTimeString(new DateTime(2026, 12, 18, 9, 5, 0)));
        }

        /// <summary>
        /// Each row is the first month of an era or the month just before one, and each conversion
        /// must invert the other; digits 1 to 5 pair with the letters M, T, S, H and R.
        /// </summary>
        [Theory]
        [InlineData("191206", "14506", "M45.06")]
        [InlineData("191207", "20107", "T01.07")]
        [InlineData("192611", "21511", "T15.11")]
        [InlineData("192612", "30112", "S01.12")]
        [InlineData("198812", "36312", "S63.12")]
        [InlineData("198901", "40101", "H01.01")]
        [InlineData("201904", "43104", "H31.04")]
        [InlineData("201905", "50105", "R01.05")]
        public void ChangesEraAtItsFirstMonth(string sYyyyMm, string sGYM, string sAYM) {
            Assert.Equal(sGYM, CM_Date.CM_ToGYYMM(sYyyyMm));
            Assert.Equal(sYyyyMm, CM_Date.CM_ToYYYYMM(sGYM));
            Assert.Equal(sAYM, CM_Date.CM_ToAYYMM(sGYM));
            Assert.Equal(sGYM, CM_Date.CM_ToGYYMM2(sAYM));
        }

        [Fact]
        public void RejectsWrongEraLetterMonthAndShortInput() {
            Assert.Equal("", CM_Date.CM_ToAYYMM("60812"));
            Assert.Equal("", CM_Date.CM_ToYYYYMM("60812"));
            Assert.Equal("", CM_Date.CM_ToGYYMM2("X08.12"));
            Assert.Equal("", CM_Date.CM_ToGYYMM("202613"));
            Assert.Equal("", CM_Date.CM_ToYYYYMM("50800"));
            Assert.Equal("", CM_Date.CM_ToGYYMM("20261"));
            Assert.Equal("", CM_Date.CM_ToYYYYMM("5081"));
            Assert.Equal("", CM_Date.CM_ToAYYMM("5081"));
            Assert.Equal("", CM_Date.CM_ToGYYMM2("R08.1"));
            string sLog = LogText();
            Assert.Contains("元号が変換ができませんでした(60812)", sLog);
            Assert.Contains("月文字列に変換ができませんでした(202613)", sLog);
            Assert.Contains("インプットが不正です(R08.1)", sLog);
        }
    }
}
