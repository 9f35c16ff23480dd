/*
 * Prepares shared state for every test class that derives from this one. The static constructor
 * runs once, before any test. It copies the test assembly's applicationSettings into
 * Settings.Default, empties the Home folder, recreates its Log subfolder and installs Program.Log
 * and Program.Message. The instance constructor runs before each test, because xUnit builds a new
 * test-class instance per test, and it resets the user settings. Parallel test runs are turned off
 * for the assembly because all tests share Settings.Default and the Home folder.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VeldeRel.Common;
using VeldeRel.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VeldeRel.Tests {
    /// <summary>
    /// テスト共通: テストの App.config の設定、スタンドインへの接続設定、ログとダイアログ
    /// </summary>
    public abstract class TestBase {
        /// <summary>
        /// TCP サーバー代替 (stubs/tcpserver.py) のフォルダ
        /// </summary>
        protected const string ServerFolder = "/tmp/VeldeRelServer";

        /// <summary>
        /// The settings must be copied first, because Home reads Settings.Default.HomeFolderPath.
        /// </summary>
        static TestBase() {
            // Mono の設定プロバイダーは入口アセンブリの .config しか読まず、テストホストには入口アセンブリが無い:
            // テストの App.config のパスを Settings に移す
            ClientSettingsSection oSection = (ClientSettingsSection)ConfigurationManager.GetSection("applicationSettings/VeldeRel.Properties.Settings");
            foreach(SettingElement oSetting in oSection.Settings) {
                // ValueXml.InnerText is the text inside the setting's value element, so every
                // setting is copied as a string.
                Settings.Default[oSetting.Name] = oSetting.Value.ValueXml.InnerText;
            }
            // The recursive delete leaves nothing from earlier runs, so file counts and existence
            // checks in tests see only their own files.
            if(Directory.Exists(Home)) {
                Directory.Delete(Home, true);
            }
            Directory.CreateDirectory(Home + "/Log");
            Program.Log = new CM_Log();
            Program.Message = new CM_DisplayMsg();
        }

        /// <summary>
        /// 各テストの前: スタンドインに向けた利用者設定
        /// </summary>
        protected TestBase() {
            // These values are set again for each test, which undoes any change an earlier test
            // made to them.
            Settings.Default.UserId = "velde01";
            Settings.Default.WebUrl = "localhost:8080/owl/";
            Settings.Default.WebCmd = "LSServlet";
            Settings.Default.LogWrite = true;
            Settings.Default.OrcaDbSvr = "localhost";
            Settings.Default.OrcaDbUser = "orca";
            Settings.Default.OrcaDbPass = "orca";
            Settings.Default.OrcaDbName = "orca";
        }

        protected static string Home {
            get { return Settings.Default.HomeFolderPath; }
        }

        /// <summary>
        /// ログフォルダの全ログ
        /// </summary>
        protected static string LogText() {
            // Directory.GetFiles throws if Home/Log is missing, which is why the static
            // constructor creates it. Files are joined in path order.
            return string.Concat(Directory.GetFiles(Home + "/Log", "CL_log*.log").OrderBy(s => s).Select(File.ReadAllText));
        }

        /// <summary>
        /// 処理中に開いたダイアログを別スレッドから閉じる
        /// </summary>
        /// <returns>閉じたダイアログのタイトル (開かなければ null)</returns>
        protected static string CloseDialog(Action oAction) {
            // Both locals are captured by the closer thread and by this thread, with no lock.
            string sTitle = null;
            bool bDone = false;
            Thread oCloser = new Thread(() => {
                // The thread stops after it closes one form or after the action has finished.
                // Because the check comes before the sleep, one last pass can still run after
                // bDone is set.
                while(sTitle == null && !bDone) {
                    Thread.Sleep(100);
                    foreach(Form oForm in Application.OpenForms.Cast<Form>().ToArray()) {
                        // Invoke runs the close on the thread that owns the form. If several forms
                        // are open in one pass, the last one's title is kept.
                        oForm.Invoke((MethodInvoker)(() => { sTitle = oForm.Text; oForm.Close(); }));
                    }
                }
            });
            oCloser.IsBackground = true;
            oCloser.Start();
            try {
                oAction();
            } finally {
                // This runs in a finally block, so the closer thread also stops when the action
                // throws. Join makes sure sTitle is final before it is returned.
                bDone = true;
                oCloser.Join();
            }
            return sTitle;
        }
    }
}
