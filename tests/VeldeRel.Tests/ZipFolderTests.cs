/*
 * Tests CM_Zip and the folder helpers in CM_Folder and DL_FolderList against real files under
 * Home. DotNetZip (Ionic.Zip) is used independently, either to build the input archives or to read
 * back what CM_Zip produced. Each zip test works in its own subfolder made by NewFolder.
 * Data-folder names, the temp path and path joining are checked against expected strings. Copying
 * and file listing are checked on a small tree with one file at the top and one in a subfolder.
 */
using System.Collections.Generic;
using System.IO;
using Ionic.Zip;
using VeldeRel.Common;
using VeldeRel.DataList;
using VeldeRel.Properties;
using Xunit;

namespace VeldeRel.Tests {
    public class ZipFolderTests : TestBase {
        /// <summary>
        /// Deletes any leftover folder of this name and creates it empty, so a rerun does not see
        /// old archives or extracted files.
        /// </summary>
        private static string NewFolder(string sName) {
            string sPath = Home + "/" + sName;
            if(Directory.Exists(sPath)) {
                Directory.Delete(sPath, true);
            }
            Directory.CreateDirectory(sPath);
            return sPath;
        }

        [Fact]
        public void CompressesWithThePasswordGiven() {
            string sDir = NewFolder("zip");
            File.WriteAllText(sDir + "/RECEIPTC.UKE", "IR,1");
            // CM_Zip.Compress is expected to write "RECEIPTC.UKE.zip" beside the source file and
            // to encrypt the entry with the given password.
            Assert.True(CM_Zip.Compress(sDir, "RECEIPTC.UKE", "reguid01"));
            using(ZipFile oZip = ZipFile.Read(sDir + "/RECEIPTC.UKE.zip")) {
                ZipEntry oEntry = oZip["RECEIPTC.UKE"];
                Assert.True(oEntry.UsesEncryption);
                MemoryStream oStream = new MemoryStream();
                oEntry.ExtractWithPassword(oStream, "reguid01");
                // Comparing the decoded bytes shows the entry round-trips exactly with that
                // password.
                Assert.Equal("IR,1", System.Text.Encoding.UTF8.GetString(oStream.ToArray()));
            }
        }

        [Fact]
        public void UnCompressesAZipHoldingItsFolder() {
            string sDir = NewFolder("unzip");
            using(ZipFile oZip = new ZipFile()) {
                oZip.AddEntry("pkg/a.txt", "a");
                oZip.Save(sDir + "/pkg.zip");
            }
            // pkg.zip holds its file under a folder named after the archive, so it is expected to
            // extract to sDir/pkg. other.zip holds b.txt with no folder, so it is expected to
            // return false.
            Assert.True(CM_Zip.UnCompress(sDir + "/pkg.zip"));
            Assert.Equal("a", File.ReadAllText(sDir + "/pkg/a.txt"));
            using(ZipFile oZip = new ZipFile()) {
                oZip.AddEntry("b.txt", "b");
                oZip.Save(sDir + "/other.zip");
            }
            Assert.False(CM_Zip.UnCompress(sDir + "/other.zip"));
        }

        [Fact]
        public void UnCompressesByPasswdUntilInstallFileIsThere() {
            string sDir = NewFolder("setup");
            using(ZipFile oZip = new ZipFile()) {
                // The password is set before the entries are added, so both entries are encrypted.
                // The same ZipFile is saved twice: readme.zip holds only readme.txt, and setup.zip
                // holds readme.txt plus the install file.
                oZip.Password = CM_Zip.Password;
                oZip.AddEntry("readme.txt", "r");
                oZip.Save(sDir + "/readme.zip");
                oZip.AddEntry(Settings.Default.InstallFile, "exe");
                oZip.Save(sDir + "/setup.zip");
            }
            // Without the install file the call is expected to return false. With it, the call
            // returns true and the file lands beside the archive.
            Assert.False(CM_Zip.UnCompressByPasswd(sDir + "/readme.zip"));
            Assert.True(CM_Zip.UnCompressByPasswd(sDir + "/setup.zip"));
            Assert.Equal("exe", File.ReadAllText(sDir + "/" + Settings.Default.InstallFile));
        }

        [Fact]
        public void MakesDataFoldersCopiesAndListsFiles() {
            // "50812" and 1 are expected to give the folder name "50812_1", which MakeFolderUKE
            // creates directly under Home.
            string sPath = CM_Folder.MakeFolderUKE(DL_FolderList.MakeGyymmFolderName("50812", 1));
            Assert.Equal(Home + "/50812_1", sPath);
            Assert.True(Directory.Exists(sPath));
            Assert.Equal(Home + "/TEMP_" + System.Environment.MachineName, DL_FolderList.MakeTempDirPath());
            Assert.True(DL_FolderList.IsValid());
            // Empty segments are expected to be skipped, so "a", "b", "", "c" joins as "a/b/c".
            Assert.Equal("a/b/c", CM_Folder.MakePath("a", "b", "", "c"));

            string sSrc = NewFolder("src");
            Directory.CreateDirectory(sSrc + "/sub");
            File.WriteAllText(sSrc + "/a.uke", "a");
            File.WriteAllText(sSrc + "/sub/b.txt", "b");
            string sDest = Home + "/dest";
            Assert.True(DL_FolderList.CopyFolder(sSrc, sDest));
            // A second copy onto the existing destination is also expected to succeed.
            Assert.True(DL_FolderList.CopyFolder(sSrc, sDest));
            Assert.Equal("b", File.ReadAllText(sDest + "/sub/b.txt"));
            // Both counts cover only the top level: a.uke counts, but sub/b.txt does not, so
            // ".txt" gives 0.
            Assert.Equal(1, DL_FolderList.GetFileCount(sDest));
            Assert.Equal(1, DL_FolderList.GetExtFileCount(sDest, ".uke"));
            Assert.Equal(0, DL_FolderList.GetExtFileCount(sDest, ".txt"));
            // GetAllMarkFile looks into subfolders: with null it returns both files. With "B.TXT"
            // it returns only sub/b.txt, so the name match ignores case.
            Assert.Equal(2, DL_FolderList.GetAllMarkFile(sDest, null).Count);
            Assert.Equal(new List<string> { sDest + "/sub/b.txt" }, DL_FolderList.GetAllMarkFile(sDest, new List<string> { "B.TXT" }));
        }
    }
}
