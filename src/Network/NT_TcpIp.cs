/*
 * Maps the configured web address to a server host through a lookup table, opens a TCP connection
 * to that host on a fixed port, and exchanges text packets made of fixed-width header fields
 * behind a four-digit length prefix. MakeTcpPacket builds each request and SendPacket writes it to
 * the socket; RecvPacket reads one reply, SetPacketStruct cuts it into fields and DispayTcpResult
 * shows a message for error results. NT_NlbURL must fill the lookup table before TcpConnect, or
 * every lookup fails. SendFile streams a local file after a ten-digit length, and RecvVersionFile
 * stores an announced number of bytes as a file in the install folder.
 */
using VeldeRel.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

namespace VeldeRel.Network
{
    /// <summary>
    /// Each instance owns one socket, created when the instance is built; TcpDisconnect sets it to
    /// null and nothing creates a new one, so connecting again takes a new instance.
    /// </summary>
    class NT_TcpIp
    {   
        private Socket inSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        /// <summary>
        /// Cleared by TcpDisconnect, so it only holds a value while a connection is open.
        /// </summary>
        private String inRegUid = "";
        private String inUserId = "";
        private String inCstmId = "";
        /// <summary>
        /// RecvVersionFile parses into its own local PacketStruct, so it never fills this field.
        /// </summary>
        public PacketStruct psData = new PacketStruct();

        /// <summary>
        /// MakeTcpPathPlus puts this between path segments.
        /// </summary>
        public static string Delimiter { get { return "/"; } }
        /// <summary>
        /// MakeTcpBodyData puts this between body values.
        /// </summary>
        public static string sBodyDelimiter { get { return ","; } }
        public string sRegUid
        {
            get { return inRegUid; }
            set { inRegUid = value; }
        }

        public string sUserId
        {
            get { return inUserId; }
            set { inUserId = value; }
        }
        public string sCstmId
        {
            get { return inCstmId; }
            set { inCstmId = value; }
        }
        

