/*
 * Tests two document-level helpers. One keeps named groups of element ids, each with an extra
 * number, in the document's extensible storage. The other is a failure preprocessor that decides
 * whether a transaction goes on or is rolled back. The storage test writes inside a started
 * transaction, serializes, commits and then reads through a new instance, so only what reached the
 * document is checked. The failure test redirects console output to see which cases report an
 * error dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.Revit.Extentions.Forms;
using RalnoDor.Revit.Extentions.InsertElements.Grouping;
using Xunit;

namespace RalnoDor.Tests.RevitExtentions
{
    /// <summary>
    /// Part 005's group storage in the document's extensible storage, and its failure preprocessor.
    /// </summary>
    public class GroupStorageAndFailuresTests
    {
        [Fact]
        public void GroupsAreKeptInTheDocumentAndReadBack()
        {
            var document = new Document();
            using (var transaction = new Transaction(document, "Groups"))
            {
                transaction.Start();
                var groups = new GroupProjectInfoPersistence(document);
                groups.SetGroupIds("G1", new List<int>() { 1, 2, 3 });
                // The third argument becomes Item2 of the stored pair, as the expected "G2 5 9"
                // shows.
                groups.SetGroupIds("G2", new List<int>() { 5 }, 9);
                // The same group under another case is the group given again.
                groups.SetGroupIds("g1", new List<int>() { 4 }, 7);
                // Serialize has to run before Commit, because the fresh reader below sees only
                // what was written to the document.
                groups.Serialize();
                transaction.Commit();
            }

            var read = new GroupProjectInfoPersistence(document);

            Assert.Equal(new[] { 4 }, read.GetGroupIds("G1"));
            // Only two groups exist: g1 replaced G1's ids {1, 2, 3} with {4} and its number with
            // 7, while the key keeps its first spelling.
            Assert.Equal(new[] { "G1 4 7", "G2 5 9" }, read.GetAllGroups().Select(x => $"{x.Key} {string.Join(",", x.Value.Item1)} {x.Value.Item2}"));
            Assert.Null(read.GetGroupIds("G3"));
            // All groups share a single DataStorage element rather than one element each.
            Assert.Single(new FilteredElementCollector(document).OfClass(typeof(Autodesk.Revit.DB.ExtensibleStorage.DataStorage)));
        }

        [Fact]
        public void OnlyTheNamedFailureOrAFailureTriedThriceRollsBack()
        {
            var swallower = new CantReplaceWarningSwallower();
            var other = new FailureMessageAccessor(new FailureDefinitionId(Guid.NewGuid()), FailureResolutionType.Default);
            var named = new FailureMessageAccessor(BuiltInFailures.FamilyFailures.CannotMakeTypeCB);
            var triedThrice = new FailureMessageAccessor(new FailureDefinitionId(Guid.NewGuid()), FailureResolutionType.Default, FailureResolutionType.FixElements, FailureResolutionType.DeleteElements);
            // Output is captured to tell a silent rollback from one reported as a dialog; the
            // finally block puts the console back for later tests.
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Assert.Equal(FailureProcessingResult.Continue, swallower.PreprocessFailures(new FailuresAccessor("Copy", other)));
                // A failure whose id only carries the named failure's Guid also rolls back, and
                // nothing is printed.
                Assert.Equal(FailureProcessingResult.ProceedWithRollBack, swallower.PreprocessFailures(new FailuresAccessor("Copy", other, new FailureMessageAccessor(new FailureDefinitionId(BuiltInFailures.FamilyFailures.CannotMakeTypeCB.Guid)))));
                Assert.Equal("", output.ToString());
                // A failure already tried with three resolution types forces the rollback and
                // prints the dialog text checked below.
                Assert.Equal(FailureProcessingResult.ProceedWithRollBack, swallower.PreprocessFailures(new FailuresAccessor("Copy", triedThrice, named)));
                Assert.Equal("Dialog \"Error\": Cannot resolve failures - transaction will be rolled back.", output.ToString().Trim());
            }
            finally
            {
                Console.SetOut(console);
            }
        }
    }
}
