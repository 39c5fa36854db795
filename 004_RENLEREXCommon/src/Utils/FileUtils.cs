/*
 * Builds and splits Windows-style file paths, checks and deletes files and folders, writes byte
 * arrays to disk, and makes thumbnail copies of images. Folder strings are normalised to end with
 * a backslash, and RenderAbsoluteFilePath joins a root folder with a web-style relative path such
 * as ~/img/a.png. File operation failures are logged through the shared Log instance and reported
 * as a false return rather than thrown. CreateThumbnail combines these helpers: it builds the
 * image and thumbnail folder paths, creates the thumbnail folder if needed, derives the thumbnail
 * name and hands the loaded image to GenUtils.SaveImageCustomSize.
 */
using System;
using System.Linq;
using System.IO;
using System.Web;
using RENLEREX.Common;
using System.Drawing;

namespace RENLEREX.Common.Utils
{
    public class FileUtils
    {
        /// <summary>
        /// Taken from the Log singleton once, when the class is first used; entries are only
        /// written if Log.Init has run.
        /// </summary>
        protected static RENLEREX.Common.Log Log = RENLEREX.Common.Log.Instance;

        /// <summary>
        /// A folder counts only if the string already ends with a backslash and the folder exists,
        /// so C:\data is rejected even when that folder is there.
        /// </summary>
        public static bool VerifyFolder(string sFolder)
        {
            if(sFolder.Length == 0 )
            {
                return false;
            }
            if(sFolder[sFolder.Length - 1] != '\\')
            {
                return false;
            }
            return Directory.Exists(sFolder);
        }
        /// <summary>
        /// Unlike VerifyFolder, a missing trailing backslash is added, and through ref the caller's
        /// string keeps it.
        /// </summary>
        public static bool ValidateFolder(ref string sFolder)
        {
            if (sFolder.Length == 0)
            {
                return false;
            }
            if (sFolder[sFolder.Length - 1] != '\\')
            {
                sFolder += "\\";
            }
            return Directory.Exists(sFolder);
        }
        public static bool VerifyFilePath(string sFilePath)
        {
            return File.Exists(sFilePath);
        }

        /// <summary>
        /// Returns an empty string when the root folder does not exist, or when verifyFileExists is
        /// set and the file is missing. For example, root C:\site and ~/img/a.png give
        /// C:\site\img\a.png.
        /// </summary>
        public static string RenderAbsoluteFilePath(string rootPhysicalFolder, string relativePath, bool verifyFileExists)
        {
            string newPath = "";

            if (ValidateFolder(ref rootPhysicalFolder))
            {
                if (relativePath.StartsWith("~/"))
                {
                    relativePath = relativePath.Substring(2);
                }

                // The slash replacement runs over the whole joined path, so forward slashes in the
                // root are converted too.
                newPath = RenderRelativeFilePath(rootPhysicalFolder, relativePath).Replace('/', '\\');
                if (verifyFileExists && !VerifyFilePath(newPath))
                {
                    newPath = "";
                }
            }
            return newPath;
        }

        public static string RenderRelativeFilePath(string sFolder, string sFilename)
        {
            // An empty folder leaves the filename unchanged as the result.
            if (sFolder.Length > 0 && sFolder[sFolder.Length - 1] != '\\')
            {
                sFolder += "\\";
            }
            return sFolder + sFilename;
        }

        public static string RenderSubFolder(string sParentFolder, string sSubFolder)
        {
            // Both parts end up with a trailing backslash, so C:\data and thumbs give
            // C:\data\thumbs\.
            if (sParentFolder.Length > 0 && sParentFolder[sParentFolder.Length - 1] != '\\')
            {
                sParentFolder += "\\";
            }

            if (sSubFolder.Length > 0 && sSubFolder[sSubFolder.Length - 1] != '\\')
            {
                sSubFolder += "\\";
            }

            return sParentFolder + sSubFolder;
        }

