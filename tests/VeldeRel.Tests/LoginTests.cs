/*
 * Exercises CM_LoginManager against the test servlet, and CM_LoginFile's logon record. Login's
 * result tells whether the servlet answered, and ValidLogin whether it accepted the user. A wrong
 * password gives true and false, while no server gives false for both.
 */
using System.IO;
using System.Net;
using VeldeRel.Common;
using VeldeRel.Properties;
using Xunit;

namespace VeldeRel.Tests {
    public class LoginTests : TestBase {
        [Fact]
        public void LogsInAKnownUser() {
            // Without a trailing slash the built URL is unchanged, since NT_Servlet.Login trims
            // and adds one.
            Settings.Default.WebUrl = "localhost:8080/owl";
            CM_LoginManager oLogin = new CM_LoginManager();
            Assert.True(oLogin.Login("velde01", "secret01"));
            Assert.True(oLogin.ValidLogin);
            Assert.Equal("velde01", oLogin.UserId);
            Assert.Contains("Login() sHospCd=1312345670", LogText());
        }

        [Fact]
        public void RefusesAWrongPassword() {
            CM_LoginManager oLogin = new CM_LoginManager();
            Assert.True(oLogin.Login("velde01", "wrong"));
            Assert.False(oLogin.ValidLogin);
        }

        [Fact]
        public void FailsWithoutAServer() {
            // The POST to this port fails, and the logged URL shows WebCmd appended after the
            // single slash.
            Settings.Default.WebUrl = "localhost:8089/owl/";
            CM_LoginManager oLogin = new CM_LoginManager();
            Assert.False(oLogin.Login("velde01", "secret01"));
            Assert.False(oLogin.ValidLogin);
            Assert.Contains("Error ; Servlet ; NT_Servlet.Login() ; http://localhost:8089/owl/LSServlet", LogText());
        }

        [Fact]
        public void KeepsTheLogonRecordUntilDisposed() {
            CM_LoginFile oFile = new CM_LoginFile();
            Assert.True(oFile.Create());
            string sInfo = oFile.LF_GetInfomation();
            Assert.Contains("コンピューター名: " + Dns.GetHostName(), sInfo);
            Assert.Contains("ユーザーID: velde01", sInfo);
            Assert.Matches(@"使用開始日時: R\d\d\.\d\d\.\d\d \d\d:\d\d", sInfo);
            // Dispose deletes LoginInfo.txt and leaves the information text empty.
            oFile.Dispose();
            Assert.False(File.Exists(Home + "/LoginInfo.txt"));
            Assert.Equal("", oFile.LF_GetInfomation());
        }
    }
}
