/*
 * Exposes two download strings read once from application settings when the type initializes, so
 * later changes to those settings are not reflected here.
 */
using VeldeRel.Properties;

namespace VeldeRel.Network
{
    /// <summary>
    /// 下載端代碼
    /// </summary>
    public class TcpRelease
    {
        #region 宣告常數欄位 -- Public Fields

        public static readonly string DOWN_FILE = Settings.Default.DownFile;
        public static readonly string DOWN_CODE = Settings.Default.DownCode;

        #endregion 宣告常數欄位 -- Public Fields
    }
}
