/*
 * Exercises the ApplicationData file helpers against real disk paths: building names under the
 * tool's data folder (with optional subfolders), handling a name that already exists, renaming,
 * copying and deleting, making folders, probing write access, and saving an object to XML and
 * loading it back. The last test drives the host's library-path table through a
 * UIControlledApplication instance. Paths are compared after turning backslashes into forward
 * slashes, so the assertions hold whichever separator the helpers return.
 */
using System.IO;
using System.Linq;
using Autodesk.Revit.UI;
using RalnoDor.Utilities.AppDomainUtils;
using Xunit;

namespace RalnoDor.Tests.Utilities
{
    /// <summary>
    /// Plain public class with a default constructor and settable properties, used as the object
    /// written to XML and read back.
    /// </summary>
    public class SavedSettings
    {
        public string Name { get; set; }

        public int Count { get; set; }
    }

    /// <summary>
    /// Per-user files of part 006: names, the "already exists" rules, XML save and load, and the host's library paths.
    /// </summary>
    public class ApplicationDataTests : AddInTestBase
    {
        /// <summary>
        /// Writes the file's own name as its content, so a later read shows which file a rename or
        /// copy came from; "Old.txt" is read back at the end of the rename and copy steps.
        /// </summary>
        private static string Write(string fileName)
        {
            var path = ApplicationData.GetFileName(fileName, false);
            File.WriteAllText(path, fileName);
            return path;
        }

        [Fact]
        public void AnObjectIsSavedAsXmlAndLoadedBack()
        {
            ApplicationData.SerializeXml(new SavedSettings() { Name = "walls", Count = 3 }, "Settings.xml");
            var loaded = (SavedSettings)ApplicationData.DeserializeXml(typeof(SavedSettings), "Settings.xml");
            Assert.Equal(("walls", 3), (loaded.Name, loaded.Count));
            // The saved file must sit under the tool's data folder, which shows that SerializeXml
            // and GetFilePath resolve a bare name to the same place.
            Assert.StartsWith(ApplicationData.GetApplicationDataAndToolFolder(), ApplicationData.GetFilePath("Settings.xml").Replace('\\', '/'));

            // A file that was never written loads as null rather than throwing.
            Assert.Null(ApplicationData.DeserializeXml(typeof(SavedSettings), "Missing.xml"));
            File.WriteAllText(ApplicationData.GetFilePath("Settings.xml"), "<broken");
            // With the extra true argument, a file holding malformed XML also loads as null.
            Assert.Null(ApplicationData.DeserializeXml(typeof(SavedSettings), "Settings.xml", true));
        }

        [Fact]
        public void AFileNameMayCarryFolders()
        {
            var path = ApplicationData.GetFileName(@"Sub\Settings.xml", false);
            Assert.Equal(Path.Combine(ApplicationData.GetApplicationDataAndToolFolder(), "Sub", "Settings.xml"), path.Replace('\\', '/'));
            // Asking for the name is enough to create the "Sub" folder; nothing writes to it
            // first.
            Assert.True(Directory.Exists(Path.GetDirectoryName(path.Replace('\\', '/'))));
        }

