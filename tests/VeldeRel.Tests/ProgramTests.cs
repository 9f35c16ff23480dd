/*
 * Runs Program.Main end to end through reflection. It does this once for a full submission and
 * once for each early stop on missing settings or arguments.
 */
using System.IO;
using System.Reflection;
using System.Text;
using Ionic.Zip;
using VeldeRel.Common;
using VeldeRel.Properties;
using Xunit;

namespace VeldeRel.Tests {
    public class ProgramTests : TestBase {
        /// <summary>
        /// Main を実行して最後のダイアログを閉じる
        /// </summary>
        /// <param name="sTitle">閉じるダイアログのタイトル</param>
        /// <returns>実行中に書かれたログ</returns>
        private static string RunMain(string sTitle, params string[] args) {
            MethodInfo oMain = typeof(Program).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            // Only the log written during this run is returned, found from the log's length before
            // it.
            int nLogLength = LogText().Length;
            Assert.Equal(sTitle, CloseDialog(() => oMain.Invoke(null, new object[] { args })));
            return LogText().Substring(nLogLength);
        }

        [Fact]
        public void SendsTheSampleMonth() {
            CM_Ini.Save();
            string sReceived = ServerFolder + "/received/home/owl/dat/IF_IN/1311234567/RECEIPTC.UKE.zip";
            File.Delete(sReceived);
            Assert.Contains("Information ; Message ; CM_DisplayMsg.CM_Show() ; (I) 送信が完了しました。", RunMain("< 情報 >", "secret01", "202611", "1"));
            string sLocal = Home + "/50811_1/RECEIPTC.UKE";
            Assert.Equal(OrcaTests.SampleUke, File.ReadAllText(sLocal, Encoding.GetEncoding("Shift_JIS")));
            // The server's copy must match the local zip byte for byte and hold the single entry
            // RECEIPTC.UKE.
            Assert.Equal(File.ReadAllBytes(sLocal + ".zip"), File.ReadAllBytes(sReceived));
            using(ZipFile oZip = ZipFile.Read(sReceived)) {
                Assert.Equal(new[] { "RECEIPTC.UKE" }, oZip.EntryFileNames);
            }
            // A complete run ends by disposing the logon record.
            Assert.False(File.Exists(Home + "/LoginInfo.txt"));
        }

        [Fact]
        public void StopsAtMissingSettings() {
            File.Delete(Home + "/cl_env.ini");
            Settings.Default.UserId = "";
            // With UserId empty, Main saves the ini file and stops before the password check.
            Assert.Contains("(W) 設定情報が未入力です。", RunMain("< 警告 >", "secret01", "202611", "1"));
            Assert.Contains("UserId=\r\n", File.ReadAllText(Home + "/cl_env.ini"));

            Settings.Default.UserId = "velde01";
            CM_Ini.Save();
            Assert.Contains("(W) パスワードが未入力です。", RunMain("< 警告 >", "", "202611", "1"));
            // Only the password is given, so the argument count check stops Main before any login
            // is logged.
            string sLog = RunMain("< 情報 >", "secret01");
            Assert.Contains("(I) 条件を確認してください。", sLog);
            Assert.DoesNotContain("Login()", sLog);
        }
    }
}
