using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Exceptions;
using System.IO;
using System.Windows.Forms;
using RalnoDor.Utilities.FileUtils;
using static RalnoDor.ElementUtils.FamilyUtils;
using static RalnoDor.ElementExtentions.FamilyLoaderOptions;
using Ac.Mui;
using Ac.ProgressBar;
using RalnoDor.ElementUtils;

namespace RalnoDor.ElementExtentions
{
    public class FamilyLoaderUtilities
    {
        /// <summary>
        /// Loads a family symbol from a given RFA file into the specified Revit document.
        /// </summary>
        /// <param name="doc">The Revit document to which the family symbol should be loaded.</param>
        /// <param name="fullPathToRfaFile">The full path to the RFA file containing the family.</param>
        /// <param name="SymbolName">The name of the family symbol to load.</param>
        /// <param name="ShowMessage">Specifies whether to display a message if the file is not found.</param>
        /// <param name="resultCode">The result code representing the outcome of the loading operation.</param>
        /// <param name="messageFormTitle">The title for any message forms displayed during the process.</param>
        /// <returns>Returns the loaded <see cref="FamilySymbol"/> if successful; otherwise, returns null.</returns>
        public static FamilySymbol LoadFamilySymbol(Document doc, string fullPathToRfaFile, string SymbolName, bool ShowMessage, ref LoadFamilyResult resultCode, string messageFormTitle)
        {
            // Stays null on every path that reaches the final return, so a failed or thrown load
            // returns null.
            FamilySymbol newType = null;

            if (System.IO.File.Exists(fullPathToRfaFile))
            {
                try
                {
                    string familyName = Path.GetFileNameWithoutExtension(fullPathToRfaFile);
                    // ToList materialises every symbol in the document before filtering; the match
                    // needs both the type name and a family name equal to the file name without
                    // extension.
                    IEnumerable<FamilySymbol> existingSymbols = new FilteredElementCollector(doc)
                        .OfClass(typeof(FamilySymbol))
                        .Cast<FamilySymbol>()
                        .ToList()
                        .Where(symbol => symbol.Name == SymbolName && symbol.Family.Name == familyName);

                    // A symbol already in the document is returned as is and the file is not
                    // loaded again, so its parameters are never refreshed from the file.
                    if (existingSymbols != null && existingSymbols.Count() > 0)
                    {
                        resultCode = LoadFamilyResult.AlreadyExists;
                        return existingSymbols.First();
                    }
                    else if (newType == null && doc.LoadFamilySymbol(fullPathToRfaFile, SymbolName, out newType))
                    {
                        resultCode = LoadFamilyResult.Loaded;
                        return newType;
                    }
                    else
                    {
                        // Revit reports an existing type and a failed load the same way, so
                        // callers cannot tell these two cases apart.
                        resultCode = LoadFamilyResult.AlreadyExistsOrRevitFailed;
                        return null;
                    }
                }
                catch (Autodesk.Revit.Exceptions.InvalidOperationException)
                {
                    resultCode = LoadFamilyResult.ErrorInvalidOperationException;
                }
                catch (Exception ex)
                {
                }
            }
            else
            {
                resultCode = LoadFamilyResult.FileNotFound;
                // ShowMessage only controls the file-not-found box here; success and failure are
                // never shown.
                if (ShowMessage)
                {
                    string messageLoadFamily003 = "messageLoadFamily003";
                    string[] strings = { fullPathToRfaFile };
                    MessageBox.Show(Localization.GetString(messageLoadFamily003, strings), messageFormTitle);
                }
            }
            return newType;
        }

        /// <summary>
        /// Loads a family from the specified file path into the active Revit document.
        /// </summary>
        /// <param name="application">The Revit UI application.</param>
        /// <param name="FileName">The full path to the family file.</param>
        /// <param name="ShowMessage">Flag to indicate whether to display messages during the loading process.</param>
        /// <param name="resultCode">Output parameter for the result code of the loading process.</param>
        /// <param name="messageFormTitle">Title for the message form, if shown.</param>
        /// <param name="showFileNotFoundMessage">Flag to indicate whether to show a message if the family file is not found.</param>
        /// <returns>The loaded family object, or null if loading failed.</returns>
        public static Family LoadFamily(UIApplication application, string FileName, bool ShowMessage, ref LoadFamilyResult resultCode, string messageFormTitle, bool showFileNotFoundMessage = false)
        {
            // Needs an active UI document; with none open, the null reference is thrown to the
            // caller because this overload has no try.
            return LoadFamily(application.ActiveUIDocument.Document, FileName, ShowMessage, ref resultCode, messageFormTitle, showFileNotFoundMessage);
        }

