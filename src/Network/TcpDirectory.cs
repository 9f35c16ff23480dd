/*
 * Exposes two static read-only directory strings, one a bare name and one a full path.
 */
namespace VeldeRel.Network
{
    /// <summary>
    /// 目錄代碼
    /// </summary>
    public class TcpDirectory
    {
        #region 宣告常數欄位 -- Public Fields

        public static readonly string DATA = "DATA";
        /// <summary>
        /// Absolute path written in Unix form and fixed in code rather than read from settings.
        /// </summary>
        public static readonly string IF_IN = "/home/owl/dat/IF_IN";

        #endregion 宣告常數欄位 -- Public Fields
    }
}
