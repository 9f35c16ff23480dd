/*
 * Converts year-month values between Gregorian "yyyyMM" strings and a five-character era form
 * "GYYMM": one era code digit, a two-digit era year and a two-digit month. The base-year fields
 * link the two forms: adding a base year to an era year gives the Gregorian year, and subtracting
 * it does the reverse. CM_ParseGYYMM and CM_ParseYYYYMM split and check raw strings for the public
 * converters. CM_ToAYYMM and CM_ToGYYMM2 switch between the digit code and a letter form such as
 * "R01.05". CM_ToDateTimeString chains the conversions to build a display timestamp from a
 * DateTime.
 */
using System;

namespace VeldeRel.Common
{
    class CM_Date
    {
        /// <summary>
        /// Base years, one per era: era year plus base gives the Gregorian year, so Reiwa 01 is 1 +
        /// 2018 = 2019 and Heisei 31 is 31 + 1988 = 2019.
        /// </summary>
        private static readonly int inG_M  = 1867;
        private static readonly int inG_T  = 1911;
        private static readonly int inG_S  = 1925;
        private static readonly int inG_H  = 1988;
        private static readonly int inG_R  = 2018;
        /// <summary>
        /// One-character era codes, numbered in era order. Only the first character of each is
        /// compared, and it leads every GYYMM string.
        /// </summary>
        public static readonly string GM1 = "1";
        public static readonly string GT2 = "2";
        public static readonly string GS3 = "3";
        public static readonly string GH4 = "4";
        public static readonly string GR5 = "5";

        /// <summary>
        /// 年月を西暦年月に変更する
        /// </summary>
        /// <param name="sGYM">年月(元号)</param>
        /// <returns>年月(西暦年月)</returns>
        public static string CM_ToYYYYMM(string sGYM)
        {
            int nYyyy, nMm;
            // A GYYMM value with a bad era code, year or month makes this return "" rather than
            // throw. For example, "50105" parses to 2019 and 5 and comes back as "201905".
            if (!CM_ParseGYYMM(sGYM, out nYyyy, out nMm))
            {
                return "";
            }
            return string.Format("{0:0000}{1:00}", nYyyy, nMm);
        }

        /// <summary>
        ///  年月を元号年月に変更する
        /// </summary>
        /// <param name="sYyyyMm">年月(西暦年月)</param>
        /// <returns>年月(元号)</returns>
        public static string CM_ToGYYMM(string sYyyyMm)
        {
            int nYyyy, nMm;
            // A bad or short input gives "" here. A null argument is not checked, so reading its
            // Length throws.
            if (!CM_ParseYYYYMM(sYyyyMm, out nYyyy, out nMm))
            {
                return "";
            }
            string sG;
            int nGYyyy;
            // The first matching branch sets the era, so each test only has to bound the era's
            // end. 1912 with a month up to 6 stays Meiji, so 191206 gives "14506" and 191207 gives
            // "20107". The Showa test compares the month with 0, which no parsed month passes, so
            // every month of 1989 falls through to Heisei. 2019 months 1 to 4 stay Heisei (201904
            // gives "43104"), and 201905 reaches the last branch and gives "50105".
            if (nYyyy <= (inG_T) || (nYyyy == (inG_T + 1) && nMm <= 6))
            {
                sG = GM1;
                nGYyyy = nYyyy - inG_M;
            }
            else if (nYyyy <= (inG_S) || (nYyyy == (inG_S + 1) && nMm <= 11))
            {
                sG = GT2;
                nGYyyy = nYyyy - inG_T;
            }
            else if (nYyyy <= (inG_H) || (nYyyy == (inG_H + 1) && nMm <= 0))
            {
                sG = GS3;
                nGYyyy = nYyyy - inG_S;
            }
            else if (nYyyy <= (inG_R) || (nYyyy == (inG_R + 1) && nMm <= 4))
            {
                sG = GH4;
                nGYyyy = nYyyy - inG_H;
            }
            else 
            {
                sG = GR5;
                nGYyyy = nYyyy - inG_R;
            }
            // The era year is zero-padded to two digits; a value of 100 or more prints three
            // digits and makes the result longer.
            return string.Format("{0}{1:00}{2:00}", sG, nGYyyy, nMm);
        }

