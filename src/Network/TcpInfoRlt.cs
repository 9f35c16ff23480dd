namespace VeldeRel.Network
{
    /// <summary>
    /// 目標端代碼
    /// </summary>
    public class TcpInfoRlt
    {
        #region 宣告常數欄位 -- Public Fields

        public static readonly string RT_OK = "1000";            // 處理OK
        public static readonly string RT_ROUTER_ERROR = "1001";   // ROUTER傳送失敗
        public static readonly string RT_SYSTEM_ERROR = "1002";   // 目標系統當掉
        public static readonly string RT_MSGKEY_ERROR = "1003";   // ROUTER MsgKey狀態不正確
        public static readonly string RT_TIMEOUT = "1004";        // 執行TimeOut
        public static readonly string RT_PACKET_ERROR = "1005";   // Packet種類錯誤(Header/Body/Beyond)
        public static readonly string RT_TCPSENDERROR = "1006";   // TCP Send Error
        public static readonly string RT_TCPREADERROR = "1007";   // TCP Read Error
        public static readonly string RT_BODYLENERROR = "1008";   // Body Length不同
        public static readonly string RT_RLTPACKET_ER = "1009";   // Result Packet錯誤
        public static readonly string RT_INFODATA_ERR = "1010";   // Infomation Format錯誤
        public static readonly string RT_NOTUSER = "1011";        // 使用者錯誤
        public static readonly string RT_PASSWORD_ERR = "1012";   // Password錯誤
        public static readonly string RT_AUTHKEYERROR = "1013";   // 發行的AutuKey錯誤
        public static readonly string RT_VALIDTIME_ER = "1014";   // AuthKey有效時間已過期
        public static readonly string RT_AUTHKEYNOEXIST = "1015"; // FileUp AuthKey Eroor
        public static readonly string RT_SFILENAME_ER = "1016";   // Phile Name Eroor
        public static readonly string RT_DUPMSG_ERROR = "1017";   // Duplicate Message
        public static readonly string RT_AUTHKEYEXIST = "1018";   // SignOn or AuthKeyRe
        public static readonly string RT_DATANOTFOUND = "1019";   // Data Not Found
        public static readonly string RT_OPCODE_ERROR = "1020";   // OpCode Error
        public static readonly string RT_CHECKDATE_ER = "1021";   // SignOn Request CheckDate Error
        public static readonly string RT_SAME_VERSION = "1022";   // Data Version Check Error
        public static readonly string RT_NOTPARTNER = "1023";     // Partner Error

        public static readonly string RT_READY = "2000";         // 處理中
        public static readonly string RT_NAPUM_ER = "2009";      // Napum Error

        public static readonly string RT_KEYDECODE_ER = "3001";   // Encrypt Decode Error
        public static readonly string RT_KEYENCODE_ER = "3002";   // Encrypt Encode Error

        public static readonly string RT_ETC_ERROR = "9999";     // Unknown Error


        #endregion 宣告常數欄位 -- Public Fields
    }
}