        /// <summary>
        /// Loads a family from the specified file path into the given Revit document.
        /// </summary>
        /// <param name="doc">The Revit document to load the family into.</param>
        /// <param name="FileName">The full path to the family file.</param>
        /// <param name="ShowMessage">Flag to indicate whether to display messages during the loading process.</param>
        /// <param name="resultCode">Output parameter for the result code of the loading process.</param>
        /// <param name="messageFormTitle">Title for the message form, if shown.</param>
        /// <param name="showFileNotFoundMessage">Flag to indicate whether to show a message if the family file is not found.</param>
        /// <returns>The loaded family object, or null if loading failed.</returns>
        public static Family LoadFamily(Document doc, string FileName, bool ShowMessage, ref LoadFamilyResult resultCode, string messageFormTitle, bool showFileNotFoundMessage = false)
        {
            // Exceptions are absorbed and null is returned; only the Revit
            // InvalidOperationException sets a result code, and other exceptions leave resultCode
            // unchanged.
            try
            {
                Family family = null;

                if (File.Exists(FileName))
                {
                    // Without load options Revit keeps a family already in the document, so an
                    // existing family counts as a failure and its file is not reloaded.
                    if (doc.LoadFamily(FileName, out family))
                    {
                        resultCode = LoadFamilyResult.Loaded;

                        if (ShowMessage)
                        {
                            string messageLoadFamily001 = "messageLoadFamily001";
                            string[] strings = { FileName };
                            MessageBox.Show(Localization.GetString(messageLoadFamily001, strings), messageFormTitle);
                        }

                        return family;
                    }
                    else
                    {
                        resultCode = LoadFamilyResult.AlreadyExistsOrRevitFailed;

                        if (ShowMessage)
                        {
                            string messageLoadFamily002 = "messageLoadFamily002";
                            string[] strings = { FileName };
                            MessageBox.Show(Localization.GetString(messageLoadFamily002, strings), messageFormTitle);
                        }
                    }
                }
                else 
                {
                    resultCode = LoadFamilyResult.FileNotFound;

                    // A missing file can be reported on its own through showFileNotFoundMessage
                    // while the success and failure boxes stay hidden.
                    if (ShowMessage || showFileNotFoundMessage)
                    {
                        string messageLoadFamily003 = "messageLoadFamily003";
                        string[] strings = { FileName };
                        MessageBox.Show(Localization.GetString(messageLoadFamily003, strings), messageFormTitle);
                    }
                }
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException)
            {
                resultCode = LoadFamilyResult.ErrorInvalidOperationException;
            }
            catch (Exception ex)
            {
            }

            return null;
        }

        /// <summary>
        /// Loads a family from the specified file path into the active Revit document, overwriting any existing parameters.
        /// </summary>
        /// <param name="application">The Revit UI application.</param>
        /// <param name="FileName">The full path to the family file.</param>
        /// <param name="ShowMessage">Flag to indicate whether to display messages during the loading process.</param>
        /// <param name="resultCode">Output parameter for the result code of the loading process.</param>
        /// <param name="messageFormTitle">Title for the message form, if shown.</param>
        /// <returns>The loaded family object, or null if loading failed.</returns>
        public static Family LoadFamilyOverwriteExisting(UIApplication application, string FileName, bool ShowMessage, ref LoadFamilyResult resultCode, string messageFormTitle)
        {
            // Takes the default options of the document overload, so SampleFamilyLoadOptions
            // decides what happens to an existing family.
            return LoadFamilyOverwriteExisting(application.ActiveUIDocument.Document, FileName, ShowMessage, ref resultCode, messageFormTitle);
        }

