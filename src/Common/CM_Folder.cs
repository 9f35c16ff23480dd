/*
 * Builds file-system paths by joining segments with the platform separator, and creates a data
 * folder under the configured home folder, reporting a failed creation with a message box and a
 * null result.
 */
using System.IO;
using System.Windows.Forms;
using VeldeRel.Properties;

namespace VeldeRel.Common {
    /// <summary>
    /// フォルダー
    /// </summary>
    internal class CM_Folder {
        /// <summary>
        /// デリミタ
        /// </summary>
        public static string Delimiter {
            get {
                return Path.DirectorySeparatorChar.ToString();
            }
        }

        /// <summary>
        /// フォルダー作成
        /// </summary>
        /// <param name="sDataPath">データフォルダ作成</param>
        /// <returns>UKE作成パス</returns>
        public static string MakeFolderUKE(string sDataPath) {
            Program.Log.LG_Log("MakeDataFolder()" + sDataPath);
            string sNewPath = MakePath(Settings.Default.HomeFolderPath, sDataPath);

            // CreateDirectory also creates missing parent folders and does nothing if the folder
            // already exists, so the check below only catches a creation that did not happen.
            Directory.CreateDirectory(sNewPath);
            if(new DirectoryInfo(sNewPath).Exists == false) {
                MessageBox.Show("Create foler fail. path = " + sNewPath);
                return null;
            }
            return sNewPath;
        }

        /// <summary>
        /// パス編集
        /// </summary>
        /// <param name="sPath">パス名</param>
        /// <param name="args">可変個引数</param>
        /// <returns>編集後ファイルパス</returns>
        public static string MakePath(string sPath, params string[] args) {
            // Empty segments are skipped so no doubled separator appears; for example
            // MakePath("C:\h", "a", "", "b") gives "C:\h\a\b".
            for(int i = 0; i < args.Length; i++) {
                if(args[i].Equals(string.Empty) == false) {
                    sPath += Delimiter;
                    sPath += args[i];
                }
            }
            return sPath;
        }
    }
}