        [Fact]
        public void AnExistingFileIsKeptDeletedOrNumbered()
        {
            var path = Write("Report.txt");

            // Report.txt now exists; with None the same path comes back and the file is left in
            // place.
            Assert.Equal(path, ApplicationData.GetFileName("Report.txt", ApplicationData.FileExistsAction.None));
            Assert.True(File.Exists(path));
            // AddIndex returns Report1.txt without creating it, so the next step writes
            // Report1.txt by hand to push the following call on to Report2.txt.
            Assert.EndsWith("Report1.txt", ApplicationData.GetFileName("Report.txt", ApplicationData.FileExistsAction.AddIndex));
            Write("Report1.txt");
            Assert.EndsWith("Report2.txt", ApplicationData.GetFileName("Report.txt", ApplicationData.FileExistsAction.AddIndex));
            // Both Report.txt and Report1.txt exist here, yet DeleteOrAddIndex deletes the
            // original and returns its plain name instead of numbering it.
            Assert.Equal(path, ApplicationData.GetFileName("Report.txt", ApplicationData.FileExistsAction.DeleteOrAddIndex));
            Assert.False(File.Exists(path));
            Write("Report.txt");
            Assert.Equal(path, ApplicationData.GetFileName("Report.txt", ApplicationData.FileExistsAction.Delete));
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void FilesAreRenamedCopiedAndDeleted()
        {
            Write("Old.txt");
            ApplicationData.RenameFile("Old.txt", "New.txt");
            Assert.False(File.Exists(ApplicationData.GetFilePath("Old.txt")));
            Assert.Equal("Old.txt", File.ReadAllText(ApplicationData.GetFilePath("New.txt")));

            var copy = ApplicationData.CopyFile2IsolatedStorage(ApplicationData.GetFilePath("New.txt"), "Copy.txt");
            Assert.Equal("Old.txt", File.ReadAllText(copy));
            // A source that does not exist gives an empty string instead of a path.
            Assert.Equal(string.Empty, ApplicationData.CopyFile2IsolatedStorage(Path.Combine(LicenceFolder, "missing.txt"), "Copy.txt"));

            ApplicationData.DeleteFile("New.txt");
            Assert.False(File.Exists(ApplicationData.GetFilePath("New.txt")));
        }

        [Fact]
        public void FoldersAreMadeWhereAsked()
        {
            var folder = ApplicationData.GetFolderInApplicationDataAndToolFolder("Cache");
            Assert.True(Directory.Exists(folder));
            // Without the second argument the tool folder is only named, not created; passing true
            // makes it.
            Assert.False(Directory.Exists(ApplicationData.GetApplicationDataAndToolFolder("OtherTool")));
            Assert.True(Directory.Exists(ApplicationData.GetApplicationDataAndToolFolder("OtherTool", true)));

            // The "new" folder under LicenceFolder does not exist yet; the write on the next line
            // succeeds only because GetFileNameInFolder creates it.
            var file = ApplicationData.GetFileNameInFolder("file.xml", Path.Combine(LicenceFolder, "new"), ApplicationData.FileExistsAction.None);
            File.WriteAllText(file, "x");
            Assert.Equal("x", File.ReadAllText(Path.Combine(LicenceFolder, "new", "file.xml")));
        }

        [Fact]
        public void AFolderIsWritableWhereATestFileCanBeWrittenAndDeleted()
        {
            Assert.True(ApplicationData.CheckWritePermissionsInApplicationDataFolder(LicenceFolder));
            Assert.True(ApplicationData.CheckWritePermissionsInApplicationDataFolder());
            // A folder that does not exist yet still reports as writable.
            Assert.True(ApplicationData.CheckWritePermissionsInApplicationDataFolder(Path.Combine(LicenceFolder, "missing")));
            // None of the checks above leaves its test file behind.
            Assert.Empty(Directory.GetFiles(LicenceFolder));

            // A folder already where the test file goes: it can't be written.
            Directory.CreateDirectory(Path.Combine(LicenceFolder, "test_Permissions.txt"));
            Assert.False(ApplicationData.CheckWritePermissionsInApplicationDataFolder(LicenceFolder));
        }

        [Fact]
        public void TheHostKeepsOneLibraryPathAName()
        {
            var application = new UIControlledApplication();
            // Seeds the host with a "Doors" entry, a "T4R Doors" entry and an unrelated "Windows"
            // entry.
            application.ControlledApplication.SetLibraryPaths(new System.Collections.Generic.Dictionary<string, string>() { ["Doors"] = "old", ["T4R Doors"] = "older", ["Windows"] = "w" });

            ApplicationData.SetLibraryPaths(application, "Doors", "/library/doors");
            // Setting "Doors" drops both old door entries and stores the path under "T4B Doors",
            // while "Windows" is left as it was.
            Assert.Equal(new[] { "T4B Doors=/library/doors", "Windows=w" }, application.ControlledApplication.GetLibraryPaths().Select(x => $"{x.Key}={x.Value}").OrderBy(x => x));

            // A second call replaces the value under the same key rather than adding another
            // entry.
            ApplicationData.SetLibraryPaths(application, "Doors", "/library/doors2");
            Assert.Equal("/library/doors2", application.ControlledApplication.GetLibraryPaths()["T4B Doors"]);

            // Removing "Doors" clears the "T4B Doors" entry, leaving only "Windows".
            ApplicationData.RemoveFromLibraryPath(application, "Doors");
            Assert.Equal(new[] { "Windows" }, application.ControlledApplication.GetLibraryPaths().Keys);
        }
    }
}
