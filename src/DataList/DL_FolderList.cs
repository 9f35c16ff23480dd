/*
 * Builds and manages folder paths under the configured home folder. It also walks, copies, deletes
 * and counts files on disk, writing progress and errors to the program log. MakePath joins path
 * segments with the platform separator and skips empty ones. So an empty name from
 * ConvFileTypeFolderName or a similar helper simply drops out of the path. Most methods catch I/O
 * errors, log them and return false or "". The recursive copy, recursive listing and counting
 * methods let exceptions reach the caller.
 */
using VeldeRel.Common;
using System;
using System.Collections.Generic;
using System.IO;

namespace VeldeRel.DataList
{
    class DL_FolderList
    {
        // フォルダ区切り文字
        public static string Delimiter { get { return Path.DirectorySeparatorChar.ToString(); } }
        /// <summary>
        /// フォルダ名称
        /// </summary>
        public static string Summary { get { return "SUMMARY"; } }

        /// <summary>
        /// テンポラリフォルダパスを作成
        /// </summary>
        /// <returns></returns>
        public static string MakeTempDirPath()
        {
            Program.Log.LG_Log("MakeTempDirPath()");

            // Each machine gets its own temp folder, named after its machine name, beneath the
            // shared home folder.
            return MakePath(Properties.Settings.Default.HomeFolderPath, "TEMP_" + Environment.MachineName);
        }

        /// <summary>
        /// 年月＆医療機関を連結したフォルダ名称を作成
        /// </summary>
        /// <param name="sGYM">年月</param>
        /// <param name="nBranchNo">医療機関</param>
        /// <returns></returns>
        public static string MakeGyymmFolderName(string sGYM, int nBranchNo)
        {
            Program.Log.LG_Log("MakeGyymmFolderName()" + sGYM + "," + nBranchNo.ToString());
            // Joins the year-month and the number with an underscore: "50105" and 3 give
            // "50105_3".
            string sMakeFolderName = sGYM + "_" + nBranchNo.ToString();
            return sMakeFolderName;
        }

        /// <summary>
        /// 種別の列挙型からフォルダ名称へ変換
        /// </summary>
        /// <param name="typeFile">種別の列挙型</param>
        /// <returns></returns>
        public static string ConvFileTypeFolderName(FileType typeFile)
        {
            Program.Log.LG_Log("ConvFileTypeFolderName()");
            string s = "";

            // Only the Rezept value has a folder name; any other value returns "". MakePath then
            // skips that "", so no folder level is added for it.
            if (typeFile.Equals(FileType.Rezept))
            {
                s = "REZEPT";
            }
            else
            {
                Program.Log.LG_Log("ファイル種別が特定できませんでした = " + s);
            }
            
            Program.Log.LG_Log("ConvFileTypeFolderName()" + s);
            return s;
        }

        /// <summary>
        /// フォルダパスを作成
        /// </summary>
        /// <param name="sPath">建て基のpath</param>
        /// <param name="args">フォルダ名称</param>
        /// <returns></returns>
        public static string MakePath(string sPath, params string[] args)
        {
            // Empty segments are skipped, so MakePath("root", "A", "", "B") gives "root" + sep +
            // "A" + sep + "B". A null segment throws on Equals. The base path is not checked for a
            // trailing separator.
            for (int i = 0; i < args.Length; i++)
            {
                if (!args[i].Equals(string.Empty))
                {
                    sPath += Delimiter;
                    sPath += args[i];
                }
            }
            return sPath;
        }

