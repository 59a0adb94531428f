/*
 * Resolves and prepares file and folder paths under the user's roaming and local application-data
 * folders, and reads and writes XML-serialized objects there through Serializer. Most paths are
 * built as the roaming root, then a product folder, then a subproduct or tool folder. The product
 * and subproduct names come from Resources defaults, which AppDomain values read through
 * ConfigAppDomain.GetValue can override. The GetFileName family creates missing folders and then
 * applies a FileExistsAction to any file already at the target: the serialize helpers here pass
 * Delete and the deserialize helpers pass None. Further helpers probe write permission and
 * register library paths with the host application.
 */
using Ac.Products;
using RalnoDor.Utilities.Properties;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using RalnoDor.Utilities.SerializationUtils;
using Autodesk.Revit.UI;

namespace RalnoDor.Utilities.AppDomainUtils
{
    /// <summary>
    /// All members are static; the only state they depend on is the AppDomain data read through
    /// ConfigAppDomain and the file system itself.
    /// </summary>
    public class ApplicationData
    {
        /// <summary>
        /// Chooses what happens when a file already exists at the resolved path. None returns the
        /// path unchanged and Delete removes the file. AddIndex picks the first free name with a
        /// numeric suffix, and DeleteOrAddIndex tries deletion and falls back to AddIndex when
        /// deletion throws.
        /// </summary>
        public enum FileExistsAction
        {
            None,
            Delete,
            DeleteOrAddIndex,
            AddIndex
        };

        /// <summary>
        /// Maps the flag onto Delete or None; this bool overload is what the serialize,
        /// deserialize, rename and copy helpers below call.
        /// </summary>
        public static string GetFileName(string FileName, bool DeleteIfExist)
        {
            return GetFileName(FileName, DeleteIfExist ? FileExistsAction.Delete : FileExistsAction.None);
        }

        public static string GetFileNameInToolsFolder(string FileName, bool DeleteIfExist)
        {
            return GetFileNameInToolsFolder(FileName, DeleteIfExist ? FileExistsAction.Delete : FileExistsAction.None);
        }

        /// <summary>
        /// Returns roaming AppData\product\subproduct without creating it; each part starts from
        /// its Resources value and is replaced by the matching AppDomain value when one is set.
        /// </summary>
        public static string GetApplicationDataAndToolFolder()
        {
            string commonPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string ApplicationData_ProductD81 = Resources.ApplicationData_ProductD81;
            string ApplicationData_SubProductD81 = Resources.ApplicationData_SubProductD81;
            string product = ConfigAppDomain.GetValue("ApplicationData_ProductD81", ApplicationData_ProductD81);
            string subproduct = ConfigAppDomain.GetValue("ApplicationData_SubProductD81", ApplicationData_SubProductD81);
            // Read after the normal key, so when both are set this one wins; when it is absent
            // GetValue hands back the previous subproduct unchanged.
            subproduct = ConfigAppDomain.GetValue("ApplicationData_SubProductD81_HACK", subproduct);
            string productAndSubProduct = System.IO.Path.Combine(product, subproduct);
            String commonPath_ApplicationData = Path.Combine(commonPath, productAndSubProduct);
            return commonPath_ApplicationData;
        }

        /// <summary>
        /// Appends folderName to the product/subproduct folder and by default creates it when
        /// missing; Path.Combine returns folderName alone if it is rooted, so an absolute name
        /// replaces the base folder.
        /// </summary>
        public static string GetFolderInApplicationDataAndToolFolder(string folderName, bool createIfNotExist = true)
        {
            var result = GetApplicationDataAndToolFolder();
            result = Path.Combine(result, folderName);
            if (createIfNotExist && !InputOutputUtilities.DirectoryExists(result))
                InputOutputUtilities.CreateDirectory(result);
            return result;
        }

