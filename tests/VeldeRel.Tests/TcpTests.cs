/*
 * Checks NT_TcpIp against a test server and a local socket. It covers sign-on, zipping and sending
 * a file, the version download and one cut short, and an unknown WebUrl. It also covers the
 * parsing of reply packets and which result codes show dialogs. SignOn connects and logs in
 * without checking the result, so each test reads psData itself.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Ionic.Zip;
using VeldeRel.Common;
using VeldeRel.Network;
using VeldeRel.Properties;
using Xunit;

namespace VeldeRel.Tests {
    public class TcpTests : TestBase {
        /// <summary>
        /// Follows the same connect and login order as Program.Main, leaving the parsed reply in
        /// psData.
        /// </summary>
        private static NT_TcpIp SignOn(string sPassword) {
            NT_TcpIp oTcp = new NT_TcpIp();
            oTcp.NT_NlbURL();
            Assert.True(oTcp.TcpConnect());
            oTcp.SendPacket(TcpInfo.OC_LOGIN, NT_TcpIp.MakeTcpBodyData(Settings.Default.UserId, oTcp.CreateMD5Hash(sPassword)));
            oTcp.SetPacketStruct(oTcp.RecvPacket(TcpInfo.OC_LOGIN), oTcp.psData);
            return oTcp;
        }

        [Fact]
        public void SignsOnAndSendsAZipWhole() {
            NT_TcpIp oTcp = SignOn("secret01");
            Assert.True(oTcp.DispayTcpResult(oTcp.psData.sResult));
            Assert.Equal(TcpInfoRlt.RT_OK, oTcp.psData.sResult);
            string sRegUid = oTcp.psData.sBodydata;
            // The session id comes back as a 16-character body.
            Assert.Equal(16, sRegUid.Length);

            string sDir = Home + "/tcp/";
            Directory.CreateDirectory(sDir);
            byte[] btData = new byte[3000];
            new Random(1).NextBytes(btData);
            File.WriteAllBytes(sDir + "RECEIPTC.UKE", btData);
            Assert.True(CM_Zip.Compress(sDir, "RECEIPTC.UKE", sRegUid));
            // With an empty third part the path is still /home/owl/dat/IF_IN/1311234567/test.zip,
            // with no doubled slash.
            string sTo = NT_TcpIp.MakeTcpPathPlus(TcpDirectory.IF_IN, "1311234567", "", "test.zip");
            Assert.Equal("/home/owl/dat/IF_IN/1311234567/test.zip", sTo);
            Assert.True(oTcp.SendFile(sDir + "RECEIPTC.UKE.zip", sTo));
            oTcp.SetPacketStruct(oTcp.RecvPacket(TcpInfo.OC_SENDFNAME), oTcp.psData);
            Assert.Equal(TcpInfoRlt.RT_OK, oTcp.psData.sResult);
            // The server stores what it receives under received followed by the target path, so
            // the two files must be equal byte for byte.
            Assert.Equal(File.ReadAllBytes(sDir + "RECEIPTC.UKE.zip"), File.ReadAllBytes(ServerFolder + "/received" + sTo));
            Assert.True(oTcp.TcpDisconnect());
            // Disconnecting clears sRegUid.
            Assert.Equal("", oTcp.sRegUid);
        }

        [Fact]
        public void RefusesAWrongPassword() {
            NT_TcpIp oTcp = SignOn("wrong");
            Assert.Equal(TcpInfoRlt.RT_NOTUSER, oTcp.psData.sResult);
            bool bResult = true;
            Assert.Equal("< 警告 >", CloseDialog(() => bResult = oTcp.DispayTcpResult(oTcp.psData.sResult)));
            Assert.False(bResult);
            Assert.Contains("(W) ユーザーIDまたはパスワードに誤りがあります。", LogText());
            oTcp.TcpDisconnect();
        }

        [Fact]
        public void DownloadsOnlyAPackageOfAnotherVersion() {
            // The package lands at InstallPath plus DownFile; the server offers a
            // password-protected zip under a folder named 9.9.9.
            string sPackage = CM_Folder.MakePath(Settings.Default.InstallPath, Settings.Default.DownFile);
            string sServerPackage = ServerFolder + "/packages/9.9.9/" + Settings.Default.DownFile;
            Directory.CreateDirectory(Path.GetDirectoryName(sServerPackage));
            using(ZipFile oZip = new ZipFile()) {
                oZip.Password = CM_Zip.Password;
                oZip.AddEntry(Settings.Default.InstallFile, new byte[5000]);
                oZip.Save(sServerPackage);
            }
            NT_TcpIp oTcp = SignOn("secret01");
            try {
                oTcp.SendPacket(TcpInfo.OC_VERSIONCHECK, Settings.Default.DownFile);
                Assert.True(oTcp.RecvVersionFile());
                Assert.Equal(File.ReadAllBytes(sServerPackage), File.ReadAllBytes(sPackage));
                Assert.True(CM_Zip.UnCompressByPasswd(sPackage));

                File.Delete(sPackage);
                // Renaming the folder to LastVersion makes the server hold the client's own
                // version, so RecvVersionFile still returns true but writes no file.
                Directory.Move(Path.GetDirectoryName(sServerPackage), ServerFolder + "/packages/" + Settings.Default.LastVersion);
                oTcp.SendPacket(TcpInfo.OC_VERSIONCHECK, Settings.Default.DownFile);
                Assert.True(oTcp.RecvVersionFile());
                Assert.False(File.Exists(sPackage));
            } finally {
                Directory.Delete(ServerFolder + "/packages", true);
                oTcp.TcpDisconnect();
            }
        }

        [Fact]
        public void StopsADownloadThatTheServerCutsShort() {
            TcpListener oListener = new TcpListener(IPAddress.Loopback, 0);
            oListener.Start();
            Socket oSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            oSocket.Connect(IPAddress.Loopback, ((IPEndPoint)oListener.LocalEndpoint).Port);
            NT_TcpIp oTcp = new NT_TcpIp();
            // Setting the private socket directly lets RecvVersionFile read from this local
            // connection without TcpConnect.
            typeof(NT_TcpIp).GetField("inSocket", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(oTcp, oSocket);
            using(Socket oServer = oListener.AcceptSocket()) {
                string sBody = "12345678新版.zip";
                // The reply is a 52-character header with opcode 03, then result 2000, body type
                // 1, a 4-digit body byte count and the body. The body is 18 bytes in UTF-8: 8
                // digits, 3 bytes for each of the two kanji and 4 for .zip. So the length prefix
                // is 52 + 9 + 18 = 79.
                string sReply = "1.0.0          VR00012.0.0                0302025000" + "20001" + System.Text.Encoding.UTF8.GetByteCount(sBody).ToString("D4") + sBody;
                oServer.Send(System.Text.Encoding.UTF8.GetBytes(System.Text.Encoding.UTF8.GetByteCount(sReply).ToString("D4") + sReply));
                Task<bool> oDownload = Task.Run(() => oTcp.RecvVersionFile());
                Thread.Sleep(500);
                // The 10 characters 0000005000 are followed by only 100 bytes before the close.
                // The download must end false within 10 seconds and leave a 100-byte 新版.zip, named
                // from the body after its first eight characters.
                oServer.Send(System.Text.Encoding.UTF8.GetBytes("0000005000" + new string('x', 100)));
                oServer.Close();
                Assert.True(oDownload.Wait(10000));
                Assert.False(oDownload.Result);
            }
            Assert.Equal(100, new FileInfo(CM_Folder.MakePath(Settings.Default.InstallPath, "新版.zip")).Length);
            oListener.Stop();
        }

        [Fact]
        public void ShowsEmsg010ForAWebUrlNotInTheTable() {
            // NT_NlbURL finds no entry for this WebUrl, so TcpConnect shows EMSG010 and returns
            // false.
            Settings.Default.WebUrl = "unknown.example/owl/";
            NT_TcpIp oTcp = new NT_TcpIp();
            oTcp.NT_NlbURL();
            bool bResult = true;
            Assert.Equal("< エラー >", CloseDialog(() => bResult = oTcp.TcpConnect()));
            Assert.False(bResult);
            Assert.Contains("(E) サーバーに接続できません。 C:\\VeldeRel\\cl_env.iniファイルを開いてWebUrlを確認してください。", LogText());
        }

        [Fact]
        public void CutsRepliesWithAndWithoutBody() {
            NT_TcpIp oTcp = new NT_TcpIp();
            PacketStruct oPacket = new PacketStruct();
            string sHead = "1.0.0          VR00012.0.0                0102025000";
            // Fields are cut by fixed widths: 4 for the length, 15 for the client version, 6, 15
            // for the server version and 6. Then come 2, 2, 2, 4, 4 for the result, 1 for the body
            // type, 4 for the body length, and the body. The prefix counts what follows it: 52 + 9
            // + 16 = 77.
            Assert.True(oTcp.SetPacketStruct("0077" + sHead + "100010016" + "0123456789abcdef", oPacket));
            Assert.Equal(new[] { "0077", "1.0.0          ", "VR0001", "2.0.0          ", "      ", "01", "02", "02", "5000", "1000", "1", "0016", "0123456789abcdef" },
                new[] { oPacket.Packetlen, oPacket.CVersion, oPacket.CPrepare, oPacket.SVersion, oPacket.SPrepare, oPacket.Opcode, oPacket.Subcode,
                        oPacket.RespFlag, oPacket.Timeout, oPacket.sResult, oPacket.sBodytype, oPacket.sBodylen, oPacket.sBodydata });
            // A body length of 0000 leaves sBodydata empty, and the prefix is 61 = 52 + 9.
            oTcp.SetPacketStruct("0061" + sHead + "201110000", oPacket);
            Assert.Equal("2011", oPacket.sResult);
            Assert.Equal("0000", oPacket.sBodylen);
            Assert.Equal("", oPacket.sBodydata);
            Assert.Equal("velde01,cc19fa7c61ccb377b53709ea57177eb2", NT_TcpIp.MakeTcpBodyData("velde01", oTcp.CreateMD5Hash("secret01")));
        }

        [Fact]
        public void ShowsErrorsOnlyForErrorResults() {
            NT_TcpIp oTcp = new NT_TcpIp();
            bool bResult = true;
            // An error code shows an error dialog and gives false, while RT_READY shows none, so
            // CloseDialog returns null and the call gives true.
            Assert.Equal("< エラー >", CloseDialog(() => bResult = oTcp.DispayTcpResult(TcpInfoRlt.RT_ETC_ERROR)));
            Assert.False(bResult);
            Assert.Null(CloseDialog(() => bResult = oTcp.DispayTcpResult(TcpInfoRlt.RT_READY)));
            Assert.True(bResult);
        }
    }
}