        /// <summary>
        /// 年月を元号年月に変更する
        /// </summary>
        /// <param name="sGYM">年月(元号)</param>
        /// <returns>年月(元号・年.月)</returns>
        public static string CM_ToAYYMM(string sGYM)
        {
            // The input must be at least five characters (code, two-digit year, two-digit month);
            // characters past the fifth are ignored.
            if (sGYM.Length < 5)
            {
                Program.Log.LG_WriteLine(LogLevel.Warning, string.Format("インプットが不正です({0})", sGYM));
                return "";
            }
            string sG;
            if (sGYM[0].Equals(GM1[0]))
            {
                sG = "M";
            }
            else if (sGYM[0].Equals(GT2[0]))
            {
                sG = "T";
            }
            else if (sGYM[0].Equals(GS3[0]))
            {
                sG = "S";
            }
            else if (sGYM[0].Equals(GH4[0]))
            {
                sG = "H";
            }
            else if (sGYM[0].Equals(GR5[0]))
            {
                sG = "R";
            }
            else
            {
                Program.Log.LG_WriteLine(LogLevel.Error, string.Format("元号が変換ができませんでした({0})", sGYM));
                return "";
            }
            // Both arguments are substrings, and the "00" format does not apply to strings, so the
            // digits are copied as they are: "50105" becomes "R01.05".
            return sG + string.Format("{0:00}.{1:00}", sGYM.Substring(1, 2), sGYM.Substring(3, 2));
        }


        /// <summary>
        /// 年月を元号"YYMM"形式に変更する
        /// </summary>
        /// <param name="sYyMm">年月("YYMM"形式)</param>
        /// <returns>年月(元号年月)</returns>
        public static string CM_ToGYYMM2(string sYyMm)
        {
            // Reads the letter layout made by CM_ToAYYMM, which needs at least six characters, and
            // turns it back into the digit-code form.
            if (sYyMm.Length < 6)
            {
                Program.Log.LG_WriteLine(LogLevel.Warning, string.Format("インプットが不正です({0})", sYyMm));
                return "";
            }
            string sG;
            if (sYyMm[0].Equals('M'))
            {
                sG = GM1;
            }
            else if (sYyMm[0].Equals('T'))
            {
                sG = GT2;
            }
            else if (sYyMm[0].Equals('S'))
            {
                sG = GS3;
            }
            else if (sYyMm[0].Equals('H'))
            {
                sG = GH4;
            }
            else if (sYyMm[0].Equals('R'))
            {
                sG = GR5;
            }
            else
            {
                Program.Log.LG_WriteLine(LogLevel.Error, string.Format("元号が変換ができませんでした({0})", sYyMm));
                return "";
            }
            // Index 3 (the separator in "R01.05") is skipped; the year comes from indexes 1-2 and
            // the month from 4-5, so "R01.05" gives "50105".
            return sG + string.Format("{0:00}{1:00}", sYyMm.Substring(1, 2), sYyMm.Substring(4, 2));

        }

        /// <summary>
        /// 西暦年月数字を年月に変換する
        /// </summary>
        /// <param name="sYyyyMm"></param>
        /// <param name="nYyyy"></param>
        /// <param name="nMm"></param>
        /// <returns>true変換成功</returns>
        private static bool CM_ParseYYYYMM(string sYyyyMm, out int nYyyy, out int nMm)
        {
            nYyyy = 0;
            nMm = 0;
            // A short input returns false without logging. The failure cases further down each
            // write an error line.
            if (sYyyyMm.Length < 6)
            {
                return false;
            }
            // The year must be four digits at the start; any value from 0 upward is accepted, so
            // "000112" passes with year 0.
            if (!int.TryParse(sYyyyMm.Substring(0, 4), out nYyyy) || nYyyy < 0)
            {
                Program.Log.LG_WriteLine(LogLevel.Error, string.Format("年文字列に変換ができませんでした({0})", sYyyyMm));
                return false;
            }
            // The TryParse result is not checked. A failed parse leaves nMm at 0, which the range
            // check that follows rejects along with 13 and above.
            int.TryParse(sYyyyMm.Substring(4, 2), out nMm);
            if (nMm < 1 || 12 < nMm)
            {
                Program.Log.LG_WriteLine(LogLevel.Error, string.Format("月文字列に変換ができませんでした({0})", sYyyyMm));
                return false;
            }
            return true;
        }

