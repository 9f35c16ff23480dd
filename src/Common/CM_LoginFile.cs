/*
 * Keeps a LoginInfo.txt file in the home folder that records the host name, user ID and start time
 * for as long as this object holds it. Create writes the file in code page 932 (Shift_JIS) and
 * keeps the writer open, Dispose closes the writer and deletes the file, and LF_GetInfomation
 * reads the text back while it is held.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using VeldeRel.Properties;

namespace VeldeRel.Common {

    /// <summary>
    /// ログオン・ユーザー情報取得
    /// </summary>
    public class CM_LoginFile : IDisposable {
        /// <summary>
        /// inPath is set only after a successful Create and is what Dispose deletes; inLogPathTry
        /// is set at the start of each Create and is what LF_GetInfomation reads.
        /// </summary>
        private string inPath = string.Empty;
        private string inLogPathTry = string.Empty;
        private StreamWriter inWriter = null;

        /// <summary>
        /// 作成
        /// </summary>
        /// <returns>true: 成功/false: 失敗</returns>
        public bool Create() {
            try {
                inLogPathTry = Path.Combine(Settings.Default.HomeFolderPath, "LoginInfo.txt");

                // FileMode.Create truncates any existing file, and FileShare.Read lets others open
                // it for reading while this writer keeps it open.
                StreamWriter oWriter = new StreamWriter(
                                            new FileStream(inLogPathTry
                                                        , FileMode.Create
                                                        , FileAccess.Write
                                                        , FileShare.Read
                                                        )
                                                        , Encoding.GetEncoding(932));

                oWriter.WriteLine(string.Format("コンピューター名: {0}", Dns.GetHostName()));
                oWriter.WriteLine(string.Format("ユーザーID: {0}", Settings.Default.UserId));
                oWriter.WriteLine(string.Format("使用開始日時: {0}", CM_Date.CM_NowDateTime));
                oWriter.Flush();


                // Dispose runs after the new content is written and flushed, releasing any writer
                // and file from an earlier Create before the new writer is stored.
                Dispose();
                inPath = inLogPathTry;
                inWriter = oWriter;

                return true;
            } catch(Exception ex) {
                Program.Log.LG_WriteLine(LogLevel.Information
                                        , LogId.DataFolder
                                        , ex.Message
                                        );

                // Any failure, including failing to open the file, is logged at Information level
                // and reported as false.
                return false;
            }
        }

        /// <summary>
        /// The file is removed on dispose, so the login information exists on disk only while this
        /// object owns it; errors are logged as warnings rather than thrown.
        /// </summary>
        public void Dispose() {
            try {
                // 書き込みストリム解放
                if(inWriter != null) {
                    inWriter.Close();
                    inWriter.Dispose();
                    inWriter = null;
                }

                // ファイル削除
                if(File.Exists(inPath) == true) {
                    File.Delete(inPath);
                }
                inPath = string.Empty;

            } catch(Exception ex) {
                Program.Log.LG_WriteLine(LogLevel.Warning
                                        , LogId.DataFolder
                                        , ex.Message
                                        );
            }
        }

        /// <summary>
        /// ユーザーおよびログオン情報取得
        /// </summary>
        /// <returns>取得文字列</returns>
        public string LF_GetInfomation() {
            try {
                // Returns empty when nothing exists at the last attempted path, which includes the
                // case where Create was never called and the path is still empty.
                if(File.Exists(inLogPathTry) == false) {
                    return string.Empty;
                }
                // FileShare.ReadWrite is needed because the writer from Create still holds the
                // file open for writing.
                using(StreamReader oReader = new StreamReader(
                        new FileStream(inLogPathTry
                                    , FileMode.Open
                                    , FileAccess.Read
                                    , FileShare.ReadWrite)
                                    , Encoding.GetEncoding(932))
                ) {
                    return oReader.ReadToEnd();
                }

            } catch(Exception ex) {
                Program.Log.LG_WriteLine(LogLevel.Warning
                                         , LogId.DataFolder
                                         , ex.Message
                                         );
                return string.Empty;
            }
        }
    }
}
