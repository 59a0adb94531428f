/*
 * Tests how FamilyLoaderUtilities loads families into a document: whole library folders, single
 * files, single types, a missing file, and a copy into another document. Each test gets a new
 * document, a started transaction and an empty temporary folder. FamilyFile writes type names into
 * that folder, and SymbolNames reads back the document's symbols as "Family:Type" strings. The
 * assertions check the result code passed by ref, the symbols collected, the progress state and
 * the dialog texts captured by DialogCloser.
 */
using System;
using System.IO;
using System.Linq;
using Ac.ProgressBar;
using Autodesk.Revit.DB;
using RalnoDor.ElementExtentions;
using RevitHost;
using Xunit;
using static RalnoDor.ElementUtils.FamilyUtils;

namespace RalnoDor.Tests.ElementExtentions
{
    /// <summary>
    /// Loading families from files and library folders (part 008's FamilyLoaderUtilities). A family file of the
    /// stand-in names the family's types, one a line.
    /// </summary>
    public class FamilyLoaderUtilitiesTests : IDisposable
    {
        private readonly Document _document = new Document();
        private readonly Transaction _transaction;
        /// <summary>
        /// The folder is created with a unique name when the class is constructed, so no test sees
        /// another test's files; Dispose deletes it with everything in it.
        /// </summary>
        private readonly string _library = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "RalnoDor.Tests", Guid.NewGuid().ToString())).FullName;

        public FamilyLoaderUtilitiesTests()
        {
            // Every test starts with an open transaction, so loads succeed by default; only the
            // rollback in the missing-file test runs a load without one.
            _transaction = new Transaction(_document, "Load");
            _transaction.Start();
        }

        /// <summary>
        /// The file name sets the extension that the library scan looks at, and the lines become
        /// the family's types.
        /// </summary>
        private string FamilyFile(string name, params string[] types)
        {
            var path = Path.Combine(_library, name);
            File.WriteAllLines(path, types);
            return path;
        }

        /// <summary>
        /// For example, Sleeve.rfa holding Round gives "Sleeve:Round", with the family named after
        /// the file.
        /// </summary>
        private string[] SymbolNames() => new FilteredElementCollector(_document).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().Select(x => x.FamilyName + ":" + x.Name).ToArray();

        public void Dispose()
        {
            // The transaction is disposed before the folder goes, whether or not a test ended it.
            _transaction.Dispose();
            Directory.Delete(_library, true);
        }

        [Fact]
        public void TheFamiliesOfALibraryFolderAreLoaded()
        {
            FamilyFile("Sleeve.rfa", "Round", "Square");
            FamilyFile("Collar.rfa", "Round");
            // The .txt file sits in the same folder but adds no symbol, so only the two .rfa files
            // are loaded.
            FamilyFile("Notes.txt", "Not a family");

            FamilyLoaderUtilities.LoadAllRFAFromLibrary(_document, _library);

            Assert.Equal(new[] { "Collar:Round", "Sleeve:Round", "Sleeve:Square" }, SymbolNames());
            // The progress bar is closed after the load and has advanced two steps, one for each
            // .rfa file.
            Assert.False(Progress.IsShown);
            Assert.Equal(2, Progress.Step);
        }

        [Fact]
        public void AFamilyIsLoadedOnceAndAgainOnlyToOverwrite()
        {
            // result is overwritten by every call, so each assertion checks only the call just
            // before it.
            var result = LoadFamilyResult.Unknown;
            var file = FamilyFile("Sleeve.rfa", "Round");

            Assert.NotNull(FamilyLoaderUtilities.LoadFamily(_document, file, false, ref result, ""));
            Assert.Equal(LoadFamilyResult.Loaded, result);
            // A second plain load of the same family returns null instead of reloading it.
            Assert.Null(FamilyLoaderUtilities.LoadFamily(_document, file, false, ref result, ""));
            Assert.Equal(LoadFamilyResult.AlreadyExistsOrRevitFailed, result);

            // The file now names a second type, and the do-not-overwrite load still returns the
            // family and adds Square beside Round.
            File.WriteAllLines(file, new[] { "Round", "Square" });
            Assert.NotNull(FamilyLoaderUtilities.LoadFamilyDoNotOverwriteParameters(_document, file, false, ref result, ""));
            Assert.Equal(new[] { "Sleeve:Round", "Sleeve:Square" }, SymbolNames());
        }

        [Fact]
        public void ATypeAlreadyInTheDocumentIsTakenAsItIs()
        {
            var result = LoadFamilyResult.Unknown;
            var file = FamilyFile("Sleeve.rfa", "Round", "Square");

            var round = FamilyLoaderUtilities.LoadFamilySymbol(_document, file, "Round", false, ref result, "");
            Assert.Equal(LoadFamilyResult.Loaded, result);
            // A type already in the document comes back as the same object, with AlreadyExists
            // rather than Loaded.
            Assert.Same(round, FamilyLoaderUtilities.LoadFamilySymbol(_document, file, "Round", false, ref result, ""));
            Assert.Equal(LoadFamilyResult.AlreadyExists, result);
            // A type that the file does not name gives null, with the same code as a failed or
            // repeated family load.
            Assert.Null(FamilyLoaderUtilities.LoadFamilySymbol(_document, file, "Oval", false, ref result, ""));
            Assert.Equal(LoadFamilyResult.AlreadyExistsOrRevitFailed, result);
            Assert.Equal("Square", FamilyLoaderUtilities.LoadFamilySymbolOverwriteParameters(_document, file, "Square").Name);
        }

        [Fact]
        public void AMissingFileIsReportedAndALoadOutsideATransactionFails()
        {
            var result = LoadFamilyResult.Unknown;
            var missing = Path.Combine(_library, "Missing.rfa");
            // With the report flag true, the missing file is reported once, prefixed by the
            // caption passed last.
            using (var dialogs = new DialogCloser())
            {
                Assert.Null(FamilyLoaderUtilities.LoadFamily(_document, missing, true, ref result, "Families"));
                Assert.Equal(LoadFamilyResult.FileNotFound, result);
                Assert.Equal(new[] { $"Families: The family file {missing} was not found." }, dialogs.Dialogs);
            }

            // After the rollback no transaction is open, so the load returns null and reports
            // ErrorInvalidOperationException.
            _transaction.RollBack();
            Assert.Null(FamilyLoaderUtilities.LoadFamily(_document, FamilyFile("Sleeve.rfa", "Round"), false, ref result, ""));
            Assert.Equal(LoadFamilyResult.ErrorInvalidOperationException, result);
        }

        /// <summary>
        /// From a form, an empty library is reported, unless project files stand there and that check is asked for.
        /// </summary>
        [Theory]
        [InlineData(false, false, 1)]
        [InlineData(true, false, 1)]
        [InlineData(true, true, 0)]
        public void AnEmptyLibraryIsReportedFromAForm(bool projectFile, bool checkForProjects, int reports)
        {
            if (projectFile)
                FamilyFile("House.rvt", "");
            using (var dialogs = new DialogCloser())
            {
                // The folder holds no .rfa file in any row; the one report is skipped only when a
                // .rvt file is present and checkForProjects is true.
                FamilyLoaderUtilities.LoadAllRFAFromLibrary(_document, _library, true, "No families found.", "Families", true, SearchOption.TopDirectoryOnly, true, checkForProjects);

                Assert.Equal(reports, dialogs.Dialogs.Count(x => x == "Families: No families found."));
            }
        }

        /// <summary>
        /// Copying a family into another document opens it in the family editor, which needs the host.
        /// </summary>
        [Fact]
        public void AFamilyIsNotCopiedIntoAnotherDocumentWithoutTheFamilyEditor()
        {
            var result = LoadFamilyResult.Unknown;
            var family = FamilyLoaderUtilities.LoadFamily(_document, FamilyFile("Sleeve.rfa", "Round"), false, ref result, "");

            // The family is loaded into the test's own document, but copying it into a second
            // document returns null.
            Assert.Null(FamilyLoaderUtilities.LoadFamilyToOtherDocument(family, new Document()));
        }
    }
}
