/*
 * Checks that CM_Ini round-trips settings and single values through cl_env.ini in the test home
 * folder. Save writes a [Main] section with CRLF line ends, and Read restores every field. Read
 * leaves Settings untouched when the file is absent. WritePrivateProfile and GetPrivateProfile
 * round-trip ints, bools, DateTime to the millisecond, PointF and Rectangle.
 */
using System;
using System.Drawing;
using System.IO;
using VeldeRel.Common;
using VeldeRel.Properties;
using Xunit;

namespace VeldeRel.Tests {
    public class IniTests : TestBase {
        private static readonly string IniFile = Home + "/cl_env.ini";

        [Fact]
        public void SavesAndReadsBackTheSettings() {
            File.Delete(IniFile);
            Settings.Default.LogWrite = false;
            Settings.Default.OrcaDbName = "オルカ";
            CM_Ini.Save();
            Assert.Contains("[Main]\r\nUserId=velde01\r\nWebUrl=localhost:8080/owl/\r\n", File.ReadAllText(IniFile));

            // Blanking every field first means each expected value can only have come from the
            // file.
            Settings.Default.UserId = Settings.Default.WebUrl = Settings.Default.WebCmd = "";
            Settings.Default.OrcaDbSvr = Settings.Default.OrcaDbUser = Settings.Default.OrcaDbPass = Settings.Default.OrcaDbName = "";
            Settings.Default.LogWrite = true;
            CM_Ini.Read();
            Assert.Equal(new[] { "velde01", "localhost:8080/owl/", "LSServlet", "localhost", "orca", "orca", "オルカ" },
                new[] { Settings.Default.UserId, Settings.Default.WebUrl, Settings.Default.WebCmd, Settings.Default.OrcaDbSvr,
                        Settings.Default.OrcaDbUser, Settings.Default.OrcaDbPass, Settings.Default.OrcaDbName });
            Assert.False(Settings.Default.LogWrite);
        }

        [Fact]
        public void ReadWithoutTheFileKeepsTheSettings() {
            File.Delete(IniFile);
            Settings.Default.UserId = "kept";
            CM_Ini.Read();
            Assert.Equal("kept", Settings.Default.UserId);
            // Read must not create the file either.
            Assert.False(File.Exists(IniFile));
        }

        [Fact]
        public void ReadsEachTypeAsWritten() {
            DateTime dtStamp = new DateTime(2026, 12, 18, 9, 5, 6, 789);
            CM_Ini.WritePrivateProfile("Test", "Count", 41);
            // Writing the same key twice replaces the value, so the file holds a single Count=42
            // line.
            CM_Ini.WritePrivateProfile("Test", "Count", 42);
            CM_Ini.WritePrivateProfile("Test", "On", true);
            CM_Ini.WritePrivateProfile("Test", "Stamp", dtStamp);
            CM_Ini.WritePrivateProfile("Test", "Pos", new PointF(3.5f, 4.25f));
            CM_Ini.WritePrivateProfile("Test", "Rect", new Rectangle(1, 2, 30, 40));
            // A null value is written as an empty entry, so reading it gives "" rather than the
            // default; only a missing key or section falls back to the default.
            CM_Ini.WritePrivateProfile("Test", "Null", null);
            Assert.Equal(42, CM_Ini.GetPrivateProfile("Test", "Count", 0));
            Assert.Single(File.ReadAllLines(IniFile), "Count=42");
            Assert.True(CM_Ini.GetPrivateProfile("Test", "On", false));
            Assert.Equal(dtStamp, CM_Ini.GetPrivateProfile("Test", "Stamp", DateTime.MinValue));
            Assert.Equal(new PointF(3.5f, 4.25f), CM_Ini.GetPrivateProfile("Test", "Pos", new PointF()));
            Assert.Equal(new Rectangle(1, 2, 30, 40), CM_Ini.GetPrivateProfile("Test", "Rect", new Rectangle()));
            Assert.Equal("", CM_Ini.GetPrivateProfile("Test", "Null", "default"));
            Assert.Equal("default", CM_Ini.GetPrivateProfile("Test", "Missing", "default"));
            Assert.Equal("default", CM_Ini.GetPrivateProfile("Missing", "Count", "default"));
        }
    }
}