        public static string GetFileName(string sPath)
        {
            if (sPath.Length == 0)
            {
                return "";
            }

            // Only backslashes count as separators, so a path using forward slashes is returned
            // whole.
            int n = sPath.LastIndexOf("\\");
            if (n == -1)
            {
                return sPath;
            }
            if (n == (sPath.Length - 1))
            {
                return "";                                          // ends with a file separator ?!
            }

            return sPath.Substring((n + 1));
        }

        public static string GetFileBaseName(string sPath)
        {
            string sFilename = GetFileName(sPath);
            // Cuts at the last dot, so a.b.png gives a.b, and a name whose only dot is its first
            // character gives an empty string.
            if (sFilename.Contains("."))
            {
                int n = sFilename.LastIndexOf(".");
                return sFilename.Substring(0, n);
            }
            return sFilename;
        }
        public static string GetFileExtension(string sPath)
        {
            string sFilename = GetFileName(sPath);

            if (sFilename.Contains("."))
            {
                int n = sFilename.LastIndexOf(".");
                // The extension keeps its dot, so photo.jpg gives .jpg.
                return sFilename.Substring(n);
            }
            return "";
        }

        public static bool DeleteFile(string sRootFolder, string sRelativeFolder, string sFilename)
        {
            // The path is built without checking that the file exists. When the folder is missing
            // the path is empty, and the delete attempt ends in the catch below, returning false.
            return DeleteFile(FileUtils.RenderAbsoluteFilePath(RenderSubFolder(sRootFolder, sRelativeFolder), sFilename, false));
        }

        public static bool DeleteFile(string sAbsolutePath)
        {
            bool bSuccess = true;
            try
            {
                // File.Delete does not throw for an absent file, so a missing file still returns
                // true.
                File.Delete(sAbsolutePath);
            }
            catch (Exception e)
            {
                Log.Error("Failed to delete file: " + sAbsolutePath);
                Log.Exception(e, "FileUtils.DeleteFile");
                bSuccess = false;
            }
            return bSuccess;
        }
        
        public static bool DeleteFolder(string sAbsoluteFolder)
        {
            bool bSuccess = true;
            try
            {
                // This is a non-recursive delete, so a folder that still holds files or subfolders
                // fails and returns false.
                Directory.Delete(sAbsoluteFolder);
            }
            catch (Exception e)
            {
                Log.Error("Failed to delete folder: " + sAbsoluteFolder);
                Log.Exception(e, "FileUtils.DeleteFolder");
                bSuccess = false;
            }
            return bSuccess;
        }

        public static bool WriteBinaryFile(string sAbsolutePath, ref byte[] Buffer)
        {
            bool bSuccess = true;

            if (GenUtils.IsInvalidStr(sAbsolutePath))
            {
                string sMsg = "Absolute path failed validation (does not exist): " + sAbsolutePath;
                Log.Error(sMsg);
                bSuccess = false;
                return bSuccess;
            }

            try
            {
                using FileStream oFileStream = new FileStream(sAbsolutePath, FileMode.Create);
                // FileMode.Create above replaces any existing file with the buffer contents.
                oFileStream.Write(Buffer, 0, Buffer.Length);
                oFileStream.Close();
                oFileStream.Dispose();
            }
            catch (Exception e)
            {
                Log.Error("Failed to write to file: " + sAbsolutePath);
                Log.Exception(e, "FileUtils.WriteBinaryFile");
                bSuccess = false;
            }

            return bSuccess;
        }

        public static bool CreateThumbnail(string sRootFolder, string sRelativeFolderImage, string sImageFilename, string sThumbnailSubFolder, string sThumbnailAppendix, int nThumbnailWidth, int nThumbnailHeight)
        {
            // Placeholders for the ref outputs of the full overload, whose values are discarded
            // here.
            int nImageWidth = 0;
            int nImageHeight = 0;
            string sAbsoluteThumbPath = "";

            return CreateThumbnail(sRootFolder, sRelativeFolderImage, sImageFilename, sThumbnailSubFolder, sThumbnailAppendix, nThumbnailWidth, nThumbnailHeight, ref nImageWidth, ref nImageHeight, ref sAbsoluteThumbPath);
        }