        /// <summary>
        /// 元号年月数字を年月に変換する
        /// </summary>
        /// <param name="sGYM">元号年月数字</param>
        /// <param name="nYyyy">年(西暦)</param>
        /// <param name="nMm">月</param>
        /// <returns>true変換成功</returns>
        private static bool CM_ParseGYYMM(string sGYM, out int nYyyy, out int nMm)
        {
            nYyyy = 0;
            nMm = 0;
            // Short inputs fail silently, as in CM_ParseYYYYMM.
            if (sGYM.Length < 5)
            {
                return false;
            }
            // The year is read before the era code is checked. A two-character slice such as "-1"
            // parses to a negative number, which the sign check rejects.
            if (!int.TryParse(sGYM.Substring(1, 2), out nYyyy) || nYyyy < 0)
            {
                Program.Log.LG_WriteLine(LogLevel.Error, string.Format("年文字列に変換ができませんでした({0})", sGYM));
                return false;
            }
            // The era year is turned into a Gregorian year by adding the base year for the code:
            // "40412" gives 4 + 1988 = 1992.
            if (sGYM[0].Equals(GM1[0]))
            {
                nYyyy = nYyyy + inG_M;
            }
            else if (sGYM[0].Equals(GT2[0]))
            {
                nYyyy = nYyyy + inG_T;
            }
            else if (sGYM[0].Equals(GS3[0]))
            {
                nYyyy = nYyyy + inG_S;
            }
            else if (sGYM[0].Equals(GH4[0]))
            {
                nYyyy = nYyyy + inG_H;
            }
            else if (sGYM[0].Equals(GR5[0]))
            {
                nYyyy = nYyyy + inG_R;
            }
            else
            {
                Program.Log.LG_WriteLine(LogLevel.Error, string.Format("元号が変換ができませんでした({0})", sGYM));
                return false;
            }
            // As in CM_ParseYYYYMM, a month that fails to parse stays 0 and is caught by the range
            // check.
            int.TryParse(sGYM.Substring(3, 2), out nMm);
            if (nMm < 1 || 12 < nMm)
            {
                Program.Log.LG_WriteLine(LogLevel.Error, string.Format("月文字列に変換ができませんでした({0})", sGYM));
                return false;
            }
            return true;
        }

        /// <summary>
        /// 現在日時を取得
        /// </summary>
        /// <returns></returns>
        public static string CM_NowDateTime { get { return CM_ToDateTimeString(DateTime.Now); } }

        /// <summary>
        /// 日時文字列を作成
        /// </summary>
        /// <param name="datetime"></param>
        /// <returns></returns>
        public static string CM_ToDateTimeString(DateTime datetime)
        {
            // Runs DateTime → "yyyyMM" → GYYMM → letter form, then appends day and time. For
            // example, 7 May 2019 13:45 becomes "R01.05.07 13:45".
            string sYM = CM_ToAYYMM(CM_ToGYYMM(datetime.ToString("yyyyMM")));
            return string.Format("{0}.{1:dd HH:mm}", sYM, datetime);
        }
        public static string CM_ToGYYMMByMonth(DateTime datetime, int iMm)
        {
            // The month offset can be negative. From April 2019, +1 gives "201905" and then
            // "50105"; -4 gives "201812" and then "43012".
            DateTime dt = datetime.AddMonths(iMm);
            return CM_ToGYYMM(dt.ToString("yyyyMM"));
        }

        /// <summary>
        /// YYMM形式を入力してGYYMM形式とする
        /// </summary>
        /// <param name="sYyMm">YYMM形式</param>
        /// <returns>GYYMM形式</returns>
        public static string CM_StrongAddG(string sYyMm)
        {
            string sRetMinzen = "";
            // Uses string order on the four-character value: anything strictly between "0104" and
            // "2001" gets the Reiwa code, so "0105" gives "50105". Everything else, including
            // "0104" itself and "2001", gets the Heisei code: "3004" gives "43004".
            if (string.Compare(sYyMm, "0104") > 0 && string.Compare(sYyMm, "2001") < 0)
            {
                // 令和
                sRetMinzen = GR5 + sYyMm;
            }
            else
            {
                // 平成
                sRetMinzen = GH4 + sYyMm;
            }
            return sRetMinzen;
        }
    }
}