        /// <summary>
        /// Same product folder as above but with toolName in the subproduct position, so the
        /// subproduct keys are not consulted; creation is opt-in here, unlike
        /// GetFolderInApplicationDataAndToolFolder.
        /// </summary>
        public static string GetApplicationDataAndToolFolder(string toolName, bool createIfNotExist = false)
        {
            string commonPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string ApplicationData_ProductD81 = Resources.ApplicationData_ProductD81;

            string product = ConfigAppDomain.GetValue("ApplicationData_ProductD81", ApplicationData_ProductD81);
            string productAndSubProduct = System.IO.Path.Combine(product, toolName);
            String commonPath_ApplicationData = Path.Combine(commonPath, productAndSubProduct);

            if (createIfNotExist && !InputOutputUtilities.DirectoryExists(commonPath_ApplicationData))
                InputOutputUtilities.CreateDirectory(commonPath_ApplicationData);

            return commonPath_ApplicationData;
        }

        /// <summary>
        /// Builds roaming AppData\t4rName\toolWithVersionName from the arguments alone, with no
        /// AppDomain lookup and no folder creation.
        /// </summary>
        public static string GetApplicationDataAndToolFolder(string t4rName, string toolWithVersionName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), t4rName, toolWithVersionName);
        }

        /// <summary>
        /// Returns roaming AppData\product only, without the subproduct level and without creating
        /// the folder.
        /// </summary>
        public static string GetApplicationData()
        {
            string commonPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            String ApplicationData_ProductD81 = Resources.ApplicationData_ProductD81;
            string product = ConfigAppDomain.GetValue("ApplicationData_ProductD81", ApplicationData_ProductD81);
            String commonPath_ApplicationData_Product = Path.Combine(commonPath, product);
            return commonPath_ApplicationData_Product;
        }

        /// <summary>
        /// Central resolver that produces roaming AppData\product\subproduct\FileName, creates
        /// missing folders, then applies fileExistsAction. FileName may carry relative subfolders:
        /// with product P, subproduct S and FileName sub\a.xml, the relative path P\S\sub\a.xml
        /// splits into the file a.xml and the folder P\S\sub, so sub is created too.
        /// </summary>
        public static string GetFileName(string FileName, FileExistsAction fileExistsAction)
        {
            // Runs before any combining, so the prepared name is what becomes both the target file
            // and the base for indexed names.
            FileName = StringUtils.PrepareFileName(FileName);
            string commonPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string ApplicationData_ProductD81 = Resources.ApplicationData_ProductD81;
            string ApplicationData_SubProductD81 = Resources.ApplicationData_SubProductD81;
            string product = ConfigAppDomain.GetValue("ApplicationData_ProductD81", ApplicationData_ProductD81);
            string subproduct = ConfigAppDomain.GetValue("ApplicationData_SubProductD81", ApplicationData_SubProductD81);
            subproduct = ConfigAppDomain.GetValue("ApplicationData_SubProductD81_HACK", subproduct);
            string productAndSubProduct = System.IO.Path.Combine(product, subproduct);
            string productAndSubProductAndFile = System.IO.Path.Combine(productAndSubProduct, FileName);
            string fileNameOnly = System.IO.Path.GetFileName(productAndSubProductAndFile);
            productAndSubProduct = System.IO.Path.GetDirectoryName(productAndSubProductAndFile);
            String commonPath_ApplicationData = Path.Combine(commonPath, productAndSubProduct);
            // Creates the chain one segment at a time under the roaming root, splitting only on
            // backslash and skipping segments that already exist.
            if (!System.IO.Directory.Exists(commonPath_ApplicationData))
            {
                string[] partsDirectory = productAndSubProduct.Split('\\');
                String prefix = commonPath;
                foreach (string part in partsDirectory)
                {
                    prefix = Path.Combine(prefix, part);
                    if (!System.IO.Directory.Exists(prefix))
                    {
                        System.IO.Directory.CreateDirectory(prefix);
                    }
                }
            }
            // Joined with a literal backslash; this is the path returned whenever no indexed name
            // is chosen.
            String fileName = commonPath_ApplicationData + "\\" + fileNameOnly;
            if (System.IO.File.Exists(fileName))
            {
                // Only reached when the file exists; None has no case and falls through, returning
                // the existing path untouched.
                switch (fileExistsAction)
                {
                    case FileExistsAction.Delete:
                        {
                            InputOutputUtilities.DeleteFile(fileName);
                            break;
                        }
                    case FileExistsAction.DeleteOrAddIndex:
                        {
                            // If there is no possibility to delete, we change name in AddIndex way.
                            try
                            {
                                // When deletion succeeds the original path is returned, now free;
                                // any exception, not only access denial, triggers the indexed
                                // fallback.
                                System.IO.File.Delete(fileName);
                            }
                            catch (Exception e)
                            {
                                int index = 1;
                                do
                                {
                                    // Indexed names use the stem and extension of the prepared
                                    // FileName inside the target folder, so sub\a.xml yields
                                    // a1.xml, then a2.xml, and the loop stops at the first name
                                    // not on disk.
                                    String fileNameNoIndex = System.IO.Path.GetFileNameWithoutExtension(FileName) + index.ToString() + System.IO.Path.GetExtension(FileName);
                                    fileName = System.IO.Path.Combine(commonPath_ApplicationData, fileNameNoIndex);
                                    index++;
                                } while (System.IO.File.Exists(fileName));
                            }
                            break;
                        }
                    case FileExistsAction.AddIndex:
                        {
                            // The existing file is left alone; index starts at 1, so the first
                            // candidate for a.xml is a1.xml.
                            int index = 1;
                            do
                            {
                                // Same numbering as in the DeleteOrAddIndex fallback above.
                                String fileNameNoIndex = System.IO.Path.GetFileNameWithoutExtension(FileName) + index.ToString() + System.IO.Path.GetExtension(FileName);
                                fileName = System.IO.Path.Combine(commonPath_ApplicationData, fileNameNoIndex);
                                index++;
                            } while (System.IO.File.Exists(fileName));
                            break;
                        }
                }
            }

            return fileName;
        }

        /// <summary>
        /// Resolves a file under the local, non-roaming AppData folder plus Folder, creating
        /// missing segments. Only Delete acts on an existing file; AddIndex, DeleteOrAddIndex and
        /// None all return the path unchanged.
        /// </summary>
        public static string GetFileNameInUserLocal(string Folder, string FileName, FileExistsAction fileExistsAction)
        {
            string commonPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            String commonPath_ApplicationData = Path.Combine(commonPath, Folder);
            if (!System.IO.Directory.Exists(commonPath_ApplicationData))
            {
                string[] partsDirectory = Folder.Split('\\');
                String prefix = commonPath;
                for (int i = 0; i < partsDirectory.Length; i++)
                {
                    // Segments are appended with a literal backslash, one per part of Folder,
                    // starting from the local AppData root.
                    prefix += "\\" + partsDirectory[i];
                    if (!System.IO.Directory.Exists(prefix))
                    {
                        System.IO.Directory.CreateDirectory(prefix);
                    }
                }
            }
            String fileName = Path.Combine(commonPath_ApplicationData, FileName);
            if (System.IO.File.Exists(fileName) && fileExistsAction == FileExistsAction.Delete) InputOutputUtilities.DeleteFile(fileName);
            return fileName;
        }

        /// <summary>
        /// Treats Folder as the full target directory; Directory.CreateDirectory builds every
        /// missing level in one call. Existing-file handling matches GetFileName, with indexed
        /// names placed in Folder.
        /// </summary>
        public static string GetFileNameInFolder(string FileName, string Folder, FileExistsAction fileExistsAction)
        {
            string commonPath_ApplicationData = Folder;
            if (!System.IO.Directory.Exists(commonPath_ApplicationData))
            {
                System.IO.Directory.CreateDirectory(commonPath_ApplicationData);
            }
            String fileName = commonPath_ApplicationData + "\\" + FileName;
            if (System.IO.File.Exists(fileName))
            {
                switch (fileExistsAction)
                {
                    case FileExistsAction.Delete:
                        {
                            InputOutputUtilities.DeleteFile(fileName);
                            break;
                        }
                    case FileExistsAction.DeleteOrAddIndex:
                        {
                            // If there is no possibility to delete, we change name in AddIndex way.
                            try
                            {
                                System.IO.File.Delete(fileName);
                            }
                            catch (Exception e)
                            {
                                int index = 1;
                                do
                                {
                                    String fileNameNoIndex = System.IO.Path.GetFileNameWithoutExtension(FileName) + index.ToString() + System.IO.Path.GetExtension(FileName);
                                    fileName = System.IO.Path.Combine(commonPath_ApplicationData, fileNameNoIndex);
                                    index++;
                                } while (System.IO.File.Exists(fileName));
                            }
                            break;
                        }
                    case FileExistsAction.AddIndex:
                        {
                            int index = 1;
                            do
                            {
                                String fileNameNoIndex = System.IO.Path.GetFileNameWithoutExtension(FileName) + index.ToString() + System.IO.Path.GetExtension(FileName);
                                fileName = System.IO.Path.Combine(commonPath_ApplicationData, fileNameNoIndex);
                                index++;
                            } while (System.IO.File.Exists(fileName));
                            break;
                        }
                }
            }

            return fileName;
        }

        /// <summary>
        /// Returns the product folder name alone: the AppDomain value if set, otherwise the
        /// Resources default.
        /// </summary>
        public static string GetToolNameFolderName()
        {
            string ApplicationData_ProductD81 = Resources.ApplicationData_ProductD81;

            // eg. tools4revit
            string product0 = ConfigAppDomain.GetValue("ApplicationData_ProductD81", ApplicationData_ProductD81);
            return product0;
        }

        /// <summary>
        /// Returns Folder\FolderName and creates its missing levels, splitting FolderName on
        /// backslash and appending each part to Folder in turn.
        /// </summary>
        public static string GetFolderNameInFolder(string FolderName, string Folder, FileExistsAction fileExistsAction)
        {
            String commonPath_ApplicationData = Path.Combine(Folder, FolderName);
            if (!System.IO.Directory.Exists(commonPath_ApplicationData))
            {
                string[] partsDirectory = FolderName.Split('\\');
                String prefix = Folder;
                for (int i = 0; i < partsDirectory.Length; i++)
                {
                    prefix += "\\" + partsDirectory[i];
                    if (!System.IO.Directory.Exists(prefix))
                    {
                        System.IO.Directory.CreateDirectory(prefix);
                    }
                }
            }

            return commonPath_ApplicationData;
        }

        /// <summary>
        /// Resolves a file directly in roaming AppData\product, skipping the subproduct level, with
        /// the same existing-file handling as GetFileName. Unlike GetFileName, FileName is not
        /// passed through PrepareFileName, and any subfolders it names are not created.
        /// </summary>
        public static string GetFileNameInToolsFolder(string FileName, FileExistsAction fileExistsAction)
        {
            string commonPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string ApplicationData_ProductD81 = Resources.ApplicationData_ProductD81;

            string product = ConfigAppDomain.GetValue("ApplicationData_ProductD81", ApplicationData_ProductD81);

            String commonPath_ApplicationData = Path.Combine(commonPath, product);
            if (!System.IO.Directory.Exists(commonPath_ApplicationData))
            {
                // Splitting the product value lets a product setting that itself contains
                // backslashes be created level by level.
                string[] partsDirectory = product.Split('\\');
                String prefix = commonPath;
                for (int i = 0; i < partsDirectory.Length; i++)
                {
                    prefix += "\\" + partsDirectory[i];
                    if (!System.IO.Directory.Exists(prefix))
                    {
                        System.IO.Directory.CreateDirectory(prefix);
                    }
                }
            }
            String fileName = commonPath_ApplicationData + "\\" + FileName;
            if (System.IO.File.Exists(fileName))
            {
                switch (fileExistsAction)
                {
                    case FileExistsAction.Delete:
                        {
                            InputOutputUtilities.DeleteFile(fileName);
                            break;
                        }
                    case FileExistsAction.DeleteOrAddIndex:
                        {
                            // If there is no possibility to delete, we change name in AddIndex way.
                            try
                            {
                                System.IO.File.Delete(fileName);
                            }
                            catch (Exception e)
                            {
                                int index = 1;
                                do
                                {
                                    String fileNameNoIndex = System.IO.Path.GetFileNameWithoutExtension(FileName) + index.ToString() + System.IO.Path.GetExtension(FileName);
                                    fileName = System.IO.Path.Combine(commonPath_ApplicationData, fileNameNoIndex);
                                    index++;
                                } while (System.IO.File.Exists(fileName));
                            }
                            break;
                        }
                    case FileExistsAction.AddIndex:
                        {
                            int index = 1;
                            do
                            {
                                String fileNameNoIndex = System.IO.Path.GetFileNameWithoutExtension(FileName) + index.ToString() + System.IO.Path.GetExtension(FileName);
                                fileName = System.IO.Path.Combine(commonPath_ApplicationData, fileNameNoIndex);
                                index++;
                            } while (System.IO.File.Exists(fileName));
                            break;
                        }
                }
            }

            return fileName;
        }

        #region SerializeDeserialize

        /// <summary>
        /// Writes to the per-user product/subproduct folder; passing true removes any existing file
        /// before the serializer writes.
        /// </summary>
        public static void SerializeXml(object oSerializationObject, string sFileName)
        {
            string sFilePath = GetFileName(sFileName, true);
            Serializer.SerializeXml(oSerializationObject, sFilePath);
        }

        /// <summary>
        /// Writes to roaming AppData\productFolder\subProductFolder as given by the caller,
        /// bypassing the AppDomain and Resources names; folders are created first, then GetFullPath
        /// with Delete removes an existing file.
        /// </summary>
        public static void SerializeXml(object oSerializationObject, string sFileName, string productFolder, string subProductFolder)
        {
            string productAndSubproduct = System.IO.Path.Combine(productFolder, subProductFolder);
            String commonPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            String commonPath_ApplicationData = Path.Combine(commonPath, productAndSubproduct);
            if (!System.IO.Directory.Exists(commonPath_ApplicationData))
            {
                string[] partsDirectory = productAndSubproduct.Split('\\');
                String prefix = commonPath;
                for (int i = 0; i < partsDirectory.Length; i++)
                {
                    prefix += "\\" + partsDirectory[i];
                    if (!System.IO.Directory.Exists(prefix))
                    {
                        System.IO.Directory.CreateDirectory(prefix);
                    }
                }
            }
            String finalPath = GetFullPath(commonPath_ApplicationData, sFileName, FileExistsAction.Delete);
            Serializer.SerializeXml(oSerializationObject, finalPath);
        }

        /// <summary>
        /// Resolving the name also creates any missing product folders before the delete.
        /// </summary>
        public static void DeleteFile(string sFileName)
        {
            InputOutputUtilities.DeleteFile(GetFileName(sFileName, true));
        }

        /// <summary>
        /// Resolves with None, so an existing file is never touched, though missing folders are
        /// still created; returns null when the file is absent, and anything Serializer throws is
        /// not caught here.
        /// </summary>
        public static object DeserializeXml(Type oSerializationClass, string sFileName)
        {
            string sFileNameFull = GetFileName(sFileName, false);
            if (System.IO.File.Exists(sFileNameFull))
            {
                return Serializer.DeserializeXml(oSerializationClass, sFileNameFull, false, false);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Reads from a caller-given product/subproduct folder without creating it and returns null
        /// when the file is absent.
        /// </summary>
        public static object DeserializeXml(Type oSerializationClass, string sFileName, string productFolder, string subProductFolder)
        {
            string productAndSubproduct = System.IO.Path.Combine(productFolder, subProductFolder);
            String commonPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            String commonPath_ApplicationData = Path.Combine(commonPath, productAndSubproduct);
            String finalPath = GetFullPath(commonPath_ApplicationData, sFileName, FileExistsAction.None);
            if (System.IO.File.Exists(finalPath))
            {
                return Serializer.DeserializeXml(oSerializationClass, finalPath, false, false);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Builds the path in a caller-given product/subproduct folder without creating folders or
        /// touching an existing file.
        /// </summary>
        public static String GetFilePath(string sFileName, string productFolder, string subProductFolder)
        {
            string productAndSubproduct = System.IO.Path.Combine(productFolder, subProductFolder);
            String commonPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            String commonPath_ApplicationData = Path.Combine(commonPath, productAndSubproduct);
            String finalPath = GetFullPath(commonPath_ApplicationData, sFileName, FileExistsAction.None);
            return finalPath;
        }

        /// <summary>
        /// Joins folder and FileName with a backslash and applies fileExistsAction. Nothing is
        /// created here, so writers create the folder first, as the four-argument SerializeXml
        /// does.
        /// </summary>
        public static string GetFullPath(string folder, string FileName, FileExistsAction fileExistsAction)
        {
            String fileName = folder + "\\" + FileName;
            if (System.IO.File.Exists(fileName))
            {
                switch (fileExistsAction)
                {
                    case FileExistsAction.Delete:
                        {
                            InputOutputUtilities.DeleteFile(fileName);
                            break;
                        }
                    case FileExistsAction.DeleteOrAddIndex:
                        {
                            // If there is no possibility to delete, we change name in AddIndex way.
                            try
                            {
                                System.IO.File.Delete(fileName);
                            }
                            catch (Exception e)
                            {
                                int index = 1;
                                do
                                {
                                    // Indexed names are built from FileName's stem and extension
                                    // and placed in folder, as in GetFileName.
                                    String fileNameNoIndex = System.IO.Path.GetFileNameWithoutExtension(FileName) + index.ToString() + System.IO.Path.GetExtension(FileName);
                                    fileName = System.IO.Path.Combine(folder, fileNameNoIndex);
                                    index++;
                                } while (System.IO.File.Exists(fileName));
                            }
                            break;
                        }
                    case FileExistsAction.AddIndex:
                        {
                            int index = 1;
                            do
                            {
                                String fileNameNoIndex = System.IO.Path.GetFileNameWithoutExtension(FileName) + index.ToString() + System.IO.Path.GetExtension(FileName);
                                fileName = System.IO.Path.Combine(folder, fileNameNoIndex);
                                index++;
                            } while (System.IO.File.Exists(fileName));
                            break;
                        }
                }
            }

            return fileName;
        }

        /// <summary>
        /// Writes a licence file in the per-user folder, encrypted with the password; any existing file is replaced.
        /// </summary>
        public static void SerializeLicence(object oSerializationObject, string sFileName, string password)
        {
            Serializer.SerializeXml(oSerializationObject, GetFileName(sFileName, true), password);
        }

        /// <summary>
        /// Reads a licence file of the per-user folder written by SerializeLicence. Returns null when the file is
        /// absent; a file the password does not open throws. The machine name is not part of the key.
        /// </summary>
        public static object DeserializeLicenseXml(Type oSerializationClass, string sFileName, string password, string machineName)
        {
            string sFileNameFull = GetFileName(sFileName, false);
            return System.IO.File.Exists(sFileNameFull) ? Serializer.DeserializeXml(oSerializationClass, sFileNameFull, password) : null;
        }

        /// <summary>
        /// Writes to the exact path with the password passed through to Serializer; no folder
        /// creation or existing-file handling.
        /// </summary>
        public static void SerializeLicenseXmlWithPath(object oSerializationObject, string fullPath, string password)
        {
            Serializer.SerializeXml(oSerializationObject, fullPath, password);
        }

        /// <summary>
        /// Unlike DeserializeLicenseXml there is no existence check, so a missing file goes
        /// straight to Serializer.
        /// </summary>
        public static object DeserializeLicenceFromPath(Type oSerializationClass, string fullPath, string password)
        {
            return Serializer.DeserializeXml(oSerializationClass, fullPath, password);
        }

        #endregion SerializeDeserialize

        #region CheckPermissions

        /// <summary>
        /// Probes write and delete rights by creating, writing and deleting test_Permissions.txt.
        /// Product and subproduct come straight from Resources, so AppDomain overrides are not
        /// applied here. When that folder does not exist, the probe runs in the roaming AppData
        /// root instead. Any exception yields false.
        /// </summary>
        public static bool CheckWritePermissionsInApplicationDataFolder()
        {
            String commonPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string productAndSubproduct = System.IO.Path.Combine(Resources.ApplicationData_ProductD81, Resources.ApplicationData_SubProductD81);
            String commonPath_ApplicationData = Path.Combine(commonPath, productAndSubproduct);
            String filePath = commonPath_ApplicationData + "\\" + "test_Permissions.txt";
            if (System.IO.Directory.Exists(commonPath_ApplicationData))
            {
                try
                {
                    // FileMode.Create overwrites an existing probe file, so a leftover from an
                    // earlier run does not fail the check.
                    using (FileStream fs = new FileStream(filePath, FileMode.Create))
                    {
                        using (TextWriter w = new StreamWriter(fs))
                        {
                            w.WriteLine("some text");
                        }
                    }

                    // Test if we can delete file...
                    File.Delete(filePath);
                }
                catch (UnauthorizedAccessException e)
                {
                    return false;
                }
                catch (Exception e)
                {
                    return false;
                }
            }
            else
            {
                filePath = commonPath + "\\" + "test_Permissions.txt";
                try
                {
                    using (FileStream fs = new FileStream(filePath, FileMode.Create))
                    {
                        using (TextWriter w = new StreamWriter(fs))
                        {
                            w.WriteLine("sometext");
                        }
                    }

                    // Test if we can delete file...
                    File.Delete(filePath);
                }
                catch (UnauthorizedAccessException e)
                {
                    return false;
                }
                catch (Exception e)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same probe in a given folder; a folder that does not exist is not probed, and the method
        /// returns true.
        /// </summary>
        public static bool CheckWritePermissionsInApplicationDataFolder(string folder)
        {
            String filePath = folder + "\\" + "test_Permissions.txt";
            if (System.IO.Directory.Exists(folder))
            {
                try
                {
                    using (FileStream fs = new FileStream(filePath, FileMode.Create))
                    {
                        using (TextWriter w = new StreamWriter(fs))
                        {
                            w.WriteLine("some text");
                        }
                    }

                    // Test if we can delete file...
                    File.Delete(filePath);
                }
                catch (UnauthorizedAccessException e)
                {
                    return false;
                }
                catch (Exception e)
                {
                    return false;
                }
            }

            return true;
        }

        #endregion CheckPermissions

        /// <summary>
        /// Like the two-argument DeserializeXml but wrapped in a catch, so resolution errors, read
        /// errors and a missing file all return null.
        /// </summary>
        public static object DeserializeXml(Type oSerializationClass, string sFileName, bool catchExceptions)
        {
            try
            {
                string sFileNameFull = GetFileName(sFileName, false);
                if (System.IO.File.Exists(sFileNameFull))
                {
                    return Serializer.DeserializeXml(oSerializationClass, sFileNameFull, false, false);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads from an exact path, returns null when the file is absent, and forwards
        /// useCanDeserializeToCheck to Serializer.
        /// </summary>
        public static object DeserializeXmlFromPath(Type oSerializationClass, string fullPath, bool useCanDeserializeToCheck = false)
        {
            if (System.IO.File.Exists(fullPath))
            {
                return Serializer.DeserializeXml(oSerializationClass, fullPath, false, useCanDeserializeToCheck);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the resolved per-user path without deleting an existing file; missing folders
        /// are created as a side effect of GetFileName.
        /// </summary>
        public static string GetFilePath(string sFileName)
        {
            string sFileNameFull = GetFileName(sFileName, false);
            return sFileNameFull;
        }

        /// <summary>
        /// Moves a file within the per-user folder by copy then delete. The new name is resolved
        /// with delete, so a file already at pathNew is removed first. Any exception is ignored; if
        /// the copy throws, the delete is not reached and the old file remains.
        /// </summary>
        public static void RenameFile(string pathOld, string pathNew)
        {
            try
            {
                string pathOldFullPath = GetFileName(pathOld, false);
                string pathFullPathNew = GetFileName(pathNew, true);
                System.IO.File.Copy(pathOldFullPath, pathFullPathNew);
                System.IO.File.Delete(pathOldFullPath);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Writes to the exact path given, with no folder creation or existing-file handling.
        /// </summary>
        public static void SerializeXmlWithPath(object oSerializationObject, string fullPath)
        {
            Serializer.SerializeXml(oSerializationObject, fullPath);
        }

        /// <summary>
        /// Returns roaming AppData\productFolder\subProductFolder without creating it.
        /// </summary>
        public static string GetFolderPath(string productFolder, string subProductFolder)
        {
            string productAndSubproduct = System.IO.Path.Combine(productFolder, subProductFolder);
            String commonPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            String commonPath_ApplicationData = Path.Combine(commonPath, productAndSubproduct);
            return commonPath_ApplicationData;
        }

        /// <summary>
        /// Exceptions from File.Delete are ignored; File.Delete itself does nothing when the file
        /// is absent.
        /// </summary>
        public static void DeleteFileByFullPath(string fullPath)
        {
            try
            {
                System.IO.File.Delete(fullPath);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Copies into the per-user product folder under destinationFileName after any file already
        /// there is removed. Returns the destination path on success and an empty string when the
        /// copy throws.
        /// </summary>
        public static string CopyFile2IsolatedStorage(string sourceFullFileName, string destinationFileName)
        {
            String destination = GetFileName(destinationFileName, true);
            try
            {
                File.Copy(sourceFullFileName, destination);
                return destination;
            }
            catch
            {

            }

            return string.Empty;
        }

        /// <summary>
        /// Registers libraryPath with the host under displayName prefixed with T4B. Entries for the
        /// plain, T4B and T4R forms of the name are removed first, then the dictionary is read
        /// again. If the prefixed name is still present, it is replaced only when its path differs,
        /// and the method returns. Otherwise the entry is added and the whole dictionary is written
        /// back.
        /// </summary>
        public static void SetLibraryPaths(UIControlledApplication application, string displayName, string libraryPath)
        {
            RemoveFromLibraryPath(application, displayName);
            var paths = application.ControlledApplication.GetLibraryPaths();
            // The prefix is added only after RemoveFromLibraryPath, which builds its own prefixed
            // forms from the plain name, so callers pass displayName without a prefix.
            displayName = @"T4B " + displayName;
            foreach(var path in paths)
            {
                if (path.Key.Equals(displayName))
                {
                    if(!path.Value.Equals(libraryPath))
                    {
                        paths.Remove(path);
                        paths.Add(displayName, libraryPath);
                        application.ControlledApplication.SetLibraryPaths(paths);
                    }
                    return;
                }
            }
            paths.Add(displayName, libraryPath);
            application.ControlledApplication.SetLibraryPaths(paths);
        }
        public static void RemoveLibraryPath(UIControlledApplication application, string displayName, string libraryPath)
        {
        }
        /// <summary>
        /// Removes entries keyed by displayName, by T4B displayName and by T4R displayName, and
        /// writes the paths back only if one was removed. Any exception is ignored, and the host
        /// keeps its old paths when the write is not reached.
        /// </summary>
        public static void RemoveFromLibraryPath(UIControlledApplication application, string displayName)
        {
            try
            {
                var paths = application.ControlledApplication.GetLibraryPaths();
                var t4bName = $@"T4B {displayName}";
                var changed = false;
                if (paths.ContainsKey(displayName))
                {
                    paths.Remove(displayName);
                    changed = true;
                }
                if (paths.ContainsKey(t4bName))
                {
                    paths.Remove(t4bName);
                    changed = true;
                }
                t4bName = $@"T4R {displayName}";
                if (paths.ContainsKey(t4bName))
                {
                    paths.Remove(t4bName);
                    changed = true;
                }
                if (changed)
                {
                    application.ControlledApplication.SetLibraryPaths(paths);
                }
            }
            catch
            {
            }
        }
    }
}