        /// <summary>
        /// Returns false only when the host lookup gives an empty string, and GetNlbURL has already
        /// shown a message by then; a refused or unreachable host makes Connect throw a
        /// SocketException instead of returning false.
        /// </summary>
        public Boolean TcpConnect()
        {
            string strurl = GetNlbURL(Properties.Settings.Default.WebUrl);  //アドレス取得
            Program.Log.LG_Log("TcpConnect()" +  strurl + "," + inNlbPt.ToString());
            if (strurl.Equals(string.Empty))
            {
                return false;
            }

            inSocket.Connect(strurl, inNlbPt);
            if (inSocket == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Always returns true; a null socket means the connection is already closed.
        /// </summary>
        public Boolean TcpDisconnect()
        {
            Program.Log.LG_Log("TcpDisconnect()");
            if (inSocket == null) {
                return true;
            }

            // The close opcode has to go out while the socket is still open, so it is sent before
            // Close; the socket is closed even when sending it throws.
            try
            {
                SendPacket(TcpInfo.OC_CLOSE);
            }
            finally
            {
                if (inSocket != null)
                {
                     inSocket.Close();
                }
                inSocket = null;
                inRegUid = string.Empty;
            }
            return true;
        }

        public Boolean UploadInitial()
        {
            return true;
        }

        /// <summary>
        /// Appends each non-empty argument after a slash and skips empty ones; for example ("a",
        /// "b", "", "c") gives "a/b/c". A null argument throws NullReferenceException on Equals.
        /// </summary>
        public static string MakeTcpPathPlus(string sPath, params string[] args)
        {
            for (int i = 0; i < args.Length; i ++)
            {
                if (!(args[i].Equals(string.Empty))) {
                    sPath += Delimiter;
                    sPath += args[i];
                }
            }
            return sPath;
        }

        /// <summary>
        /// Adds a comma after each non-empty value that is not at the last index. For example ("a",
        /// "b", "") gives "a,b," because "b" is at index 1 of 3, and ("a", "", "b") gives "a,b". A
        /// null argument throws NullReferenceException.
        /// </summary>
        public static string MakeTcpBodyData(params string[] args)
        {
            Program.Log.LG_Log("MakeTcpBodyData(String sPath, params String[] args)"); 
            string str = "";
            for (int i = 0; i < args.Length; i++)
            {
                if (!(args[i].Equals(string.Empty))) {
                    str += args[i];
                    if (i + 1 < args.Length)
                    {
                        str += sBodyDelimiter;

                    }
                }
            }
            return str;
        }

        public String GetClient_IP()
        {
            return Client_IP;
        }
        /// <summary>
        /// Resolves the local host name and keeps the last IPv4 address in the list. It returns an
        /// empty string when the host has no IPv4 address.
        /// </summary>
        private static string Client_IP
        {
            get
            {
                IPHostEntry localhost = Dns.GetHostEntry(Dns.GetHostName());
                String strClient_IP = string.Empty;
                for (int i = 0; i < (localhost.AddressList.Length); i ++)
                {
                    if (localhost.AddressList[i].AddressFamily == AddressFamily.InterNetwork)
                    {
                        strClient_IP = localhost.AddressList[i].ToString();
                    }
                }
                Program.Log.LG_Log("Client_IP : " + strClient_IP); 
                return strClient_IP;
            }
        }

        /// <summary>
        /// Builds a request with no body. The request holds the client version padded to 15
        /// characters, the download code padded to 6, a blank server version of 15 and a blank
        /// server field of 6, then the opcode, the fixed request constants and body length "0000".
        /// The {0,-N} format pads on the right but does not cut longer values, so a setting longer
        /// than its width shifts every later field.
        /// </summary>
        private static string MakeTcpPacket(string strOpcode)
        {
            Program.Log.LG_Log("MakeTcpPacket(String strOpcode)" + strOpcode);
            string strCView = string.Format("{0,-15}", Properties.Settings.Default.LastVersion);
            string strCPrepare = string.Format("{0,-6}", Properties.Settings.Default.DownCode);
            string strSView = string.Format("{0,-15}", " ");
            string strSPrepare = string.Format("{0,-6}", " ");
            string strBodylen = string.Format("{0:D4}", 0);

            String strVData = strCView + strCPrepare + strSView + strSPrepare + strOpcode
                              + TcpInfo.SC_REQUEST + TcpInfo.RF_RESPYES + TcpInfo.TIME_OUT + TcpInfo.RV_NULL + TcpInfo.BT_PACKET + strBodylen;
            // The prefix counts UTF-8 bytes, not characters, so a multibyte character counts more
            // than once. D4 pads to four digits but does not cut a count above 9999.
            String strSData = string.Format("{0:D4}", System.Text.Encoding.UTF8.GetByteCount(strVData)) + strVData;

            Program.Log.LG_Log("MakeSendPacket(String strMesg)" + strSData);
            return strSData;
        }

        /// <summary>
        /// Same layout as the overload above, except the body length is the UTF-8 byte count of
        /// strMesg. The message follows the length field as the body, so "abc" gives body length
        /// "0003".
        /// </summary>
        private static string MakeTcpPacket(string strOpcode, string strMesg)
        {
            Program.Log.LG_Log("MakeTcpPacket(String strOpcode, String strMesg)" + strOpcode + "," + strMesg);
            string strCView = string.Format("{0,-15}", Properties.Settings.Default.LastVersion);
            string strCPrepare = string.Format("{0,-6}", Properties.Settings.Default.DownCode);
            string strSView = string.Format("{0,-15}", " ");
            string strSPrepare = string.Format("{0,-6}", " ");
            string strBodylen = string.Format("{0:D4}", System.Text.Encoding.UTF8.GetByteCount(strMesg));

            String strVData = strCView + strCPrepare + strSView + strSPrepare + strOpcode
                              + TcpInfo.SC_REQUEST + TcpInfo.RF_RESPYES + TcpInfo.TIME_OUT + TcpInfo.RV_NULL + TcpInfo.BT_PACKET + strBodylen + strMesg;
            String strSData = string.Format("{0:D4}", System.Text.Encoding.UTF8.GetByteCount(strVData)) + strVData;

            Program.Log.LG_Log("MakeSendPacket(String strMesg)" + strSData);
            return strSData;
        }

        /// <summary>
        /// Encodes the whole packet as UTF-8 and sends it in one call. It always returns true, and
        /// it sends nothing when the socket is null.
        /// </summary>
        public Boolean SendPacket(String strOpcode)
        {
            Program.Log.LG_Log("SendPacket(String strOpcode)" + strOpcode);
            String strSData = MakeTcpPacket(strOpcode);
            byte[] btSData = System.Text.Encoding.UTF8.GetBytes(strSData);

            if (inSocket != null)
            {
                inSocket.Send(btSData);
            }
            return true;
        }

        /// <summary>
        /// Same as the overload above, with strBodyData sent as the body.
        /// </summary>
        public Boolean SendPacket(String strOpcode, String strBodyData)
        {
            Program.Log.LG_Log("SendPacket(String strOpcode, String strMesg)" + strOpcode + strBodyData);
            String strSData = MakeTcpPacket(strOpcode, strBodyData);
            byte[] btSData = System.Text.Encoding.UTF8.GetBytes(strSData);

            if (inSocket != null)
            {
                inSocket.Send(btSData);
            }
            return true;
        }

        /// <summary>
        /// Sends the destination name under OC_SENDFNAME, then the file length as ten zero-padded
        /// digits, then the file contents in reads of 1024 bytes. For example a 2500-byte file is
        /// sent as "0000002500" followed by reads of 1024, 1024 and 452 bytes. A 2048-byte file
        /// also gives three reads, and the last read returns an empty array, which sends nothing.
        /// </summary>
        public Boolean SendFile(string sFrFile, string sToFile)
        {
            Program.Log.LG_Log("SendFile(String sFrFile, String sToFile)" + sFrFile + "," + sToFile);
            if (!SendPacket(TcpInfo.OC_SENDFNAME, sToFile))
            {
                return false;
            }
            using (FileStream fs = new FileStream(sFrFile, FileMode.Open, FileAccess.Read))
            {
                var flen = (int)fs.Length;
                // The length always takes ten characters, the same width RecvVersionFile reads as the
                // length field in the other direction.
                string strFileLen = string.Format("{0:D10}", flen);
                var byData = System.Text.Encoding.UTF8.GetBytes(strFileLen);
                if (inSocket != null)
                {
                    inSocket.Send(byData);
                }
                var block = (flen / 1024) + 1;
                BinaryReader br = new BinaryReader(fs);
                for (int i = 0; i < block; i++)
                {
                    byte[] btSData = br.ReadBytes(1024);
                    if (inSocket != null)
                    {
                        inSocket.Send(btSData);
                    }
                }
                // Closing the BinaryReader also closes the FileStream under it.
                br.Close();
            }
            return true;
        }
        /// <summary>
        /// Makes one Receive of up to 1025 bytes and decodes the nRdataLen bytes received; the
        /// opcode is only logged. It returns an empty string when the socket is null or when
        /// Receive returns 0 because the peer closed the connection.
        /// </summary>
        public String RecvPacket(String strOpcode)
        {
            Program.Log.LG_Log("RecvPacket(String strOpcode)" + strOpcode); 
            String strRData = "";
            byte[] btSData = new byte[1025];
            byte[] btRData = new byte[1025];
            Program.Log.LG_Log("btSData="+ btSData);
            if (inSocket != null)
            {
                Int32 nRdataLen = inSocket.Receive(btRData);
                Program.Log.LG_Log("nRdataLen=" + nRdataLen.ToString());
                strRData = System.Text.Encoding.UTF8.GetString(btRData, 0, nRdataLen);
            }
            return strRData;
        }
        /// <summary>
        /// Reads one reply in the same way as the one-argument overload.
        /// </summary>
        public String RecvPacket(String strOpcode, String sRegUid)
        {
            Program.Log.LG_Log("RecvPacket(String strOpcode, String sRegUid)" + strOpcode + "," + sRegUid);
            String strSPacket = MakeTcpPacket(strOpcode, sRegUid);

            Program.Log.LG_Log("strSPacket="+ strSPacket);
              String strRData = "";
            byte[] btSData = new byte[1025];
            byte[] btRData = new byte[1025];
            btSData = System.Text.Encoding.UTF8.GetBytes(strSPacket);
            Program.Log.LG_Log("btSData=" + btSData);
            if (inSocket != null)
            {
                Int32 nRdataLen = inSocket.Receive(btRData);
                strRData = System.Text.Encoding.UTF8.GetString(btRData, 0, nRdataLen);
            }
            return strRData;
        }

        /// <summary>
        /// Reads a reply, checks its result code, and then downloads the file named in the body
        /// after its eight-character number into the install folder. It returns true without a
        /// download when the body is empty. A download requires RT_READY, then a ten-byte decimal
        /// length, then raw bytes up to that length; it returns false when the connection closes
        /// before all of them came.
        /// </summary>
        public Boolean RecvVersionFile()
        {
            Program.Log.LG_Log("RecvVersionFile()");
            String strPacket = RecvPacket(TcpInfo.OC_RECVFNAME);

            // An empty reply means no socket or a closed connection.
            if (strPacket.Length == 0)
            {
                return false;
            }

            PacketStruct psData = new PacketStruct();
            // SetPacketStruct never returns false; it throws ArgumentOutOfRangeException when the
            // reply is shorter than 65 characters.
            if (!SetPacketStruct(strPacket, psData))
            {
                return false;
            }

            if (!DispayTcpResult(psData.sResult))
            {
                Program.Log.LG_Log("失敗:DispayTcpResult() ");
                return false;
            }
            // An accepted reply with no file name means there is nothing to download.
            if (psData.sBodydata.Length == 0)
            {
                return true;
            }

            if (!psData.sResult.Equals(TcpInfoRlt.RT_READY)){return false;}
            RecvInfo inf = SetRecvInfo(psData.sBodydata);
            string strBodyData = inf.sFilename;

            byte[] btRLen = new byte[10];
            Int32 rLen = inSocket.Receive(btRLen);
            // Int32.Parse throws FormatException when the length bytes are not digits.
            Int32 nMaxlen = Int32.Parse(Encoding.UTF8.GetString(btRLen));
            Int32 nRlen = 0;
            byte[] btRData = new byte[256];
          
            string installpath = Properties.Settings.Default.InstallPath;
            Directory.CreateDirectory(installpath);
            string strTgtFilename = installpath + "\\" + strBodyData;
            // The trailing separator keeps a sibling folder from passing the prefix test: with
            // base "C:\App\", a target "C:\AppOther\f" fails. Names such as "..\x" resolve outside
            // the base and are rejected. A name that resolves to the folder itself fails the
            // length check.
            string strBaseFull = Path.GetFullPath(installpath + "\\");
            string strTgtFull = Path.GetFullPath(strTgtFilename);
            if (!strTgtFull.StartsWith(strBaseFull, StringComparison.OrdinalIgnoreCase) || strTgtFull.Length <= strBaseFull.Length)
            {
                Program.Log.LG_Log("strTgtFilename outside install path = " + strTgtFilename);
                return false;
            }
            // FileMode.Create replaces an existing file of the same name.
            using (BinaryWriter wb = new BinaryWriter(new FileStream(strTgtFull, FileMode.Create, FileAccess.Write)))
            {
                // Writes each 256-byte chunk as it arrives, until the byte count reaches the announced
                // length.
                while (nMaxlen > nRlen)
                {
                    rLen = inSocket.Receive(btRData);
                    if (rLen == 0)
                    {
                        return false;
                    }
                    wb.Write(btRData, 0, rLen);
                    nRlen += rLen;
                }
            }

            FileInfo fileInfo = new FileInfo(strTgtFilename);
            if (!fileInfo.Exists)
            {
                Program.Log.LG_Log("strTgtFilename = " + strTgtFilename);
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Splits the body into its first eight characters and the rest; for example
        /// "12345678ver.txt" gives "12345678" and "ver.txt". A string shorter than eight characters
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public RecvInfo SetRecvInfo(string strData)
        {
            RecvInfo inf = new RecvInfo()
            {
                sInsurNo = strData.Substring(0, 8),
                sFilename = strData.Substring(8)
            };
            return inf;
        }
        /// <summary>
        /// Cuts the reply at fixed offsets: length 0-3, client version 4-18, client field 19-24,
        /// server version 25-39, server field 40-45, opcode 46-47, subcode 48-49, response flag
        /// 50-51, timeout 52-55, result 56-59, body type 60, body length 61-64 and body from 65 to
        /// the end. It fills the object passed in and always returns true. The fields keep their
        /// padding, and the body length text is not compared with the body.
        /// </summary>
        public Boolean SetPacketStruct(String sPacket, PacketStruct psData)
        {
            Program.Log.LG_Log("SetPacketStruct(String sPacket)" + sPacket);
            psData.Packetlen = sPacket.Substring(0, 4);
            psData.CVersion = sPacket.Substring(4, 15);
            psData.CPrepare = sPacket.Substring(19, 6);
            psData.SVersion = sPacket.Substring(25, 15);
            psData.SPrepare = sPacket.Substring(40, 6);
            psData.Opcode = sPacket.Substring(46, 2);
            psData.Subcode = sPacket.Substring(48, 2);
            psData.RespFlag = sPacket.Substring(50, 2);
            psData.Timeout = sPacket.Substring(52, 4);
            psData.sResult = sPacket.Substring(56, 4);
            psData.sBodytype = sPacket.Substring(60, 1);
            psData.sBodylen = sPacket.Substring(61, 4);
            psData.sBodydata = sPacket.Substring(65, sPacket.Length - 65);
            DspPacketStruct(psData);
            return true;
        }
        /// <summary>
        /// Logs every parsed field on its own line and always returns true.
        /// </summary>
        private Boolean DspPacketStruct(PacketStruct psData)
        {
            Program.Log.LG_Log("DspPacketStruct(PacketStruct psData)" + psData);
            Program.Log.LG_Log("psData.Packetlen = " + psData.Packetlen);
            Program.Log.LG_Log("psData.CVersion  = " + psData.CVersion);
            Program.Log.LG_Log("psData.Cprepare  = " + psData.CPrepare);
            Program.Log.LG_Log("psData.SVersion  = " + psData.SVersion);
            Program.Log.LG_Log("psData.SPrepare  = " + psData.SPrepare);
            Program.Log.LG_Log("psData.Opcode    = " + psData.Opcode);
            Program.Log.LG_Log("psData.Subcode   = " + psData.Subcode);
            Program.Log.LG_Log("psData.RespFlag  = " + psData.RespFlag);
            Program.Log.LG_Log("psData.Timeout   = " + psData.Timeout);
            Program.Log.LG_Log("psData.sResult   = " + psData.sResult);
            Program.Log.LG_Log("psData.sBodytype = " + psData.sBodytype);
            Program.Log.LG_Log("psData.sBodylen  = " + psData.sBodylen);
            Program.Log.LG_Log("psData.sBodydata = " + psData.sBodydata);
            return true;
        }

        /// <summary>
        /// Encodes with ASCII, so each non-ASCII character hashes as '?'. Returns 32 lowercase hex
        /// characters.
        /// </summary>
        public string CreateMD5Hash(string input)
        {
            MD5 md5Hash = MD5.Create();
            byte[] data = Encoding.ASCII.GetBytes(input);
            byte[] hashBytes = md5Hash.ComputeHash(data);

            StringBuilder sBuilder = new StringBuilder();

            for (int i = 0; i < hashBytes.Length; i++)
            {
                sBuilder.Append(hashBytes[i].ToString("x2"));
            }

            return sBuilder.ToString();
        }

        /// <summary>
        /// Unlike CreateMD5Hash, this hashes the UTF-8 bytes and uses the MD5 instance the caller
        /// passes in.
        /// </summary>
        static string GetMd5Hash(MD5 md5Hash, string input)
        {
            byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

            StringBuilder sBuilder = new StringBuilder();

            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }

            return sBuilder.ToString();
        }
        /// <summary>
        /// RT_NOTUSER shows WMSG014 and each listed error code shows EMSG999, and both cases return
        /// false. Every other code, RT_READY included, returns true with no message.
        /// </summary>
        public Boolean DispayTcpResult(String sResult)
        {
            Program.Log.LG_Log("DispayTcpResult()" + sResult);

            if (sResult.Equals(TcpInfoRlt.RT_NOTUSER))
            {
                Program.Message.CM_Show(CM_DspMsgId.WMSG014);
                return false;
            }
            else if (sResult.Equals(TcpInfoRlt.RT_ROUTER_ERROR) ||
                     sResult.Equals(TcpInfoRlt.RT_SYSTEM_ERROR) ||
                     sResult.Equals(TcpInfoRlt.RT_MSGKEY_ERROR) ||
                     sResult.Equals(TcpInfoRlt.RT_PACKET_ERROR) ||
                     sResult.Equals(TcpInfoRlt.RT_TCPSENDERROR) ||
                     sResult.Equals(TcpInfoRlt.RT_TCPREADERROR) ||
                     sResult.Equals(TcpInfoRlt.RT_BODYLENERROR) ||
                     sResult.Equals(TcpInfoRlt.RT_RLTPACKET_ER) ||
                     sResult.Equals(TcpInfoRlt.RT_INFODATA_ERR) ||
                     sResult.Equals(TcpInfoRlt.RT_VALIDTIME_ER) ||
                     sResult.Equals(TcpInfoRlt.RT_OPCODE_ERROR) ||
                     sResult.Equals(TcpInfoRlt.RT_CHECKDATE_ER) ||
                     sResult.Equals(TcpInfoRlt.RT_KEYDECODE_ER) ||
                     sResult.Equals(TcpInfoRlt.RT_KEYENCODE_ER) ||
                     sResult.Equals(TcpInfoRlt.RT_AUTHKEYNOEXIST) ||
                     sResult.Equals(TcpInfoRlt.RT_SFILENAME_ER) ||
                     sResult.Equals(TcpInfoRlt.RT_ETC_ERROR))
            {
                Program.Message.CM_Show(CM_DspMsgId.EMSG999);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Static, so every instance shares it; it stays empty until NT_NlbURL runs.
        /// </summary>
        private static Dictionary<string, string> inNlbUrlTbl = new Dictionary<string, string>();
        /// <summary>
        /// Port used by every connection, whatever host is chosen.
        /// </summary>
        private static int inNlbPt = 15123;

        /// <summary>
        /// Keys are matched exactly and case-sensitively, so each address is listed both with and
        /// without its trailing slash.
        /// </summary>
        private Dictionary<string, string> NT_SetNlbURL()
        {
            Dictionary<string, string> N_Url = new Dictionary<string, string>
            {
                 { "dxcare-beta.owl-developer.net/owl/","cl.devhost.example"}
                , {"dxcare-beta.owl-developer.net/owl","cl.devhost.example" }
                , { "192.168.21.191:8080/owl/","192.168.21.191"}
                , {"192.168.21.191:8080/owl","192.168.21.191" }
                , {"owl-developer.net","cl.devhost.example"}
                , {"owlstart.owl-developer.net","cl.devhost.example" }
                , { "owl-checker.com","cl.prodhost.example"}
                , {"start.owl-checker.com","cl.prodhost.example" }
                , { "checkeyedx.com", "cl.mainhost.example"}
                , { "start.checkeyedx.com", "cl.mainhost.example"}
                , { "localhost:8080/owl/", "localhost"}
                , { "localhost:8080/owl", "localhost"}
            };

            return N_Url;
        }
        /// <summary>
        /// Must run before TcpConnect, which otherwise finds no host.
        /// </summary>
        public void NT_NlbURL()
        {
            // NetWork URLテーブル登録
            inNlbUrlTbl = NT_SetNlbURL();
        }

        /// <summary>
        /// Exact key match only. On a miss it logs, shows EMSG010 and returns an empty string,
        /// which TcpConnect treats as failure.
        /// </summary>
        private static string GetNlbURL(string webUrl)
        {
            if (inNlbUrlTbl.ContainsKey(webUrl))
            {
                return inNlbUrlTbl[webUrl];
            }
            else
            {
                Program.Log.LG_Log("GetNlbURL not exists" + webUrl); 
                Program.Message.CM_Show(CM_DspMsgId.EMSG010);
                return "";
            }
        }
    }
}
