/*
 * Reads billing data from a PostgreSQL database through Npgsql and writes it as comma-separated
 * lines in Shift_JIS, always appending to the same output file. The expected order on one instance
 * is DL_GetIR for the "IR" header line, then DL_GetRE for the detail lines, then DL_GetGO for the
 * "GO" trailer. DL_GetRE leaves the record count and point total in the two public fields, and
 * DL_GetGO writes those into the trailer, so calling GO before RE gives empty totals. Each query
 * opens its own connection from the application settings. Query errors are shown in a message box,
 * and the method returns false instead of throwing.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Npgsql;
using NpgsqlTypes;	//NpgsqlDbType
using VeldeRel.Common;

namespace VeldeRel.DataList
{
    class DL_OrcaData
    {
        /// <summary>
        /// Set only when DL_GetRE finishes its reader loop. They stay "" (or keep older values) if
        /// that method fails first.
        /// </summary>
        public string sTotalcnt = "";
        public string sTotalten = "";

        /// <summary>
        /// ORCA-DB接続テスト
        /// </summary>
        /// <param name="OrcaDbSvr">DBサーバ</param>
        /// <param name="OrcaDbUser">DBユーザ</param>
        /// <param name="OrcaDbPass">DBパスワード</param>
        /// <param name="OrcaDbName">DBデータベース名</param>
        /// <returns></returns>
        public bool OrcaConnectTest(string OrcaDbSvr, string OrcaDbUser, string OrcaDbPass, string OrcaDbName)
        {
            Program.Log.LG_Log("OrcaConnectTest()" + OrcaDbSvr + "," + OrcaDbUser + "," + OrcaDbName);

            // Any empty argument returns false without trying to connect. A null argument throws
            // on Equals instead.
            if (OrcaDbSvr.Equals(string.Empty) || OrcaDbUser.Equals(string.Empty)
                 || OrcaDbPass.Equals(string.Empty) || OrcaDbName.Equals(string.Empty))
            {
                return false;
            }
            bool bRtn = false;
            // The connection string is built by plain concatenation; the log line above leaves out
            // the password. Open errors are caught and logged, giving false.
            using (NpgsqlConnection con = new NpgsqlConnection("host=" + OrcaDbSvr + ";username=" + OrcaDbUser + ";password=" + OrcaDbPass + ";database=" + OrcaDbName))
            {
                try
                {
                    con.Open();
                    if (con.State == ConnectionState.Open)
                    {
                        bRtn = true;
                    }
                    con.Close();
                }
                catch (Exception ex)
                {
                    Program.Log.LG_Log("OrcaConnectTest()" + ex.ToString());
                    bRtn = false;
                }
            }
            return bRtn;
        }

        /// <summary>
        /// ORCAからIR情報を取得
        /// </summary>
        /// <param name="sFilePath">出力ファイル</param>
        /// <param name="sSryym">処理年月</param>
        /// <param name="sTeisyutusaki">提出先</param>
        /// <returns></returns>
        public bool DL_GetIR(string sFilePath, String sSryym, String sTeisyutusaki, out string sCstmId)
        {
            Program.Log.LG_Log("DL_GetIR()" + sFilePath + "," + sSryym + "," + sTeisyutusaki);
            string recedata = "";
            bool bRtn = false;
            sCstmId = "";

            using (var conn = new NpgsqlConnection("host=" + Properties.Settings.Default.OrcaDbSvr + ";username=" + Properties.Settings.Default.OrcaDbUser + ";password=" + Properties.Settings.Default.OrcaDbPass + ";database=" + Properties.Settings.Default.OrcaDbName))
            {
                try
                {
                    conn.Open();
                    using (var cmd = new NpgsqlCommand())
                    {
                        cmd.Connection = conn;

                        // The start and end dates are cut to their first six characters and
                        // compared as strings with the processing month. This picks rows valid for
                        // that month, so sSryym must be in "yyyyMM" form.
                        cmd.CommandText = " SELECT A.kanricd, A.kanritbl, A.kbncd " +
                                " FROM TBL_SYSKANRI A WHERE A.kanricd >='1001' " +
                                "   AND A.kanricd <='1002' " +
                                "   AND @sryym BETWEEN SUBSTRING(A.styukymd,1,6) AND SUBSTRING(A.edyukymd,1,6) ORDER BY A.kanricd ";
                        cmd.Parameters.AddWithValue("@sryym", sSryym);

                        Program.Log.LG_Log("DL_GetIR()" + cmd.CommandText);

                        using (var reader = cmd.ExecuteReader())
                        {
                            int iCnt = 0;

                            int iColmax = 10;
                            String[] sCol = new string[iColmax];
                            while (reader.Read())
                            {
                                iCnt++;
                                // The 1001 row supplies the header fields. If it appears more than
                                // once, the last row read wins.
                                if (reader["kanricd"].ToString().Equals("1001"))
                                {
                                    sCol[0] = "IR";
                                    sCol[1] = sTeisyutusaki;
                                    // kanritbl is sliced at fixed positions: 2 characters, 1
                                    // character, 7 characters, then 60 characters from offset 35.
                                    // It must be at least 95 characters long, or Substring throws
                                    // and the catch shows it.
                                    sCol[2] = reader["kanritbl"].ToString().Substring(0, 2); //市町村
                                    sCol[3] = reader["kanritbl"].ToString().Substring(2, 1); //高齢者
                                    sCol[4] = reader["kanritbl"].ToString().Substring(3, 7); //市保番 
                                    sCol[5] = "";
                                    sCol[6] = reader["kanritbl"].ToString().Substring(35, 60).TrimEnd(); //保険者名
                                    // The output month is one month after the processing month:
                                    // "201903" gives "201904" and "201912" gives "202001".
                                    sCol[7] = DateTime.ParseExact(sSryym, "yyyyMM", null).AddMonths(1).ToString("yyyyMM"); //請求年月
                                    sCol[8] = "00";
                                }
                                if (reader["kanricd"].ToString().Equals("1002"))
                                {
                                                                           
                                    // The 1002 row only affects the tenth field, which is always
                                    // written blank.
                                    sCol[9] = ""; //連携番号はブランクで取り込む
                                }
                            }

                            // If only a 1002 row matched, fields 0-8 are still null and are joined
                            // as empty text.
                            if (iCnt > 0)
                            {
                                // The id joins the three sliced pieces, 2 + 1 + 7 = 10 characters.
                                sCstmId = sCol[2] + sCol[3] + sCol[4];

                                for (int i = 0; i < iColmax; i++)
                                {
                                    if (i > 0) { recedata += ","; }
                                    recedata += sCol[i];
                                }
                                // The header is written with no line ending; DL_GetRE writes a
                                // CRLF before its first detail line.
                                File.AppendAllText(sFilePath, recedata, Encoding.GetEncoding("Shift_JIS"));
                                bRtn = true;
                            }
                        }
                    }
                    conn.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                }
            }
            return bRtn;
        }

        /// <summary>
        /// ORCAからIR情報を一括取得
        /// </summary>
        public void DL_GetAllIR()
        {
            Program.Log.LG_Log("DL_GetAllIR()");

            using (var conn = new NpgsqlConnection(
                 "host=" + Properties.Settings.Default.OrcaDbSvr
                + ";username=" + Properties.Settings.Default.OrcaDbUser
                + ";password=" + Properties.Settings.Default.OrcaDbPass
                + ";database=" + Properties.Settings.Default.OrcaDbName))
            {
                try
                {

                    conn.Open();
                    using (var cmd = new NpgsqlCommand())
                    {
                        cmd.Connection = conn;

                        // Diagnostic only: logs every 1001-1002 row with its date range, with no
                        // month filter, and returns nothing.
                        cmd.CommandText =
                            " SELECT A.kanricd, A.kanritbl, A.kbncd, A.styukymd, A.edyukymd " +
                            " FROM TBL_SYSKANRI A WHERE A.kanricd >='1001' " +
                            " AND A.kanricd <='1002' ";
                        Program.Log.LG_Log("DL_GetAllIR()" + cmd.CommandText);

                        using (var reader = cmd.ExecuteReader())
                        {
                            int iCnt = 0;
                            while (reader.Read())
                            {
                                iCnt++;
                                string sRec = "";
                                sRec = sRec + reader["kanricd"].ToString() + ",";
                                sRec = sRec + reader["kanritbl"].ToString() + ",";
                                sRec = sRec + reader["kbncd"].ToString() + ",";
                                sRec = sRec + reader["styukymd"].ToString() + ",";
                                sRec = sRec + reader["edyukymd"].ToString();
                                Program.Log.LG_Log("DL_GetAllIR() : " + sRec);
                            }
                        }
                    }
                    conn.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                }
            }
        }

        /// <summary>
        /// ORCAからRE情報を取得
        /// </summary>
        /// <param name="sFilePath">出力ファイル</param>
        /// <param name="sSryym">処理年月</param>
        /// <param name="sTeisyutusaki">提出先</param>
        /// <returns></returns>
        public bool DL_GetRE(string sFilePath, String sSryym, String sTeisyutusaki)
        {
            Program.Log.LG_Log("DL_GetRE()" + sFilePath + "," + sSryym + "," + sTeisyutusaki);
            bool bRtn = false;

            using (var conn = new NpgsqlConnection("host=" + Properties.Settings.Default.OrcaDbSvr + ";username=" + Properties.Settings.Default.OrcaDbUser + ";password=" + Properties.Settings.Default.OrcaDbPass + ";database=" + Properties.Settings.Default.OrcaDbName))
            {
                try
                {
                    conn.Open();
                    using (var cmd = new NpgsqlCommand())
                    {
                        cmd.Connection = conn;

                        // The join on ptid links patient, record and patient-number rows, and only
                        // records for the given month and destination are kept. The ORDER BY fixes
                        // the output order, and the running RE count follows that order.
                        cmd.CommandText =
                            " SELECT C.ptnum" +
                            "        ,A.birthday" +
                            "        ,A.name" +
                            "        ,A.kananame" +
                            "        ,B.sryym" +
                            "        ,B.nyugaikbn" +
                            "        ,B.ptid" +
                            "        ,B.receka" +
                            "        ,B.teisyutusaki" +
                            "        ,B.recesyubetu" +
                            "        ,B.hknjanum" +
                            "        ,B.hojokbn_key" +
                            "        ,B.tekstymd" +
                            "        ,B.reckbn" +
                            "        ,B.rennum" +
                            "        ,B.creymd" +
                            "        ,B.totalten" +
                            "        ,B.creymd" +
                            "        ,B.recedata" +
                            "        ,B.sjkbn " +
                            "   FROM TBL_PTINF A, TBL_RECEDEN B, TBL_PTNUM C" +
                            "   WHERE A.ptid  = B.ptid" +
                            "   AND A.ptid  = C.ptid " +
                            "   AND B.sryym = @sryym" +
                            "   AND B.teisyutusaki = @teisyutusaki " +
                            "   ORDER BY B.nyugaikbn desc,C.ptnum,B.recesyubetu,B.hknjanum,B.hojokbn_key,B.rennum ";
                        cmd.Parameters.Add(new NpgsqlParameter("sryym", NpgsqlDbType.Unknown) { Value = sSryym });
                        cmd.Parameters.Add(new NpgsqlParameter("teisyutusaki", NpgsqlDbType.Unknown) { Value = sTeisyutusaki });
                        Program.Log.LG_Log("DL_GetRE()" + cmd.CommandText);

                        using (var reader = cmd.ExecuteReader())
                        {
                            int iDataCnt = 0;
                            int cTotalCnt = 0;
                            int cTotalTen = 0;

                            while (reader.Read())
                            {
                                iDataCnt++;
                                // The first row adds a line break so that the first detail line
                                // starts below the header, which has no line ending.
                                if (iDataCnt == 1)
                                {
                                    File.AppendAllText(sFilePath, "\r\n", Encoding.GetEncoding("Shift_JIS"));
                                }

                                //ReceデータからＣＲ行を削除
                                string sRecedata = reader["recedata"].ToString().Replace("\r", string.Empty);
                                // CR characters are removed so that the data does not add extra
                                // line breaks; each written line then ends with the CRLF added
                                // below.
                                string[] sSplData = sRecedata.Split(',');

                                //データ列数が足りていなかったらSKIP
                                if (sSplData.Length < 2 || sSplData[0].Length != 2)
                                {
                                    Program.Log.LG_Log("DL_GetRE() : SKIP Data record = " + sSplData.Length + "," + sRecedata);
                                }
                                else //sSplData[0] = "RE" で開始するデータの場合
                                {
                                    // Only RE records are counted and summed. For the third RE
                                    // row, the second field is replaced with the running count, so
                                    // "RE,0,..." is written as "RE,3,...". Other record types are
                                    // written unchanged.
                                    if (sSplData[0].Substring(0, 2).Equals("RE"))
                                    {
                                        //データ件数＋１
                                        cTotalCnt++;
                                        // totalten must be an integer string; int.Parse throws
                                        // otherwise. The catch then returns false, and the totals
                                        // are not saved.
                                        cTotalTen += int.Parse(reader["totalten"].ToString());

                                        //データ件数をちゃんと指定する
                                        for (int i = 0; i < sSplData.Length; i++)
                                        {
                                            if (i > 0) { File.AppendAllText(sFilePath, ",", Encoding.GetEncoding("Shift_JIS")); }
                                            if (i == 1)
                                            {
                                                File.AppendAllText(sFilePath, cTotalCnt.ToString(), Encoding.GetEncoding("Shift_JIS"));
                                            }
                                            else
                                            {
                                                File.AppendAllText(sFilePath, sSplData[i], Encoding.GetEncoding("Shift_JIS"));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        File.AppendAllText(sFilePath, sRecedata, Encoding.GetEncoding("Shift_JIS"));
                                    }
                                    // Every accepted line ends with CRLF. Skipped lines write
                                    // nothing, not even a line break.
                                    File.AppendAllText(sFilePath, "\r\n", Encoding.GetEncoding("Shift_JIS"));
                                    bRtn = true;
                                }
                            }

                            // Saved only after the whole reader is read, for DL_GetGO to use.
                            sTotalcnt = cTotalCnt.ToString();
                            sTotalten = cTotalTen.ToString();

                        }
                    }
                    conn.Close();
                }
                catch (Exception ex)
                {
                    // Lines appended before the error stay in the file even though the method
                    // returns false.
                    MessageBox.Show(ex.ToString());
                    bRtn = false;
                }
            }
            return bRtn;
        }

        /// <summary>
        /// 月次終了データの出力
        /// </summary>
        /// <param name="sFilePath"></param>
        /// <returns></returns>
        public bool DL_GetGO(string sFilePath)
        {
            Program.Log.LG_Log("DL_GetGO()" + sFilePath);
            string recedata = "";
            int iColmax = 4;
            String[] sCol = new string[iColmax];

            // Builds "GO,count,total,99" from the totals left by DL_GetRE: 3 RE records worth 1500
            // points give "GO,3,1500,99". Without a prior DL_GetRE it writes "GO,,,99".
            sCol[0] = "GO";
            sCol[1] = sTotalcnt;
            sCol[2] = sTotalten;
            sCol[3] = "99";

            for (int i = 0; i < iColmax; i++)
            {
                if (i > 0) { recedata += ","; }
                recedata += sCol[i];
            }
            // No line ending is added. Write errors are not caught, so the method either returns
            // true or throws.
            File.AppendAllText(sFilePath, recedata, Encoding.GetEncoding("Shift_JIS"));

            return true;
        }

    }
}