        /// <summary>
        /// Loads a family from the specified file path into the active Revit document, not overwriting existing parameters.
        /// </summary>
        /// <param name="doc">The Revit document to load the family into.</param>
        /// <param name="fileName">The full path to the family file.</param>
        /// <param name="showMessage">Indicates whether to show a message box with the result.</param>
        /// <param name="resultCode">Output parameter for the result code of the operation.</param>
        /// <param name="messageFormTitle">Title for the message form.</param>
        /// <returns>The loaded family object, or null if the operation failed.</returns>
        public static Family LoadFamilyDoNotOverwriteParameters(Document doc, string fileName, bool showMessage, ref LoadFamilyResult resultCode, string messageFormTitle)
        {
            // Same loader as the overwrite variant; only the options object passed in changes how
            // an existing family is handled.
            return LoadFamilyOverwriteExisting(
                doc,
                fileName,
                showMessage,
                ref resultCode,
                messageFormTitle,
                new FamilyLoadOptionsDoNotOvewrite());
        }

        /// <summary>
        /// Loads a family from the specified file path into the active Revit document, overwriting any existing parameters.
        /// </summary>
        /// <param name="doc">The Revit document to load the family into.</param>
        /// <param name="FileName">The full path to the family file.</param>
        /// <param name="ShowMessage">Flag to indicate whether to display messages during the loading process.</param>
        /// <param name="resultCode">Output parameter for the result code of the loading process.</param>
        /// <param name="messageFormTitle">Title for the message form, if shown.</param>
        /// <param name="familyLoadOptions">Optional family load options for handling existing families.</param>
        /// <returns>The loaded family object, or null if loading failed.</returns>
        public static Family LoadFamilyOverwriteExisting(Document doc, string FileName, bool ShowMessage, ref LoadFamilyResult resultCode, string messageFormTitle, IFamilyLoadOptions familyLoadOptions = null)
        {
            // All exceptions, including Revit's InvalidOperationException, leave resultCode
            // unchanged, unlike LoadFamily.
            try
            {
                Family family = null;

                if (File.Exists(FileName))
                {
                    // A null argument falls back to SampleFamilyLoadOptions, so callers that leave
                    // the options out get the overwrite behaviour.
                    if (familyLoadOptions == null)
                    {
                        familyLoadOptions = new SampleFamilyLoadOptions();
                    }

                    if (doc.LoadFamily(FileName, familyLoadOptions, out family))
                    {
                        resultCode = LoadFamilyResult.Loaded;

                        if (ShowMessage)
                        {
                            string messageLoadFamily001 = "messageLoadFamily001";
                            string[] strings = { FileName };
                            MessageBox.Show(Localization.GetString(messageLoadFamily001, strings), messageFormTitle);
                        }

                        return family;
                    }
                    else
                    {
                        resultCode = LoadFamilyResult.AlreadyExistsOrRevitFailed;

                        if (ShowMessage)
                        {
                            string messageLoadFamily002 = "messageLoadFamily002";
                            string[] strings = { FileName };
                            MessageBox.Show(Localization.GetString(messageLoadFamily002, strings), messageFormTitle);
                        }
                    }
                }
                else
                {
                    resultCode = LoadFamilyResult.FileNotFound;

                    if (ShowMessage)
                    {
                        string messageLoadFamily003 = "messageLoadFamily003";
                        string[] strings = { FileName };
                        MessageBox.Show(Localization.GetString(messageLoadFamily003, strings), messageFormTitle);
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        /// <summary>
        /// Loads a family symbol from the specified RFA file into the given document, overwriting any existing parameters.
        /// </summary>
        /// <param name="doc">The document where the family symbol will be loaded.</param>
        /// <param name="fullPathToRfaFile">The full path to the RFA file containing the family.</param>
        /// <param name="typeName">The name of the family symbol to load.</param>
        /// <returns>The loaded family symbol, or null if the operation failed.</returns>
        public static FamilySymbol LoadFamilySymbolOverwriteParameters(Document doc, string fullPathToRfaFile, string typeName)
        {
            // Result code is local and thrown away; callers learn only whether the symbol came
            // back null.
            LoadFamilyResult loadFamilyResult = LoadFamilyResult.Unknown;

            return LoadFamilySymbol(
                doc,
                fullPathToRfaFile,
                typeName,
                new SampleFamilyLoadOptions(),
                ref loadFamilyResult);
        }

        /// <summary>
        /// Loads a family symbol from the specified RFA file into the given document without overwriting existing parameters.
        /// </summary>
        /// <param name="doc">The document where the family symbol will be loaded.</param>
        /// <param name="fullPathToRfaFile">The full path to the RFA file containing the family.</param>
        /// <param name="typeName">The name of the family symbol to load.</param>
        /// <returns>The loaded family symbol, or null if the operation failed.</returns>
        public static FamilySymbol LoadFamilySymbolDoNotOverwriteParameters(Document doc, string fullPathToRfaFile, string typeName)
        {
            LoadFamilyResult loadFamilyResult = LoadFamilyResult.Unknown;

            return LoadFamilySymbol(
                doc,
                fullPathToRfaFile,
                typeName,
                new FamilyLoadOptionsDoNotOvewrite(),
                ref loadFamilyResult);
        }

        /// <summary>
        /// Loads a family symbol from the specified RFA file into the given document, optionally overwriting parameters.
        /// </summary>
        /// <param name="doc">The document where the family symbol will be loaded.</param>
        /// <param name="fullPathToRfaFile">The full path to the RFA file containing the family.</param>
        /// <param name="typeName">The name of the family symbol to load.</param>
        /// <param name="familyLoadOptions">Options to control how the family is loaded, including parameter overwrite behavior.</param>
        /// <param name="resultCode">The result of the loading operation.</param>
        /// <returns>The loaded family symbol, or null if the operation failed.</returns>
        public static FamilySymbol LoadFamilySymbol(
            Document doc,
            string fullPathToRfaFile,
            string typeName,
            IFamilyLoadOptions familyLoadOptions,
            ref LoadFamilyResult resultCode)
        {
            // The bare catch swallows everything and leaves resultCode unchanged.
            try
            {
                if (File.Exists(fullPathToRfaFile))
                {
                    // Null options fall back to the overwrite behaviour, the same as the family
                    // loader.
                    if (familyLoadOptions == null)
                    {
                        familyLoadOptions = new SampleFamilyLoadOptions();
                    }

                    // Unlike the six-argument LoadFamilySymbol, this overload does not look for an
                    // existing symbol first; the options object decides what happens to one
                    // already in the document.
                    if (doc.LoadFamilySymbol(
                    fullPathToRfaFile,
                    typeName,
                    familyLoadOptions,
                    out FamilySymbol familySymbol))
                    {
                        resultCode = LoadFamilyResult.Loaded;
                        return familySymbol;
                    }
                    else
                    {
                        resultCode = LoadFamilyResult.AlreadyExistsOrRevitFailed;
                    }
                }
                else
                {
                    resultCode = LoadFamilyResult.FileNotFound;
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Loads all RFA family files from a specified library folder into the given Revit document.
        /// Optionally displays messages and progress, and allows searching subdirectories.
        /// </summary>
        /// <param name="doc">The Revit document to load families into.</param>
        /// <param name="folderToLoadFrom">The path to the library folder containing RFA files.</param>
        /// <param name="formLoadCommand">If true, indicates loading is initiated from a form and may show not-found messages.</param>
        /// <param name="notFoundMessage">Message to display if no RFA files are found.</param>
        /// <param name="messageFormTitle">Title for message boxes.</param>
        /// <param name="showProgress">If true, shows a progress bar during loading.</param>
        /// <param name="searchOption">Specifies whether to search subdirectories.</param>
        /// <param name="overiteParameters">If true, overwrites existing family parameters when loading.</param>
        /// <param name="additionalCheckForRvtIfNonFound">If true, checks for RVT files if no RFA files are found.</param>
        public static void LoadAllRFAFromLibrary(Document doc, string folderToLoadFrom, bool formLoadCommand = false, string notFoundMessage = "", string messageFormTitle = "", bool showProgress = true, System.IO.SearchOption searchOption = System.IO.SearchOption.TopDirectoryOnly, bool overiteParameters = true, bool additionalCheckForRvtIfNonFound = false)
        {
            try
            {
                // Always false, so a library load never shows a message box for each file.
                bool showMessage = false;
                LoadFamilyResult loadFamilyResult = LoadFamilyResult.Unknown;

                FileListProvider fileListProvider = new FileListProvider(folderToLoadFrom, searchOption);
                // Collects the files of the library folder at the chosen depth; null or empty is
                // handled below.
                List<string> pathToFileList = fileListProvider.GetObjectsFromPath(true);
                if (formLoadCommand)
                {
                    // Reads as (non-null and empty) or null, so either case ends the load quietly
                    // or with the warning.
                    if (pathToFileList != null && pathToFileList.Count == 0 || pathToFileList == null)
                    {
                        if (!string.IsNullOrWhiteSpace(notFoundMessage))
                        {
                            bool showNotFoundMessage = true;

                            // additional check for .rvt files in case of .rfa libraries found no files
                            if (additionalCheckForRvtIfNonFound)
                            {
                                var rvtFileList = new FileListProvider(folderToLoadFrom, searchOption, "*.rvt");
                                var rvtTestList = rvtFileList.GetObjectsFromPath(true);

                                // RVT files present means the folder is not really empty, so the
                                // RFA warning is suppressed, but nothing is loaded either.
                                showNotFoundMessage = rvtTestList.Count == 0;
                            }

                            if(showNotFoundMessage)
                            {
                                // Hides any progress window opened by the caller so the warning is
                                // not hidden behind it.
                                Progress.Hide();
                                MessageBox.Show(notFoundMessage, messageFormTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                        }
                        // Returns even when no message was shown; the finally block still closes
                        // the progress window.
                        return;
                    }
                }
                
                // Outside form mode a null list is skipped silently, and an empty list only
                // flashes the progress window.
                if (pathToFileList != null)
                {
                    if (showProgress)
                    {
                        Progress.Show(Localization.GetString("messageLoadingFamiliesAndSchedules"), true);
                        // Progress steps equal the file count, one ProgressNext per file whatever
                        // the load result.
                        Progress.ProgressInit(pathToFileList.Count);
                    }

                    foreach (var path in pathToFileList)
                    {
                        if (showProgress)
                        {
                            Progress.SetStatus(string.Format(Localization.GetString("messageLoadingFamily"), path));
                        }
                        if(overiteParameters)
                        {
                            // The result code is shared and overwritten by each file, so it ends
                            // up holding only the last file's outcome.
                            LoadFamilyOverwriteExisting(doc, path, showMessage, ref loadFamilyResult, messageFormTitle);
                        }
                        else
                        {
                            LoadFamilyDoNotOverwriteParameters(doc, path, showMessage, ref loadFamilyResult, messageFormTitle);
                        }
                        if (showProgress)
                        {
                            Progress.ProgressNext();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return;
            }
            finally
            {
                // Runs on every exit, including the early return, so no progress window stays
                // open.
                if (Progress.IsShown)
                {
                    Progress.Hide(true);
                }
            }
        }

        /// <summary>
        /// Loads a family instance utility.
        /// </summary>
        /// <param name="family">The family instance to load.</param>
        /// <param name="loadToDocument">The document to load the family into.</param>
        /// <returns>The loaded family instance.</returns>
        public static Family LoadFamilyToOtherDocument(Family family, Document loadToDocument)
        {
            try
            {
                // Copying into the document the family already lives in is skipped and returns
                // null.
                if (family != null && loadToDocument != null && !RalnoDor.ElementUtils.DocumentUtils.IsDocumentsEqual(family.Document, loadToDocument))
                {
                    var defFamilyLoadOptions = new SampleFamilyLoadOptions();
                    // EditFamily opens a separate family document that must be closed; the finally
                    // block below does this even on failure.
                    var familyDocument = family.Document.EditFamily(family);
                    if (familyDocument != null)
                    {
                        try
                        {
                            using (var t = new Transaction(familyDocument, "Edit Family"))
                            {
                                t.Start();
                                // Adding and then removing a throwaway parameter with a unique
                                // GUID name marks the family as changed while leaving it the same,
                                // so Revit reloads it into the target.
                                FamilyParameter insertChangerParam = familyDocument.FamilyManager.AddParameter(Guid.NewGuid().ToString(), GroupTypeId.AdskModelProperties, SpecTypeId.Boolean.YesNo, true);
                                t.Commit();

                                // The transaction is started again after its commit because the
                                // removal needs its own transaction.
                                t.Start(); 
                                familyDocument.FamilyManager.RemoveParameter(insertChangerParam);
                                t.Commit();
                            }

                            // Loads into the target with overwrite options; returns the family now
                            // in the target document.
                            return familyDocument.LoadFamily(loadToDocument, defFamilyLoadOptions);
                        }
                        finally
                        {
                            // Closes the family document without saving, so the temporary edit
                            // never touches the source file.
                            familyDocument.Close(false);
                        }
                    }
                }
            }
            catch
            {
            }
            return null;
        }
    }
}