        /// <summary>
        /// フォルダを作成
        /// </summary>
        /// <param name="sPath">フォルダパス</param>
        /// <returns></returns>
        public static bool CreateDirectory(string sPath)
        {
            try
            {
                // An existing folder also counts as success; only an exception during the check or
                // the creation returns false.
                if (!Directory.Exists(sPath))
                {
                    Program.Log.LG_Log("CreateDirectory()" + sPath);
                    Directory.CreateDirectory(sPath);
                }
                return true;
            }
            catch (Exception ex)
            {
                Program.Log.LG_WriteLine(LogLevel.Error, LogId.DataFolder, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 親フォルダのフルパスを取得
        /// </summary>
        /// <param name="sPath">フォルダパス</param>
        /// <returns></returns>
        public static string GetParentFullName(string sPath)
        {
            Program.Log.LG_Log("GetParentFullName()" + sPath);
            try
            {
                // An empty path returns "" without touching the file system.
                if (!sPath.Equals(string.Empty))
                {
                    DirectoryInfo di = new DirectoryInfo(sPath);
                    // For a root path Parent is null, so FullName throws; the catch turns that
                    // into "" as well.
                    return di.Parent.FullName;
                }
            }
            catch (Exception ex)
            {
                Program.Log.LG_WriteLine(LogLevel.Error, LogId.DataFolder, ex.Message);
                return "";
            }
            return "";
        }

        /// <summary>
        /// テンポラリに接続できるかどうかの確認
        /// </summary>
        /// <returns>接続OK/NG</returns>
        public static bool IsValid()
        {
            Program.Log.LG_Log("IsValid()");

            // Only the creation decides the result. An error during the cleanup delete is
            // swallowed, and true is still returned.
            try
            {
                Directory.CreateDirectory(DL_FolderList.MakeTempDirPath());
            }
            catch
            {
                return false;
            }

            try
            {
                Directory.Delete(DL_FolderList.MakeTempDirPath(), true);
            }
            catch
            {
            }
            return true;
        }

        /// <summary>
        /// フォルダごと削除(ローカルまたはネットワーク)
        /// </summary>
        /// <param name="sPath"></param>
        public static void DeleteFolder(string sPath)
        {
            if (sPath == null)
                return;
            try
            {
                // Attributes such as read-only are cleared on every file below the folder first,
                // because a recursive Directory.Delete fails on read-only files. Any error is
                // logged and not rethrown.
                DirectoryInfo dirInfo = new DirectoryInfo(sPath);
                foreach (FileInfo file in dirInfo.GetFiles("*.*", System.IO.SearchOption.AllDirectories))
                {
                    file.Attributes = FileAttributes.Normal;
                }
                Directory.Delete(sPath, true);
            }
            catch (Exception ex)
            {
                Program.Log.LG_WriteLine(LogLevel.Error, ex.Message);
            }
        }

        /// <summary>
        /// フォルダ配下ファイルを全て取得
        /// </summary>
        /// <param name="sPath">予定していたフォルダパス</param>
        /// <param name="matchList">対象文字列　(ヌルの場合は全て返す)</param>
        /// <returns></returns>
        public static List<string> GetAllMarkFile(string sPath, List<string> matchList)
        {
            Program.Log.LG_Log("GetAllMarkFile()" + sPath);
            // A fresh list is passed in, and GetDir fills it in place as it recurses.
            return GetDir(new List<string>(), sPath, matchList);
        }

        /// <summary>
        /// フォルダ配下のディレクトリを取得
        /// </summary>
        /// <param name="sPath">予定していたフォルダパス</param>
        /// <param name="matchList">対象文字列</param>
        /// <returns></returns>
        private static List<string> GetDir(List<string> filePathList, string sPath, List<string> matchList)
        {
            Program.Log.LG_Log("GetDir()" + sPath);

            // Depth-first walk sharing one result list: a folder's own files are added before
            // those of its subfolders. Exceptions from listing a folder are not caught here.
            String[] dirs = Directory.GetDirectories(sPath);
            DirectoryInfo dirInfo = new DirectoryInfo(sPath);
            FileInfo[] fileInfos = dirInfo.GetFiles();
            if (fileInfos.Length > 0 || dirs.Length > 0)
            {
                // Contains is checked first, so the list keeps one entry per full path. The name
                // is uppercased before matching, so only uppercase match strings can match
                // letters.
                foreach (var fileInfo in fileInfos)
                {
                    // リストに未登録且つ検索文字含む
                    if (!filePathList.Contains(fileInfo.FullName) && CheckMatchString(matchList, fileInfo.FullName.ToUpper()))
                    {
                        filePathList.Add(fileInfo.FullName);
                    }
                }
                
                // ディレクトリ配下の探索
                foreach (var s in dirs)
                {
                    // The return value is not needed because the recursion adds to the same list
                    // object.
                    GetDir(filePathList, s, matchList);
                }
            }

            return filePathList;
        }

        /// <summary>
        /// マッチ文字列の検索
        /// </summary>
        /// <param name="matchList">対象文字列</param>
        /// <param name="sFullName">確認対象</param>
        /// <returns></returns>
        private static bool CheckMatchString(List<string> matchList, string sFullName)
        {
            Program.Log.LG_Log("CheckMatchString()" + sFullName);
            // A null list accepts every file. An empty list accepts none, because the loop finds
            // no match and returns false.
            if (matchList == null)
            {
                return true;
            }
            foreach (var sMatch in matchList)
            {
                if (sFullName.IndexOf(sMatch)>=0)
                {
                    return true;
                }
            }
            return false;
        }


        // ディレクトリのコピー
        public static bool CopyFolder(string sourceFolder, string destFolder)
        {
            // The destination tree is created as needed and existing files are overwritten. Both
            // File.Copy branches end with the source copied over the destination. Errors
            // propagate, so the method only ever returns true.
            if (!Directory.Exists(destFolder))
                Directory.CreateDirectory(destFolder);
            string[] files = Directory.GetFiles(sourceFolder);
            string[] folders = Directory.GetDirectories(sourceFolder);
            foreach (string file in files)
            {
                string name = Path.GetFileName(file);
                string dest = Path.Combine(destFolder, name);
                if (File.Exists(dest))
                {
                    File.Copy(file, dest, true);
                }
                else
                {
                    File.Copy(file, dest);
                }
            }
            foreach (string folder in folders)
            {
                string name = Path.GetFileName(folder);
                string dest = Path.Combine(destFolder, name);
                CopyFolder(folder, dest);
            }
            return true;
        }

        // ディレクトリのコピー
        public static bool DeleteFolder(string sourceFolder, string destFolder)
        {
            // Despite its name, this overload has the same copy body as CopyFolder: it creates
            // destFolder and copies sourceFolder into it. It calls CopyFolder for subfolders and
            // deletes nothing.
            if (!Directory.Exists(destFolder))
                Directory.CreateDirectory(destFolder);
            string[] files = Directory.GetFiles(sourceFolder);
            string[] folders = Directory.GetDirectories(sourceFolder);
            foreach (string file in files)
            {
                string name = Path.GetFileName(file);
                string dest = Path.Combine(destFolder, name);
                if (File.Exists(dest))
                {
                    File.Copy(file, dest, true);
                }
                else
                {
                    File.Copy(file, dest);
                }
            }
            foreach (string folder in folders)
            {
                string name = Path.GetFileName(folder);
                string dest = Path.Combine(destFolder, name);
                CopyFolder(folder, dest);
            }
            return true;
        }

        public static int GetExtFileCount(string sFolder, string sExt)
        {
            int nFileCount = 0;

            // Counts only files directly in the folder. The suffix is compared with case-sensitive
            // EndsWith, so ".csv" does not count a file ending ".CSV".
            string[] files = Directory.GetFiles(sFolder);
            foreach (var file in files)
            {
                if (file.EndsWith(sExt))
                {
                    nFileCount++;
                }
            }
            return nFileCount;
        }

        public static int GetFileCount(string sFolder)
        {
            int nFileCount = 0;

            // The loop gives the same count as files.Length. Subfolders are not searched.
            string[] files = Directory.GetFiles(sFolder);
            foreach (var file in files)
            {
                nFileCount++;
            }
            return nFileCount;
        }
    }
}
