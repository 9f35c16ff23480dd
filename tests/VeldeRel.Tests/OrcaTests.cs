/*
 * Checks DL_OrcaData against a test database: the connection test, writing a month's IR, RE and GO
 * records into one Shift_JIS UKE file, a month without rows, and a refused login.
 */
using System.IO;
using System.Text;
using VeldeRel.DataList;
using VeldeRel.Properties;
using Xunit;

namespace VeldeRel.Tests {
    public class OrcaTests : TestBase {
        /// <summary>
        /// stubs/orca.sql の 202611・提出先 1 から作る UKE ファイル
        /// </summary>
        internal const string SampleUke =
            "IR,1,13,1,1234567,,ベルデ内科クリニック,202612,00,\r\n" +
            "RE,1,1112,202611,山田　太郎,1,3350101,,,,,,,00001,,,,,,,,,\r\n" +
            "HO,06132013,７８９,０１２,2,1250,,\r\n" +
            "SI,13,1,113001810,,225,1,,\r\n" +
            "RE,2,1112,202611,鈴木　花子,2,4601215,,,,,,,00002,,,,,,,,,\r\n" +
            "HO,06132013,１２３,４５６,1,312,,\r\n" +
            "SY,4660007,20261105,1,,,,\r\n" +
            "SI,11,1,111000110,,288,1,,\r\n" +
            "GO,2,1562,99";

        /// <summary>
        /// Gives a fresh path in the test home, creating the folder and removing any file a
        /// previous test left.
        /// </summary>
        private static string NewUkeFile() {
            Directory.CreateDirectory(Home + "/orca");
            string sFile = Home + "/orca/RECEIPTC.UKE";
            File.Delete(sFile);
            return sFile;
        }

        [Fact]
        public void TestsTheConnection() {
            DL_OrcaData oOrca = new DL_OrcaData();
            Assert.True(oOrca.OrcaConnectTest("localhost", "orca", "orca", "orca"));
            Assert.False(oOrca.OrcaConnectTest("localhost", "orca", "wrong", "orca"));
            Assert.False(oOrca.OrcaConnectTest("localhost", "", "orca", "orca"));
        }

        [Fact]
        public void WritesTheUkeFileOfTheMonth() {
            string sFile = NewUkeFile();
            DL_OrcaData oOrca = new DL_OrcaData();
            string sCstmId;
            // The three calls build SampleUke in order, each adding its records to the same file.
            Assert.True(oOrca.DL_GetIR(sFile, "202611", "1", out sCstmId));
            Assert.True(oOrca.DL_GetRE(sFile, "202611", "1"));
            Assert.True(oOrca.DL_GetGO(sFile));
            Assert.Equal("1311234567", sCstmId);
            Assert.Equal(SampleUke, File.ReadAllText(sFile, Encoding.GetEncoding("Shift_JIS")));
            // Nothing is returned to check; its rows are looked for in the log.
            oOrca.DL_GetAllIR();
            Assert.Contains("DL_GetAllIR() : 1002,0312345678,*,20260101,99999999", LogText());
        }

        [Fact]
        public void FindsNothingForAMonthWithoutRows() {
            string sFile = NewUkeFile();
            DL_OrcaData oOrca = new DL_OrcaData();
            string sCstmId;
            Assert.False(oOrca.DL_GetIR(sFile, "202501", "1", out sCstmId));
            Assert.False(oOrca.DL_GetRE(sFile, "202612", "1"));
            // With no IR row the customer id comes back empty and no file is created, yet DL_GetGO
            // still writes a trailer with zero counts.
            Assert.Equal("", sCstmId);
            Assert.False(File.Exists(sFile));
            oOrca.DL_GetGO(sFile);
            Assert.Equal("GO,0,0,99", File.ReadAllText(sFile));
        }

        [Fact]
        public void ShowsTheErrorWhenTheDatabaseRefuses() {
            // DL_GetRE takes its connection from Settings, unlike OrcaConnectTest, so a wrong
            // OrcaDbPass here makes it return false.
            Settings.Default.OrcaDbPass = "wrong";
            bool bResult = true;
            Assert.Equal("", CloseDialog(() => bResult = new DL_OrcaData().DL_GetRE(NewUkeFile(), "202611", "1")));
            Assert.False(bResult);
        }
    }
}
