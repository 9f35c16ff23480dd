/*
 * Runs one unattended submission: it loads settings, checks the arguments, signs in to the web
 * servlet and then over TCP, and installs a newer client package if the server sends one.
 * Otherwise it builds the month's UKE file from the database named by the OrcaDb settings, zips it
 * and uploads it. Each failing step shows a message and ends Main, so every later step can rely on
 * the earlier ones having succeeded. The NT_TcpIp object carries the session: the sign-on reply
 * goes into sRegUid, and the customer id from the IR record into sCstmId.
 */
using System;
using System.IO;
using VeldeRel.Common;
using VeldeRel.DataList;
using VeldeRel.Network;
using VeldeRel.Properties;

namespace VeldeRel {
    /// <summary>
    /// プログラム開始
    /// </summary>
    internal static class Program {
        /// <summary>
        /// ログ出力
        /// </summary>
        public static CM_Log Log;

        /// <summary>
        /// 画面出力メッセージ
        /// </summary>
        public static CM_DisplayMsg Message;

        /// <summary>
        /// レセ電ファイル名
        /// </summary>
        private static readonly string inUkeFile = "RECEIPTC.UKE";

        /// <summary>
        /// メインエントリポイント: 指定月のレセ電データを作成してサーバーに送信する
        /// </summary>
        /// <param name="args">パスワード, 処理年月(yyyymm), 提出先</param>
        [STAThread]
        static void Main(string[] args) {
            // Settings must be loaded from the ini file first, because the log built next takes
            // its file name and size limits from them; Message must exist before LogMessage runs.
            CM_Ini.Read();
            Log = new CM_Log();
            Message = new CM_DisplayMsg();
            LogMessage(CM_DspMsgId.IMSG000);
            Log.LG_DeleteFile();

            // 設定確認
            if(Settings.Default.UserId.Equals(string.Empty)) {
                // Saving writes the current settings back, giving an ini file with an empty UserId
                // line, which ProgramTests checks for after this stop.
                CM_Ini.Save();
                Message.CM_Show(CM_DspMsgId.WMSG015);
                return;
            }
            string sPassword = args.Length > 0 ? args[0] : string.Empty;
            if(sPassword.Equals(string.Empty)) {
                Message.CM_Show(CM_DspMsgId.WMSG002);
                return;
            }
            // The password is checked before the argument count, so a run given only a password
            // gets IMSG006 and never reaches login.
            if(args.Length < 3) {
                Message.CM_Show(CM_DspMsgId.IMSG006);
                return;
            }

            // ログイン
            CM_LoginManager oLogin = new CM_LoginManager();
            // Login returns false when the servlet cannot be reached; a reachable servlet that
            // rejects the password gives true with ValidLogin false, which is handled next.
            if(oLogin.Login(Settings.Default.UserId, sPassword) == false) {
                Message.CM_Show(CM_DspMsgId.EMSG004);
                return;
            }
            if(oLogin.ValidLogin == false) {
                Message.CM_Show(CM_DspMsgId.WMSG014);
                return;
            }
            oLogin.LoginFile = new CM_LoginFile();
            oLogin.LoginFile.Create();
            LogMessage(CM_DspMsgId.IMSG002);

            // ORCA接続
            DL_OrcaData oOrca = new DL_OrcaData();
            if(oOrca.OrcaConnectTest(Settings.Default.OrcaDbSvr, Settings.Default.OrcaDbUser, Settings.Default.OrcaDbPass, Settings.Default.OrcaDbName) == false) {
                Message.CM_Show(CM_DspMsgId.EMSG003);
                return;
            }
            LogMessage(CM_DspMsgId.IMSG003);

            // TCP接続・サインオン
            NT_TcpIp oTcp = new NT_TcpIp();
            oTcp.NT_NlbURL();
            try {
                // A false return ends Main without a message here because TcpConnect shows its own
                // error dialog, as TcpTests shows for a WebUrl not in its table.
                if(oTcp.TcpConnect() == false) {
                    return;
                }
            } catch(Exception ex) {
                Log.LG_WriteLine(LogLevel.Error, ex.Message);
                Message.CM_Show(CM_DspMsgId.EMSG002);
                return;
            }
            oTcp.SendPacket(TcpInfo.OC_LOGIN, NT_TcpIp.MakeTcpBodyData(Settings.Default.UserId, oTcp.CreateMD5Hash(sPassword)));
            if(RecvResult(oTcp, TcpInfo.OC_LOGIN) == false) {
                return;
            }
            oTcp.sUserId = Settings.Default.UserId;
            // The reply body is the session id, 16 characters in TcpTests; Compress takes it
            // below.
            oTcp.sRegUid = oTcp.psData.sBodydata;
            LogMessage(CM_DspMsgId.IMSG004);

            // バージョン確認・新バージョンのインストール
            string sPackage = CM_Folder.MakePath(Settings.Default.InstallPath, Settings.Default.DownFile);
            // The old package is deleted first because its presence after RecvVersionFile is what
            // signals a new version: TcpTests shows RecvVersionFile returning true without writing
            // the file when the server holds the current version.
            if(File.Exists(sPackage)) {
                File.Delete(sPackage);
            }
            oTcp.SendPacket(TcpInfo.OC_VERSIONCHECK, Settings.Default.DownFile);
            if(oTcp.RecvVersionFile() == false) {
                Message.CM_Show(CM_DspMsgId.EMSG006);
                return;
            }
            if(File.Exists(sPackage)) {
                Message.CM_Show(CM_Zip.UnCompressByPasswd(sPackage) ? CM_DspMsgId.IMSG016 : CM_DspMsgId.EMSG008);
                return;
            }

            // レセ電データ作成
            LogMessage(CM_DspMsgId.IMSG011);
            string sSryym = args[1];
            string sTeisyutusaki = args[2];
            // For "202611" and "1", CM_ToGYYMM gives "50811" and the folder ends in 50811_1, which
            // ProgramTests reads; sTeisyutusaki must parse as an int here.
            string sPath = CM_Folder.MakeFolderUKE(DL_FolderList.MakeGyymmFolderName(CM_Date.CM_ToGYYMM(sSryym), int.Parse(sTeisyutusaki)));
            string sUkeFile = CM_Folder.MakePath(sPath, inUkeFile);
            // DL_GetIR, DL_GetRE and DL_GetGO each add their records to this one file, so a file
            // left from an earlier run is removed first.
            File.Delete(sUkeFile);
            string sCstmId;
            // The || stops at the first false, so DL_GetRE is skipped when no IR row exists;
            // sCstmId comes out as "1311234567" for the sample month and names the upload folder.
            if(oOrca.DL_GetIR(sUkeFile, sSryym, sTeisyutusaki, out sCstmId) == false
                || oOrca.DL_GetRE(sUkeFile, sSryym, sTeisyutusaki) == false) {
                Message.CM_Show(CM_DspMsgId.WMSG011);
                return;
            }
            // The result is not checked; the GO trailer it appends reads 2 in SampleUke, matching
            // the two RE records, then 1562, the sum of the 1250 and 312 on the HO lines.
            oOrca.DL_GetGO(sUkeFile);
            LogMessage(CM_DspMsgId.IMSG012);

            // 圧縮・送信
            if(CM_Zip.Compress(sPath, inUkeFile, oTcp.sRegUid) == false) {
                Message.CM_Show(CM_DspMsgId.EMSG009);
                return;
            }
            LogMessage(CM_DspMsgId.IMSG014);
            oTcp.sCstmId = sCstmId;
            oTcp.SendFile(sUkeFile + CM_Zip.ExtZip, NT_TcpIp.MakeTcpPathPlus(TcpDirectory.IF_IN, oTcp.sCstmId, inUkeFile + CM_Zip.ExtZip));
            if(RecvResult(oTcp, TcpInfo.OC_SENDFNAME) == false) {
                return;
            }
            oTcp.TcpDisconnect();
            oLogin.LoginFile.Dispose();
            Message.CM_Show(CM_DspMsgId.IMSG005, true);
        }

        /// <summary>
        /// 応答受信・結果表示
        /// </summary>
        /// <param name="oTcp">TCP接続</param>
        /// <param name="sOpcode">OpCode</param>
        /// <returns>true: 成功/false: 失敗 (メッセージ表示済)</returns>
        private static bool RecvResult(NT_TcpIp oTcp, string sOpcode) {
            // The reply is cut into psData, overwriting the previous reply's fields;
            // DispayTcpResult shows a dialog only for warning or error codes and returns false for
            // those.
            oTcp.SetPacketStruct(oTcp.RecvPacket(sOpcode), oTcp.psData);
            return oTcp.DispayTcpResult(oTcp.psData.sResult);
        }

        /// <summary>
        /// メッセージをログに出力
        /// </summary>
        /// <param name="id">メッセージId</param>
        private static void LogMessage(CM_DspMsgId id) {
            Log.LG_WriteLine(LogLevel.Information, LogId.Message, Message.CM_GetDspMsg(id));
        }
    }
}