        public static bool CreateThumbnail(string sRootFolder, string sRelativeFolderImage, string sImageFilename, string sThumbnailSubFolder, string sThumbnailAppendix, int nThumbnailWidth, int nThumbnailHeight, ref int nImageWidth, ref int nImageHeight, ref string sAbsoluteThumbPath)
        {
            bool bSuccess = false;;

            string sAbsoluteFolderImage = FileUtils.RenderSubFolder(sRootFolder, sRelativeFolderImage);
            // The thumbnail folder is a subfolder of the image folder, not of the root.
            string sAbsoluteFolderThumb = FileUtils.RenderSubFolder(sAbsoluteFolderImage, sThumbnailSubFolder);
            string sAbsoluteImagePath = FileUtils.RenderAbsoluteFilePath(sAbsoluteFolderImage, sImageFilename, false);

            DirectoryInfo dirImages = new DirectoryInfo(sAbsoluteFolderImage);
            if (!dirImages.Exists)
            {
                Log.Error("Thumbnail export failed, image folder: " + sAbsoluteFolderImage + " does not exists ?!");
                return bSuccess;
            }

            DirectoryInfo dirThumbs = new DirectoryInfo(sAbsoluteFolderThumb);
            // A missing thumbnail folder is created; if creating it fails, the call ends with
            // false.
            if (!dirThumbs.Exists)
            {
                try
                {
                    Directory.CreateDirectory(sAbsoluteFolderThumb);
                    Log.Info("Created " + sAbsoluteFolderThumb + " thumbnail folder");
                }
                catch (Exception e)
                {
                    Log.Error("Invalid thumbnail folder: " + sAbsoluteFolderThumb);
                    Log.Exception(e, "FileUtils.CreateThumbnail");
                    return bSuccess;
                }
            }

            // A thumbnail is attempted only if the name is at least five characters long and
            // contains a dot that is neither its first nor its last character.
            if (sImageFilename.Length >= 5)
            {
                int nLastDot = sImageFilename.LastIndexOf(".");
                if (nLastDot > 0 && nLastDot < (sImageFilename.Length - 1))
                {
                    // The appendix goes before the extension, so photo.jpg with appendix _t gives
                    // photo_t.jpg.
                    string sThumbFilename = sImageFilename.Substring(0, nLastDot) + sThumbnailAppendix + sImageFilename.Substring(nLastDot);
                    // The ref path is filled before the image is loaded, so the caller receives it
                    // even when loading or saving fails.
                    sAbsoluteThumbPath = FileUtils.RenderAbsoluteFilePath(sAbsoluteFolderThumb, sThumbFilename, false);

                    try
                    {
                        using System.Drawing.Image oImage = Image.FromFile(sAbsoluteImagePath);

                        // The using declaration disposes the loaded image when the try block ends.
                        // nImageWidth and nImageHeight are passed by ref to the save call, which
                        // may fill them.
                        bSuccess = GenUtils.SaveImageCustomSize(sAbsoluteThumbPath, oImage, nThumbnailWidth, nThumbnailHeight, ref nImageWidth, ref nImageHeight);
                        if (!bSuccess)
                        {
                            Log.Error("Failed to save thumbnail: " + sImageFilename);
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Error("Failed to export thumbnail: " + sImageFilename);
                        Log.Exception(e, "FileUtils.CreateThumbnail");
                    }
                }
                else
                {
                    Log.Warning("Thumbnail export failed, image filename does not follow recognised naming convention: " + sImageFilename);
                }
            }
            else
            {
                Log.Warning("Thumbnail export failed, invalid file name: " + sImageFilename);
            }

            return bSuccess;
        }
    }
}
