/*
 * Exercises the XML persistence layer by writing Layout objects into a temporary folder and
 * reading them back through full-file readers, fallback chains and readers of one element inside a
 * larger file. It then checks the repositories built on those readers: single-file, directory and
 * configuration-folder. xUnit creates a new instance for each test, so each test gets a fresh
 * GUID-named folder from the field initializer, and Dispose deletes it.
 * LayoutFolderRepository.Folder is static and shared across tests, so each test that uses it sets
 * it first. Layout is the stored item, Project a wrapping document that contains one, and
 * DefaultLayout the object repositories fall back to.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RalnoDor.Repository.Common;
using RalnoDor.Repository.Configuration;
using RalnoDor.Repository.Data.Factory.Interfaces;
using RalnoDor.Repository.Data.Xml.Implemantations;
using RalnoDor.Repository.Data.Xml.Interfaces;
using RalnoDor.Repository.Repositories.Implementations;
using RalnoDor.Repository.Repositories.Interfaces;
using Tallenex.Revit.SmartBrowserDock.Common.Construction;
using Xunit;

namespace RalnoDor.Tests.Repository
{
    /// <summary>
    /// The stored item; ConfigurationName is what configuration repositories report and look up,
    /// and Width tells one saved copy from another.
    /// </summary>
    public class Layout : IXmlConfiguration, IXmlConfigurationWithPersistance<Layout>
    {
        public string ConfigurationName { get; set; }

        public int Width { get; set; }
    }

    /// <summary>
    /// Matches the shape of the file in the partial-reader test: a Name element followed by a
    /// Layout element, so the whole file can be read back after one element is replaced.
    /// </summary>
    public class Project
    {
        public string Name { get; set; }

        public Layout Layout { get; set; }
    }

    /// <summary>
    /// Gives a layout named "Default" with width 1, which the repositories return when no file
    /// exists yet.
    /// </summary>
    public class DefaultLayout : IFactory<Layout>
    {
        public Layout Construct() => new Layout() { ConfigurationName = "Default", Width = 1 };
    }

    /// <summary>
    /// A generic repository whose folder is whatever the static field holds when the repository is
    /// constructed.
    /// </summary>
    public class LayoutFolderRepository : GenericRepository<Layout>
    {
        /// <summary>
        /// Static, so it must be set before each construction; the tests show that the folder
        /// exists as soon as the constructor returns.
        /// </summary>
        public static string Folder;

        public override string GetPath() => Folder;
    }

    /// <summary>
    /// Objects kept as XML files: readers, and the single-file, directory and configuration-folder repositories
    /// (part 007).
    /// </summary>
    public class RepositoryTests : IDisposable
    {
        /// <summary>
        /// Creating the folder here also creates the shared "RalnoDor.Tests" parent, and the GUID
        /// keeps each test's files apart.
        /// </summary>
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "RalnoDor.Tests", Guid.NewGuid().ToString())).FullName;

        /// <summary>
        /// Recursive, so subfolders such as "sub" and "layouts" that tests create are removed too.
        /// </summary>
        public void Dispose() => Directory.Delete(_folder, true);

        private string PathOf(string name) => Path.Combine(_folder, name);

        /// <summary>
        /// Writes through the same full reader used by the code under test, so the fixture files
        /// have the format those readers expect.
        /// </summary>
        private void WriteLayout(string fileName, string name, int width)
        {
            new XmlFullReader<Layout>(PathOf(fileName)).SerializeItem(new Layout() { ConfigurationName = name, Width = width });
        }

        [Fact]
        public void AnObjectIsWrittenAndReadBackOrTakenFromAFallback()
        {
            var reader = new XmlFullReader<Layout>(PathOf(@"sub/main.xml"));
            // An absent file yields null rather than an exception.
            Assert.Null(reader.DeserializeItem());
            // The "sub" folder does not exist yet, so a true result shows that saving creates it.
            Assert.True(reader.SerializeItem(new Layout() { ConfigurationName = "A", Width = 3 }));
            Assert.Equal(3, reader.DeserializeItem().Width);

            // The main file is missing: the first fallback that reads gives the object, which is then written to it.
            var withFallbacks = new XmlFullReaderAdditionalReaders<Layout>(PathOf("other.xml"),
                new List<IXmlReader<Layout>>() { new XmlFullReader<Layout>(PathOf("missing.xml")), reader }, true, false);
            // "missing.xml" comes first and gives nothing, so the object comes from the second
            // reader, which holds "A".
            Assert.Equal("A", withFallbacks.DeserializeItem().ConfigurationName);
            // A fresh reader finds "A" in "other.xml", which shows that the fallback's object was
            // saved to the main path.
            Assert.Equal("A", new XmlFullReader<Layout>(PathOf("other.xml")).DeserializeItem().ConfigurationName);

            File.WriteAllText(PathOf("project.xml"), "<Project><Name>P</Name></Project>");
            // The file holds a Project, not a Layout; with the extra true argument, the reader
            // returns null for it instead of failing.
            Assert.Null(new XmlFullReader<Layout>(PathOf("project.xml"), true).DeserializeItem());
        }

        [Fact]
        public void ADamagedMainFileIsReadFromAFallback()
        {
            WriteLayout("fallback.xml", "A", 3);
            // Truncated XML, cut off inside an element.
            File.WriteAllText(PathOf("main.xml"), "<Layout><ConfigurationName>B");
            var withFallbacks = new XmlFullReaderAdditionalReaders<Layout>(PathOf("main.xml"),
                new List<IXmlReader<Layout>>() { new XmlFullReader<Layout>(PathOf("fallback.xml")) }, false, false);

            // A main file that cannot be parsed is treated like an absent one, so the fallback
            // answers.
            Assert.Equal("A", withFallbacks.DeserializeItem().ConfigurationName);
        }

        [Fact]
        public void APartialReaderReadsAndReplacesOneElementOfALargerFile()
        {
            File.WriteAllText(PathOf("project.xml"), "<?xml version=\"1.0\"?><Project><Name>P</Name><Layout><ConfigurationName>A</ConfigurationName><Width>3</Width></Layout></Project>");
            // "Layout" names the element inside project.xml that this reader reads and replaces.
            var reader = new XmlPartialReader<Layout>(PathOf("project.xml"), "Layout");

            Assert.Equal(3, reader.DeserializeItem().Width);
            Assert.True(reader.SerializeItem(new Layout() { ConfigurationName = "B", Width = 7 }));

            // Reading the whole file as a Project shows that the Name element survived the
            // replacement.
            var project = (Project)RalnoDor.Utilities.SerializationUtils.Serializer.DeserializeXml(typeof(Project), PathOf("project.xml"), false, false);
            Assert.Equal(("P", "B", 7), (project.Name, project.Layout.ConfigurationName, project.Layout.Width));
            // Only project.xml remains, so the rewrite leaves no extra file in the folder.
            Assert.Single(Directory.GetFiles(_folder));
            Assert.Null(new XmlPartialReader<Layout>(PathOf("missing.xml"), "Layout").DeserializeItem());
        }

        [Fact]
        public void APartialReaderReportsAFileItCouldNotRewrite()
        {
            // The Name element is never closed, so the file cannot be parsed as a whole.
            var text = "<?xml version=\"1.0\"?><Project><Layout><Width>3</Width></Layout><Name>P</Project>";
            File.WriteAllText(PathOf("project.xml"), text);

            // The failure is reported as false rather than thrown.
            Assert.False(new XmlPartialReader<Layout>(PathOf("project.xml"), "Layout").SerializeItem(new Layout() { Width = 7 }));
            // The file is left exactly as it was.
            Assert.Equal(text, File.ReadAllText(PathOf("project.xml")));
        }

        [Theory]
        [InlineData(RepositoryMode.ReadWrite, true)]
        [InlineData(RepositoryMode.Read, false)]
        public void ASingleFileRepositoryWritesOnlyWhenItsModeAllows(RepositoryMode mode, bool written)
        {
            // One path serves as both the repository's file and its reader's file.
            var repository = new XmlFileRepository<Layout>(PathOf("layout.xml"), new XmlFullReader<Layout>(PathOf("layout.xml")), new DefaultLayout()) { Mode = mode };

            Assert.Equal("Default", repository.Load().ConfigurationName);
            // Loading from an absent file gives the default; only in ReadWrite mode is that
            // default also written to disk.
            Assert.Equal(written, File.Exists(PathOf("layout.xml")));
            // Save returns true in both modes, but in Read mode nothing reaches the file, as the
            // next assertion shows.
            Assert.True(repository.Save(new Layout() { ConfigurationName = "Saved" }));
            Assert.Equal(written ? "Saved" : "Default", repository.Load().ConfigurationName);
            // Delete reports true only when there was a file to remove.
            Assert.Equal(written, repository.Delete());
        }

        [Fact]
        public void ARepositoryWithMaybeGetsSavesAndDeletesItsFile()
        {
            var repository = new XmlFileRepositoryWithMaybe<Layout>(PathOf("layout.xml"), new XmlFullReaderWithMaybe<Layout>(PathOf("layout.xml")));
            // With no file, Get yields an empty sequence.
            Assert.Empty(repository.Get());

            repository.Save(new Layout() { ConfigurationName = "A" });
            Assert.Equal("A", repository.Get().Single().ConfigurationName);

            repository.Delete(null);
            // After Delete(null) the file is gone, so Get("layout") finds nothing.
            Assert.Empty(repository.Get("layout"));

            // A file that cannot be written is reported, not taken for saved.
            Directory.CreateDirectory(PathOf("taken.xml"));
            // A directory named taken.xml blocks the file write.
            Assert.ThrowsAny<Exception>(() => new XmlFileRepositoryWithMaybe<Layout>(PathOf("taken.xml"), new XmlFullReaderWithMaybe<Layout>(PathOf("taken.xml"))).Save(new Layout()));
        }

        [Fact]
        public void AReaderWithMaybeWritesIntoAFolderOfItsOwn()
        {
            var reader = new XmlFullReaderWithMaybe<Layout>(PathOf("layout.xml"));
            // The explicit path takes the place of the reader's own path, and the missing "sub"
            // folder is created.
            reader.SerializeItem(new Layout() { ConfigurationName = "A" }, PathOf(@"sub/layout.xml"));

            // Paths with no file are skipped, so only one item is returned.
            Assert.Equal(new[] { "A" }, reader.DeserializeItems(new[] { PathOf(@"sub/layout.xml"), PathOf("missing.xml") }).Select(x => x.ConfigurationName));
        }

        [Fact]
        public void ADirectoryRepositoryKeepsOneFileAName()
        {
            // The factory builds a new full reader for each file path the repository asks for.
            var repository = new XmlDirectoryRepository<Layout>(_folder, new QuickFactory<IXmlReader<Layout>, string>(path => new XmlFullReader<Layout>(path)), new DefaultLayout());

            // Loading an unknown name gives the default and, as the later assertions show, stores
            // it as first.xml.
            Assert.Equal("Default", repository.Load("first").ConfigurationName);
            // The returned path is the folder plus the name plus ".xml".
            Assert.Equal(PathOf("second.xml"), repository.Save("second", new Layout() { ConfigurationName = "Second" }));
            Assert.Equal(new[] { "Default", "Second" }, repository.GetAll().Select(x => x.ConfigurationName));
            Assert.True(repository.Delete("first"));
            // A second delete finds no file and returns false.
            Assert.False(repository.Delete("first"));
            Assert.Equal(new[] { "Second" }, repository.GetAll().Select(x => x.ConfigurationName));
        }

        [Fact]
        public void AConfigurationFolderGivesItsConfigurationsAndTheDefault()
        {
            WriteLayout("a.xml", "A", 1);
            WriteLayout("b.xml", "B", 2);
            var repository = new ConfigurationFilesRepositorySimple<Layout>(_folder);

            // One entry for each XML file in the folder.
            Assert.Equal(new[] { "A", "B" }, repository.GetConfigBaseInfo().Select(x => x.ConfigurationName));
            // With no default-name file, the default is "A", the first configuration listed.
            Assert.Equal("A", repository.GetDefaultConfig().Item.ConfigurationName);

            // Saves a file that names "B" as the default.
            new XmlFullReader<DefaultConfigurationNameProvider>(PathOf(DefaultConfigurationNameProvider.FileName)).SerializeItem(new DefaultConfigurationNameProvider() { ConfigurationName = "B" });
            repository = new ConfigurationFilesRepositorySimple<Layout>(_folder);
            // The default-name file is not counted as a configuration, so there are still two.
            Assert.Equal(2, repository.Configurations.Count());
            Assert.Equal(PathOf("b.xml"), repository.GetDefaultConfig().FileInformation.FullName);
            Assert.Equal("B", repository.GetDefaultConfigItem().ConfigurationName);

            // Updating changes the loaded configuration, not the file.
            repository.UpdateConfigs(new Layout() { ConfigurationName = "B", Width = 9 });
            Assert.Equal(9, repository.GetDefaultConfig().Item.Width);
            repository.ReLoad();
            // ReLoad reads the files again, so b.xml's width of 2 replaces the in-memory 9.
            Assert.Equal(2, repository.GetDefaultConfig().Item.Width);
        }

        [Fact]
        public void AConfigurationRepositoryReadsByNameFromItsFolder()
        {
            LayoutFolderRepository.Folder = PathOf("layouts");
            var repository = new LayoutFolderRepository();
            Assert.True(Directory.Exists(PathOf("layouts")));
            // An empty folder still yields a default item, but that item has no name.
            Assert.Null(repository.GetDefaultConfigItem().ConfigurationName);

            new XmlFullReader<Layout>(PathOf(@"layouts/Walls.xml")).SerializeItem(new Layout() { ConfigurationName = "Walls", Width = 4 });
            // A file written after construction is not among the loaded configurations, so lookup
            // by name gives null.
            Assert.Null(repository.GetConfiguration("Walls"));
            // Unlike the lookup above, this reads the file from disk at call time.
            Assert.Equal(4, repository.GetConfigurationFromDisk("Walls").Width);
            repository.ReLoad();
            Assert.Equal(4, repository.GetConfiguration("Walls").Width);
            // With a single configuration loaded, it becomes the default.
            Assert.Equal("Walls", repository.GetDefaultConfig().Item.ConfigurationName);
        }

        [Fact]
        public void AConfigurationRepositoryPassesOverAFileItCannotRead()
        {
            LayoutFolderRepository.Folder = PathOf("layouts");
            Directory.CreateDirectory(PathOf("layouts"));
            // Cannot be parsed, and comes first in the folder listing.
            File.WriteAllText(PathOf(@"layouts/a.xml"), "<Layout><ConfigurationName>");
            new XmlFullReader<Layout>(PathOf(@"layouts/b.xml")).SerializeItem(new Layout() { ConfigurationName = "Floors", Width = 2 });
            new XmlFullReader<Layout>(PathOf(@"layouts/c.xml")).SerializeItem(new Layout() { ConfigurationName = "Walls", Width = 4 });
            // Names "Walls" as the default, so the choice does not depend on file order.
            new XmlFullReader<DefaultConfigurationNameProvider>(PathOf(@"layouts/" + DefaultConfigurationNameProvider.FileName)).SerializeItem(new DefaultConfigurationNameProvider() { ConfigurationName = "Walls" });
            var repository = new LayoutFolderRepository();

            // The damaged file is skipped, and the named default and the other configuration still
            // load.
            Assert.Equal("Walls", repository.GetDefaultConfig().Item.ConfigurationName);
            Assert.Equal(2, repository.GetConfiguration("Floors").Width);
        }
    }
}
