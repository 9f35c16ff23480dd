namespace VeldeRel.Network
{
    /// <summary>
    /// 傳送端代碼
    /// </summary>
    public class TcpInfo
    {
        #region 宣告常數欄位 -- Public Fields

        public static readonly string OC_SECURITY = "00";       // 加密資訊Request(序號:00)

        public static readonly string OC_AUTHCREATE = "01";     // SignOn(序號:01)
        public static readonly string OC_REAUTHCREATE = "02";   // SignOn(序號:02)
        public static readonly string OC_VERSIONCHECK = "03";   // Data Version Check(序號:03)
        public static readonly string OC_SUBMIT = "04";         // Phile Up Load(序號:04)

        public static readonly string OC_SENDTRACE = "05";      // Trace Log Search Request(序號:05)
        public static readonly string OC_SENDHISTORY = "06";    // History Search Request(序號:06)

        public static readonly string OC_MSGLIST = "07";        // Receive Pool Message List(序號:07)
        public static readonly string OC_MSGFETCH = "08";       // Pick Up Message From Pool(序號:08)

        public static readonly string OC_CHANGEPASSWORD = "09"; // Change Directory Nmae
        public static readonly string OC_AUTOLISTCNT = "10";    // Auto Download List Make
        public static readonly string OC_LOGIN = "01";          // Login
        public static readonly string OC_CHKAUTHKEY = "02";     // CheckUserAuthKey Request

        public static readonly string OC_MAKEDIR = "11";        // MakeDirectory Request
        public static readonly string OC_SENDFNAME = "12";      // Send FileName
        public static readonly string OC_SENDFILE = "13";       // Send File
        public static readonly string OC_IMPORT = "14";         // Import Files
        public static readonly string OC_IMPANDCHK = "15";      // Import Files and CheckSum
        public static readonly string OC_DELETEDIR = "19";      // DeleteDirectory Request

        public static readonly string OC_RECVFNAME = "22";      // Recv FileName
        public static readonly string OC_RECVFILE = "23";       // Recv File
        public static readonly string OC_RECVNAPUM = "24";      // Recv File List

        public static readonly string OC_CLOSE = "99";          // Close(序號:99)

        public static readonly string SC_REQUEST = "01";        // Packet之功能為Request
        public static readonly string SC_RESULT = "02";         // Packet之功能為Reply

        public static readonly string RF_RESPYES = "01";
        public static readonly string RF_RESPNO = "02";

        public static readonly string TIME_OUT = "5000";

        public static readonly string RV_NULL = "    ";         // Result Value(NULL)
        public static readonly string RV_OK = "    ";
        public static readonly string RV_NOTOK = "    ";

        public static readonly string BT_PACKET = "1"; // Body Type(PACKET)
        public static readonly string BT_FILE = "2";   // Body Type(FILE)

        #endregion 宣告常數欄位 -- Public Fields
    }
}
