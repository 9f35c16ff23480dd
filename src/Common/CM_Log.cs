/*
 * Writes text log lines to hourly files in the home folder's Log directory, and rotates and prunes
 * older log files. Leveled calls pass through LG_ToTraceEventType and LG_PlusMethod, which prepend
 * the calling method's class and name, then through a private static formatter that strips line
 * breaks and hands the line to LG_Log on Program.Log. LG_Log honours the LogWrite setting while
 * LG_LogStrong writes regardless. The constructor rotates the file named by LogNM once it exceeds
 * LogSizeMax megabytes, keeping numbered copies.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using VeldeRel.Properties;

namespace VeldeRel.Common {

    /// <summary>
    /// エラーレベル
    /// </summary>
    public enum LogLevel {
        /// <summary>
        /// エラー
        /// </summary>
        Error,

        /// <summary>
        /// 警告
        /// </summary>
        Warning,

        /// <summary>
        /// 通知
        /// </summary>
        Information,

        /// <summary>
        /// デバッグ
        /// </summary>
        Debug,
    }

    /// <summary>
    /// ログID
    /// </summary>
    public enum LogId {
        /// <summary>
        /// なし
        /// </summary>
        None,

        /// <summary>
        /// イベント
        /// </summary>
        Event,

        /// <summary>
        /// メッセージ
        /// </summary>
        Message,

        /// <summary>
        /// サーブレット
        /// </summary>
        Servlet,

        /// <summary>
        /// FTP
        /// </summary>
        Ftp,

        /// <summary>
        /// データフォルダー
        /// </summary>
        DataFolder,
    }

    /// <summary>
    /// ログ出力
    /// </summary>
    public class CM_Log {
        /// <summary>
        /// 日付時刻文字列取得
        /// </summary>
        /// <returns>日付時刻文字列</returns>
        public string LG_GetDateTime() {
            // Seconds and milliseconds are joined by a colon, giving HH:mm:ss:fff, with
            // milliseconds padded to three digits, so 7 ms becomes 007.
            DateTime dt = DateTime.Now;
            //  [0] yyyy-MM-dd hh:mm:ss.fff
            return dt.ToString("yyyy-MM-dd HH:mm:ss") + ":" + dt.Millisecond.ToString("000");
        }

        /// <summary>
        /// ログ書き込み
        /// </summary>
        /// <param name="str">書き込み文字列</param>
        public void LG_Log(String str) {
            // With LogWrite off nothing is written and the Log folder is not created.
            if(Settings.Default.LogWrite == false) {
                return;
            }

            // ログファイル作成
            String sStrLogPath = Settings.Default.HomeFolderPath + "\\Log";
            if(Directory.Exists(sStrLogPath) == false) {
                Directory.CreateDirectory(sStrLogPath);
            }
            // The yyyyMMddHH stamp gives a new file name every hour, so each hour's lines go to
            // their own CL_log file.
            String LogFileName = Settings.Default.HomeFolderPath + "\\Log\\" + "CL_log" + System.DateTime.Now.ToString("yyyyMMddHH") + ".log";


            String sLog;
            FileInfo fi = new FileInfo(LogFileName);
            try {
                // A missing file is created by StreamWriter, an existing one is opened for
                // appending; any write failure is swallowed so logging never throws to the caller.
                if(!fi.Exists) {
                    using(StreamWriter oSw = new StreamWriter(LogFileName)) {
                        sLog = string.Format("[{0}] : {1}", LG_GetDateTime(), str);
                        oSw.WriteLine(sLog);
                        oSw.Close();
                    }
                } else {
                    using(StreamWriter oSw = File.AppendText(LogFileName)) {
                        sLog = string.Format("[{0}] : {1}", LG_GetDateTime(), str);
                        oSw.WriteLine(sLog);
                        oSw.Close();
                    }
                }
            } catch(Exception) {
                // 無視
            }
        }

        /// <summary>
        /// Produces the same output as LG_Log but skips the LogWrite check, so these lines are
        /// written even when logging is turned off.
        /// </summary>
        public void LG_LogStrong(String str) {
            // ログファイル作成
            String sStrLogPath = Settings.Default.HomeFolderPath + "\\Log";
            if(Directory.Exists(sStrLogPath) == false) {
                Directory.CreateDirectory(sStrLogPath);
            }
            String LogFileName = Settings.Default.HomeFolderPath + "\\Log\\" + "CL_log" + System.DateTime.Now.ToString("yyyyMMddHH") + ".log";


            String sLog;
            FileInfo fi = new FileInfo(LogFileName);
            try {
                if(!fi.Exists) {
                    using(StreamWriter oSw = new StreamWriter(LogFileName)) {
                        sLog = string.Format("[{0}] : {1}", LG_GetDateTime(), str);
                        oSw.WriteLine(sLog);
                        oSw.Close();
                    }
                } else {
                    using(StreamWriter oSw = File.AppendText(LogFileName)) {
                        sLog = string.Format("[{0}] : {1}", LG_GetDateTime(), str);
                        oSw.WriteLine(sLog);
                        oSw.Close();
                    }
                }
            } catch(Exception) {
                // 無視
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CM_Log() {
            // Rotation is checked once per instance, when it is constructed.
            LG_RenewFile();
        }

        /// <summary>
        /// ログ書き込み
        /// </summary>
        /// <param name="eventType">イベントタイプ</param>
        /// <param name="id">イベントID</param>
        /// <param name="sMessage">メッセージ</param>
        private static void LG_WriteLine(TraceEventType eventType, LogId id, string sMessage) {
            // Carriage returns and line feeds are removed so each entry stays on one line, which
            // then reads like "Error ; Message ; text ".
            sMessage = sMessage.Replace("\r", string.Empty); // 改行を除去
            sMessage = sMessage.Replace("\n", string.Empty); // 改行を除去
            sMessage = string.Format("{0} ; {1} ; {2} ", eventType.ToString(), id.ToString(), sMessage);

            // This static method writes through Program.Log, the shared instance, not through the
            // object that received the call.
            Program.Log.LG_Log(sMessage);
        }

        /// <summary>
        /// トレースエべとタイプへ置換
        /// </summary>
        /// <param name="level">エラーレベル</param>
        /// <returns>トレースイベントタイプ</returns>
        private TraceEventType LG_ToTraceEventType(LogLevel level) {
            // Debug maps to Verbose; an unknown value is logged as an error through Assert and
            // then treated as Information.
            if(level.Equals(LogLevel.Error)) {
                return TraceEventType.Error;
            } else if(level.Equals(LogLevel.Warning)) {
                return TraceEventType.Warning;
            } else if(level.Equals(LogLevel.Information)) {
                return TraceEventType.Information;
            } else if(level.Equals(LogLevel.Debug)) {
                return TraceEventType.Verbose;
            } else {
                Assert("メッセージレベルを特定できません");
            }
            return TraceEventType.Information;
        }

        /// <summary>
        /// ログ書き込み
        /// </summary>
        /// <param name="level">エラーレベル</param>
        /// <param name="sMessage">メッセージ</param>
        public void LG_WriteLine(LogLevel level, string sMessage) {
            // Index 2 skips LG_PlusMethod and this method, so the recorded method is whoever
            // called LG_WriteLine.
            LG_WriteLine(LG_ToTraceEventType(level), LogId.None, LG_PlusMethod(sMessage, 2));

        }

        /// <summary>
        /// ログ書き込み
        /// </summary>
        /// <param name="level">エラーレベル</param>
        /// <param name="id">ID</param>
        /// <param name="sMessage">メッセージ</param>
        public void LG_WriteLine(LogLevel level, LogId id, string sMessage) {
            LG_WriteLine(LG_ToTraceEventType(level), id, LG_PlusMethod(sMessage, 2));

        }

        /// <summary>
        /// アサーション(条件付)
        /// </summary>
        /// <param name="condition">条件</param>
        /// <param name="sMessage">メッセージ</param>
        public void Assert(bool condition, string sMessage) {
            // A false condition logs the message at Error level; a true one writes nothing.
            if(condition == false) {
                LG_WriteLine(LogLevel.Error, sMessage);
            }
        }

        /// <summary>
        /// アサーション(強制)
        /// </summary>
        /// <param name="sMessage">メッセージ</param>
        public void Assert(string sMessage) {
            // Because Assert(bool, string) is the one calling LG_WriteLine, the method recorded by
            // LG_PlusMethod is that Assert, not the caller of this one.
            Assert(false, sMessage);
        }

        /// <summary>
        /// メソッド通知追加
        /// </summary>
        /// <param name="sMessage">メッセージ</param>
        /// <param name="index">StackTraceIndex</param>
        /// <returns>メソッド通知追加メッセージ</returns>
        private string LG_PlusMethod(string sMessage, int index = 2) {
            try {
                // Frame 0 is this method and frame 1 its caller; the frame at index is formatted
                // as "Class.Method()", followed by " ; " and the message when the message is not
                // empty.
                StackTrace oStackTrace = new StackTrace();
                string msg = string.Format("{0}.{1}()",
                                oStackTrace.GetFrame(index).GetMethod().ReflectedType.Name,
                                oStackTrace.GetFrame(index).GetMethod().Name);
                if(sMessage.Equals("") == false) {
                    msg += " ; ";
                    msg += sMessage;
                }
                return msg;
            } catch {
                // If the frame cannot be resolved, for example when the stack is shallower than
                // index, this fixed text replaces everything and the message itself is dropped.
                return "(メソッド名不明)";
            }
        }

        /// <summary>
        /// ファイルを新しくする
        /// </summary>
        private void LG_RenewFile() {
            try {
                // Nothing happens unless the file named by LogNM is larger than the limit; a
                // missing file makes FileInfo.Length throw, which the catch below ignores.
                if(LG_IsSizeOver() == false) {
                    return;
                }

                // ログ番号を1つアップ
                decimal no = Settings.Default.LogNo;

                string destName = LG_MakeDestName(no);
                // The current file is copied to a numbered name, overwriting any copy with that
                // number, and then deleted so the next write starts a fresh file.
                File.Copy(Settings.Default.LogNM, destName, true);
                File.Delete(Settings.Default.LogNM);


                // ログ番号更新
                no = (no < Settings.Default.LogCountMax) ? no + decimal.One : decimal.One;
                // LogNo cycles from 1 to LogCountMax and is saved: with a maximum of 10, number 3
                // advances to 4 and number 10 wraps to 1, so the oldest copy is replaced on the
                // next rotation.
                Settings.Default.LogNo = no;
                Settings.Default.Save();
            } catch {
                // 無視
            }
        }

        /// <summary>
        /// 退避ファイル名作成
        /// </summary>
        /// <param name="no">ログ番号</param>
        /// <returns>退避ファイル名</returns>
        private string LG_MakeDestName(decimal no) {
            // Number 3 with a LogNM of "app.log" gives "app.log.03.log"; the number is padded to
            // two digits.
            return string.Format("{0}.{1:00}.log", Settings.Default.LogNM, no);
        }

        /// <summary>
        /// ファイルが大きくなりすぎているか？
        /// </summary>
        /// <returns>true: 大きい/false: 小さい</returns>
        private bool LG_IsSizeOver() {
            // LogSizeMax is in megabytes: a value of 5 gives a limit of 5,242,880 bytes, and only
            // a file larger than that counts as over.
            decimal sizeMax = Settings.Default.LogSizeMax * (1024 * 1024);
            FileInfo fi = new FileInfo(Settings.Default.LogNM);
            if(sizeMax < fi.Length) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// ファイル削じょ
        /// </summary>
        public void LG_DeleteFile() {

            // Names of the form CL_logyyyyMMddHH.log are assumed; the yyyyMMdd part after the
            // six-character prefix is compared as text with the day LogCountMax days before today.
            String[] sFiles = Directory.GetFiles(Settings.Default.HomeFolderPath + "\\Log", "*.log");
            if(sFiles.Length > 0) {
                String sLogFileDateStr = DateTime.Now.AddDays(-((double)(Settings.Default.LogCountMax))).ToString("yyyyMMdd");
                foreach(String sFile in sFiles) {
                    // Substring needs at least 14 characters in a file name; a shorter one throws
                    // out of this method, since there is no catch here.
                    String strFileDate = Path.GetFileName(sFile).Substring(6, 8);
                    // Only files dated strictly before the cutoff day are deleted: with
                    // LogCountMax 10, a file from ten days ago is kept and one from eleven days
                    // ago is removed.
                    if(sLogFileDateStr.CompareTo(strFileDate) > 0) {
                        File.Delete(sFile);
                    }
                }
            }
        }
    }
}
