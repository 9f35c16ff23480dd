/*
 * Checks CM_DisplayMsg and CM_Log. Each message kind shows a dialog titled by its kind and writes
 * a log line of level, log id, caller and text. Unknown ids and failed Asserts log errors.
 * LogWrite off suppresses ordinary lines but not strong ones, and log files are pruned by date and
 * renewed by size.
 */
using System;
using System.IO;
using VeldeRel.Common;
using VeldeRel.Properties;
using Xunit;

namespace VeldeRel.Tests {
    public class MessageLogTests : TestBase {
        [Fact]
        public void ShowsAndLogsWarningAndErrorMessages() {
            // CloseDialog returns the title of the dialog it closed; W messages get the warning
            // title and E messages the error title.
            Assert.Equal("< 警告 >", CloseDialog(() => Program.Message.CM_Show(CM_DspMsgId.WMSG002)));
            Assert.Equal("< エラー >", CloseDialog(() => Program.Message.CM_Show(CM_DspMsgId.EMSG003)));
            string sLog = LogText();
            Assert.Contains("Warning ; Message ; CM_DisplayMsg.CM_Show() ; (W) パスワードが未入力です。", sLog);
            Assert.Contains("Error ; Message ; CM_DisplayMsg.CM_Show() ; (E) ORCAサーバーに接続できません。環境設定を確認してください。", sLog);
        }

        [Fact]
        public void PlaysTheWavBeforeTheDialog() {
            string sWav = Settings.Default.CompleteWavPath;
            // Writes a minimal WAV by hand: a RIFF size of 36 plus 800 data bytes, a 16-byte PCM
            // format block for mono 8000 Hz 8-bit, then 800 zero data bytes.
            using(BinaryWriter oWriter = new BinaryWriter(File.Create(sWav))) {
                oWriter.Write(System.Text.Encoding.ASCII.GetBytes("RIFF"));
                oWriter.Write(36 + 800);
                oWriter.Write(System.Text.Encoding.ASCII.GetBytes("WAVEfmt "));
                oWriter.Write(16); oWriter.Write((short)1); oWriter.Write((short)1); oWriter.Write(8000); oWriter.Write(8000); oWriter.Write((short)1); oWriter.Write((short)8);
                oWriter.Write(System.Text.Encoding.ASCII.GetBytes("data"));
                oWriter.Write(800);
                oWriter.Write(new byte[800]);
            }
            Assert.Equal("< 情報 >", CloseDialog(() => Program.Message.CM_Show(CM_DspMsgId.IMSG016, true)));
            File.Delete(sWav);
        }

        [Fact]
        public void UnknownMessageIsEmptyAndAsserted() {
            Assert.Equal("", Program.Message.CM_GetDspMsg((CM_DspMsgId)999));
            Assert.Matches("Error ; None ; .* ; メッセージを取得できません", LogText());
        }

        [Fact]
        public void WritesLogLinesAndFailedAssertions() {
            string sId = Guid.NewGuid().ToString("N");
            Program.Log.LG_Log("line " + sId);
            // Assert with true writes nothing; with false it logs the message at Error level.
            Program.Log.Assert(true, "kept " + sId);
            Program.Log.Assert(false, "failed " + sId);
            string sLog = LogText();
            Assert.Matches(@"\[\d{4}-\d\d-\d\d \d\d:\d\d:\d\d:\d{3}\] : line " + sId, sLog);
            Assert.DoesNotContain("kept " + sId, sLog);
            Assert.Matches("Error ; None ; .* ; failed " + sId, sLog);
        }

        [Fact]
        public void LogWriteOffKeepsOnlyStrongLines() {
            string sId = Guid.NewGuid().ToString("N");
            Settings.Default.LogWrite = false;
            Program.Log.LG_Log("plain " + sId);
            Program.Log.LG_LogStrong("strong " + sId);
            string sLog = LogText();
            Assert.DoesNotContain("plain " + sId, sLog);
            Assert.Contains("strong " + sId, sLog);
        }

        [Fact]
        public void DeletesOnlyLogsOlderThanLogCountMax() {
            Program.Log.LG_Log("today");
            // Log files are named CL_log plus yyyyMMdd and two more digits; the year-2000 file
            // falls outside the kept range while yesterday's falls inside it.
            string sOld = Home + "/Log/CL_log2000010100.log";
            string sRecent = Home + "/Log/CL_log" + DateTime.Now.AddDays(-1).ToString("yyyyMMdd") + "00.log";
            File.WriteAllText(sOld, "old");
            File.WriteAllText(sRecent, "recent");
            Program.Log.LG_DeleteFile();
            Assert.False(File.Exists(sOld));
            Assert.True(File.Exists(sRecent));
        }

        [Fact]
        public void RenewsAnOversizeLogNmAtConstruction() {
            decimal nNo = Settings.Default.LogNo;
            string sLogNM = Settings.Default.LogNM;
            // This is one byte over LogSizeMax megabytes, e.g. 1,048,577 bytes if LogSizeMax is 1,
            // so the constructor must renew it.
            File.WriteAllBytes(sLogNM, new byte[(int)(Settings.Default.LogSizeMax * 1024 * 1024) + 1]);
            new CM_Log();
            Assert.False(File.Exists(sLogNM));
            // The old file keeps the LogNo it had as a two-digit suffix, e.g. ".03.log" for 3, and
            // LogNo then advances, wrapping to 1 once it has reached LogCountMax.
            Assert.True(File.Exists(string.Format("{0}.{1:00}.log", sLogNM, nNo)));
            Assert.Equal(nNo < Settings.Default.LogCountMax ? nNo + 1 : 1, Settings.Default.LogNo);
        }
    }
}
