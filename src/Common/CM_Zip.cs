/*
 * Creates and extracts ZIP archives with the Ionic.Zip library. Each method first changes the
 * process's current directory to the archive's folder and then works with relative names, so any
 * other code relying on the current directory sees that change. Extraction skips entries that
 * would resolve outside the target folder, and success is judged by whether an expected file or
 * folder exists afterwards.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Ionic.Zip;
using VeldeRel.Properties;

namespace VeldeRel.Common {

    /// <summary>
    /// 解凍圧縮
    /// </summary>
    internal class CM_Zip {
        /// <summary>
        /// 圧縮拡張子
        /// </summary>
        public static string ExtZip {
            get {
                return ".zip";
            }
        }

        /// <summary>
        /// パスワード
        /// </summary>
        public static string Password {
            get {
                return "ZIP_PASSWORD_PLACEHOLDER";
            }
        }

        /// <summary>
        /// 圧縮処理 [ZIP形式に変換]
        /// </summary>
        /// <param name="sInPath">ストリームパス</param>
        /// <param name="sInFile">ストリームファイル</param>
        /// <param name="sRegUid">パスワード</param>
        /// <returns>true: 成功/false: 失敗</returns>
        public static bool Compress(string sInPath, string sInFile, string sRegUid) {
            var oResult = false;
            var sZipFile = sInFile + ExtZip;

            // The current directory is process-wide; AddFile and Save below resolve the relative
            // file and zip names against it.
            Directory.SetCurrentDirectory(sInPath);
            using(ZipFile oZip = new ZipFile()) {
                // The archive is protected with the caller's sRegUid as its password.
                oZip.Password = sRegUid;
                oZip.AddFile(sInFile);
                oZip.Save(sZipFile);
            }
            // Success means only that the zip now exists in sInPath; for "data.txt" in "C:\work"
            // that is "C:\work\data.txt.zip".
            if(File.Exists(CM_Folder.MakePath(sInPath, sZipFile))) {
                oResult = true;
            }

            return oResult;
        }

        /// <summary>
        /// 解凍処理
        /// </summary>
        /// <param name="sInPathFile">入力ディレクトリ・ファイル</param>
        /// <returns>true: 成功/false: 失敗</returns>
        public static bool UnCompress(string sInPathFile) {
            var oResult = false;

            var sDirPath = Path.GetDirectoryName(sInPathFile);
            string sZipFileName = Path.GetFileName(sInPathFile);
            // For "C:\dl\data.zip" this is "data"; after extraction success is reported only if
            // "C:\dl\data" exists as a folder.
            string sUsrDirPath = Path.GetFileNameWithoutExtension(sInPathFile);

            Directory.SetCurrentDirectory(sDirPath);
            using(ZipFile oExtractZip = ZipFile.Read(sZipFileName)) {
                foreach(ZipEntry oEntr in oExtractZip) {
                    // Entries that would land outside sDirPath are skipped without notice; the
                    // rest overwrite existing files silently.
                    if(!IsWithinDirectory(sDirPath, oEntr.FileName)) {
                        continue;
                    }
                    oEntr.Extract(sDirPath, ExtractExistingFileAction.OverwriteSilently);
                }
            }

            // 解凍パス確認
            if(Directory.Exists(CM_Folder.MakePath(sDirPath, sUsrDirPath))) {
                oResult = true;

            }

            return oResult;
        }

        /// <summary>
        /// パスワード使用解凍処理
        /// </summary>
        /// <param name="sInPathFile">入力ディレクトリ・ファイル</param>
        /// <returns>true: 成功/false: 失敗</returns>
        public static bool UnCompressByPasswd(string sInPathFile) {
            var oResult = false;

            var sDirPath      = Path.GetDirectoryName(sInPathFile);
            // Success here is judged by the InstallFile setting: that file must exist in the
            // archive's folder after extraction, whatever else the archive holds.
            string sZipFileName = Path.GetFileName(sInPathFile);

            Directory.SetCurrentDirectory(sDirPath);
            using(ZipFile oExtractZip = ZipFile.Read(sZipFileName)) {
                foreach(ZipEntry oEntr in oExtractZip) {
                    if(!IsWithinDirectory(sDirPath, oEntr.FileName)) {
                        continue;
                    }
                    // Every entry is extracted with the fixed Password property rather than a
                    // caller-supplied one.
                    oEntr.ExtractWithPassword(sDirPath, ExtractExistingFileAction.OverwriteSilently, Password);
                }
            }

            // 解凍パス確認
            if(File.Exists(CM_Folder.MakePath(sDirPath, Settings.Default.InstallFile))) {
                oResult = true;

            }

            return oResult;
        }

        /// <summary>
        /// 展開先が指定ディレクトリ配下か判定
        /// </summary>
        /// <param name="sDirPath">展開先ディレクトリ</param>
        /// <param name="sEntryName">エントリ名</param>
        /// <returns>true: 配下/false: 配下外</returns>
        private static bool IsWithinDirectory(string sDirPath, string sEntryName) {
            string sBase = Path.GetFullPath(sDirPath);
            // The trailing separator stops a sibling such as "C:\dl2" from matching the base
            // "C:\dl" as a plain prefix.
            if(!sBase.EndsWith(Path.DirectorySeparatorChar.ToString())) {
                sBase += Path.DirectorySeparatorChar;
            }
            // GetFullPath resolves ".." parts, so an entry named "..\x.txt" ends outside the base
            // and is rejected; a rooted entry name makes Combine return it unchanged, so it is
            // rejected too. Letter case is ignored, as in Windows paths.
            string sTarget = Path.GetFullPath(Path.Combine(sBase, sEntryName));
            return sTarget.StartsWith(sBase, StringComparison.OrdinalIgnoreCase);
        }
    }
}
