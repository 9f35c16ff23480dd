/*
 * Persists application settings in the cl_env.ini file in the home folder through the Windows
 * profile-string API. Save and Read copy a fixed set of Main and Orca keys between
 * Settings.Default and the file. Both go through the typed helpers WritePrivateProfile and
 * GetPrivateProfile, which turn bool, Rectangle, PointF and DateTime values into text and back
 * using matching formats. The file path is computed once, when the class is first used, so a later
 * change to HomeFolderPath does not move it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using VeldeRel.Properties;

namespace VeldeRel.Common {
    /// <summary>
    /// iniファイル処理関数クラス
    /// </summary>
    internal static class CM_Ini {
        /// <summary>
        /// iniファイルへの書き込みAPI
        /// </summary>
        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        private static extern bool WritePrivateProfileString(
            string lpAppName,
            string lpKeyName,
            string lpString,
            string lpFileName
        );

        /// <summary>
        /// iniファイル読み込みAPI
        /// </summary>
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileInt")]
        public static extern int GetPrivateProfileInt(
                            string lpAppName,
                            string lpKeyName,
                            int nDefault,
                            string lpFileName
                   );

        /// <summary>
        /// iniファイル読み込みAPI
        /// </summary>
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(
            string lpAppName,
            string lpKeyName,
            string lpDefault,
            StringBuilder lpReturnedString,
            int nSize,
            string lpFileName
        );

        /// <summary>
        /// 設定ファイルパス
        /// </summary>
        private static readonly string _lpFileName = Settings.Default.HomeFolderPath + @"\cl_env.ini";

        /// <summary>
        /// 設定保存(CLE)
        /// </summary>
        public static void Save() {
            //--- Main---
            WritePrivateProfile("Main", "UserId", Settings.Default.UserId);
            // These keys and the UserId line above each become one key in the [Main] section;
            // LogWrite is a bool and is stored as TRUE or FALSE by WritePrivateProfile.
            WritePrivateProfile("Main", "WebUrl", Settings.Default.WebUrl);
            WritePrivateProfile("Main", "WebCmd", Settings.Default.WebCmd);
            WritePrivateProfile("Main", "LogWrite", Settings.Default.LogWrite);

            //--- Orca ---
            WritePrivateProfile("Orca", "OrcaDbSvr", Settings.Default.OrcaDbSvr);
            // The Orca database server, user, password and name go to the [Orca] section as plain
            // text, since string values are written through ToString() unchanged.
            WritePrivateProfile("Orca", "OrcaDbUser", Settings.Default.OrcaDbUser);
            WritePrivateProfile("Orca", "OrcaDbPass", Settings.Default.OrcaDbPass);
            WritePrivateProfile("Orca", "OrcaDbName", Settings.Default.OrcaDbName);

        }

        /// <summary>
        /// 設定取得(CLE)
        /// </summary>
        public static void Read() {
            // File存否
            if (File.Exists(_lpFileName)) {
                //--- Main---
                Settings.Default.UserId = GetPrivateProfile("Main", "UserId", "");
                // Read only runs when the file exists; without the file every setting keeps its
                // current value. A key missing from an existing file yields the default given
                // here, so string settings become empty and LogWrite becomes true.
                Settings.Default.WebUrl = GetPrivateProfile("Main", "WebUrl", "");
                Settings.Default.WebCmd = GetPrivateProfile("Main", "WebCmd", "");
                Settings.Default.LogWrite = GetPrivateProfile("Main", "LogWrite", true);

                //--- Orca ---
                Settings.Default.OrcaDbSvr = GetPrivateProfile("Orca", "OrcaDbSvr", "");
                Settings.Default.OrcaDbUser = GetPrivateProfile("Orca", "OrcaDbUser", "");
                Settings.Default.OrcaDbPass = GetPrivateProfile("Orca", "OrcaDbPass", "");
                Settings.Default.OrcaDbName = GetPrivateProfile("Orca", "OrcaDbName", "");
            }
        }

        /// <summary>
        /// ファイル書き込み処理
        /// </summary>
        /// <param name="_Section">セクション名称</param>
        /// <param name="_Key">キー名称</param>
        /// <param name="_lpString">書き込み値</param>
        /// <returns>処理結果</returns>
        public static bool WritePrivateProfile(string _Section, string _Key, object _lpString) {
            // NULLは空文字を格納
            _lpString = (_lpString == null ? "" : _lpString);

            // 円/長方形/座標/日時型の場合の例外
            if(_lpString.GetType() == typeof(Boolean)) {
                // Booleans are written as TRUE or FALSE, the form that GetPrivateProfile compares
                // against after upper-casing.
                _lpString = ((bool)_lpString == true ? "TRUE" : "FALSE");
            } else if(_lpString.GetType() == typeof(Rectangle)) {
                Rectangle rect = (Rectangle)_lpString;
                // A Rectangle at X=10, Y=20 sized 300x200 is stored as "10,20,300,200", the four
                // comma-separated parts that GetPrivateProfile splits and parses back.
                _lpString = string.Format("{0},{1},{2},{3}", rect.X, rect.Y, rect.Width, rect.Height);
            } else if(_lpString.GetType() == typeof(PointF)) {
                PointF pos = (PointF)_lpString;
                _lpString = string.Format("{0},{1}", pos.X, pos.Y);
            } else if(_lpString.GetType() == typeof(DateTime)) {
                DateTime dt = (DateTime)_lpString;
                // This millisecond format is the same one TryParseExact uses when reading, so a
                // written value parses back exactly.
                _lpString = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff}", dt);
            }

            // Other types, including string, int and float, are written through ToString(); the
            // API's result is returned as the success flag.
            return WritePrivateProfileString(_Section, _Key, _lpString.ToString(), _lpFileName);
        }

        /// <summary>
        /// ファイル読み込み処理T
        /// </summary>
        /// <typeparam name="T">読み込み型</typeparam>
        /// <param name="_Section">セクション名称</param>
        /// <param name="_Key">キー名称</param>
        /// <param name="_lpDefault">取得できなかった時のデフォルト値</param>
        /// <returns>指定Value型値</returns>
        public static T GetPrivateProfile<T>(string _Section, string _Key, T _lpDefault) {
            try {
                // The default is passed to the API as text, so for a missing key the buffer
                // receives this string and it is parsed below as if it had been read from the
                // file.
                string _sDefault = "";

                // BOOLの場合は読み込みデフォルトをTRUE/FALSEに変換
                if(typeof(T) == typeof(Boolean)) {
                    _sDefault = ((bool)(object)_lpDefault == true ? "TRUE" : "FALSE");
                }

                // 日時型の場合は、DateTimeToStringはしない
                if(typeof(T) == typeof(DateTime)) {
                    // DateTime passes an empty default, so a missing key parses to
                    // DateTime.MinValue rather than to the caller's default.
                    _sDefault = "";
                } else {
                    // For bool this yields "True" or "False", which the upper-casing comparison
                    // below still reads correctly.
                    _sDefault = _lpDefault.ToString();
                }

                // The buffer holds 512 characters; the API truncates longer values to fit.
                StringBuilder sb = new StringBuilder(512);
                GetPrivateProfileString(_Section, _Key, _sDefault, sb, sb.Capacity, _lpFileName);

                // 型に合わせてreturn値を形成
                if(typeof(T) == typeof(float)) {
                    float _result = 0;
                    // A value that does not parse yields 0, not the caller's default, because
                    // TryParse sets its out value to zero on failure.
                    float.TryParse(sb.ToString(), out _result);
                    return (T)(object)_result;
                } else if(typeof(T) == typeof(int)) {
                    int _result = 0;
                    int.TryParse(sb.ToString(), out _result);
                    return (T)(object)_result;
                } else if(typeof(T) == typeof(bool)) {
                    // Any text other than TRUE, in any letter case, reads as false, including an
                    // empty value.
                    return (T)(object)(sb.ToString().ToUpper() == "TRUE");
                } else if(typeof(T) == typeof(string)) {
                    return (T)(object)sb.ToString();
                    // 日時型の場合の例外
                } else if(typeof(T) == typeof(DateTime)) {
                    //日時型のformat文字指定(yyyy-MM-dd HH:mm:ss.fff
                    DateTime dtResult = DateTime.MinValue;
                    string sFormat = "yyyy-MM-dd HH:mm:ss.fff";
                    DateTime.TryParseExact(sb.ToString(), sFormat, null, System.Globalization.DateTimeStyles.AssumeLocal, out dtResult);
                    return (T)(object)dtResult;
                    // 座標の場合の例外
                } else if(typeof(T) == typeof(PointF)) {
                    PointF pos = new PointF();
                    string[] poi = sb.ToString().Split(',');
                    float fPointX = 0;
                    float fPointY = 0;
                    // Both parts must parse or the point stays at (0,0); further comma-separated
                    // parts are ignored.
                    if((poi.Length >= 2) &&
                        float.TryParse(poi[0], out fPointX)
                        && float.TryParse(poi[1], out fPointY)) {
                        pos.X = fPointX;
                        pos.Y = fPointY;
                    }
                    return (T)(object)pos;
                    // 円/長方形港の場合の例外
                } else if(typeof(T) == typeof(Rectangle)) {
                    Rectangle rect = new Rectangle();
                    string[] rct = sb.ToString().Split(',');
                    int iRectX = 0;
                    int iRectY = 0;
                    int iRectWidth = 0;
                    int iRectHeight = 0;
                    // All four numbers must parse, otherwise an empty Rectangle is returned.
                    if((rct.Length >= 4) &&
                        int.TryParse(rct[0], out iRectX)
                        && int.TryParse(rct[1], out iRectY)
                        && int.TryParse(rct[2], out iRectWidth)
                        && int.TryParse(rct[3], out iRectHeight)) {
                        rect.X = iRectX;
                        rect.Y = iRectY;
                        rect.Width = iRectWidth;
                        rect.Height = iRectHeight;
                    }
                    return (T)(object)rect;
                }
                // Any other T receives the StringBuilder itself; the cast only succeeds when T is
                // StringBuilder or object, and otherwise the exception is caught below.
                return (T)(object)sb;
            } catch(Exception) {
                // Any exception, such as a cast failure or a null default reaching ToString(),
                // returns the caller's default unchanged.
                return _lpDefault;
            }
        }
    }
}
