using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Linq;
using System.IO;
using System.Text;
using SELVANO.Common;
using SELVANO.SELVANOSuite.ExpressionLanguage;

namespace SELVANO.SELVANOSuite.WebServicesExtensions
{
    /// <summary>
    /// Handling for file store.
    /// </summary>
    public class FileStore : IFileStore
    {
        /// <summary>
        /// Files cache.
        /// </summary>
        private Dictionary<string, byte[]> filesCache = new Dictionary<string, byte[]>();

        /// <summary>
        /// Root path
        /// </summary>
        private string rootPath;

        /// <summary>
        /// Normalised in the constructor so that every entry is "" or starts with "."; it is never
        /// empty.
        /// </summary>
        private List<string> fileSuffixes;

        /// <summary>
        /// Mode of the file store.
        /// </summary>
        private FileStoreMode fileStoreMode;

        /// <summary>
        /// Flag which is set when the file store initialization fails.
        /// </summary>
        private bool initializationFailed = false;

        /// <summary>
        /// Error which occurred in file store initialization (or null if no error).
        /// </summary>
        private string errorMessage = null;

        /// <summary>
        /// On failure the error is either thrown or stored; when stored, every later lookup throws
        /// with the collected messages.
        /// </summary>
        public FileStore(string rootPath, List<string> fileSuffixes, FileStoreMode fileStoreMode, bool throwExceptionOnInitialization)
        {
            try
            {
                if (string.IsNullOrEmpty(rootPath))
                {
                    throw new Exception("File store root path cannot be empty");
                }

                this.rootPath = rootPath;
                this.fileSuffixes = new List<string>();
                foreach (string suffix in fileSuffixes)
                {
                    // An empty suffix means the path is also tried exactly as given, with nothing
                    // appended.
                    if(suffix == "") {
                        this.fileSuffixes.Add("");
                    } else if(suffix.StartsWith(".")) {
                        this.fileSuffixes.Add(suffix);
                    } else {
                        // "txt" becomes ".txt", so both forms of a suffix behave the same.
                        this.fileSuffixes.Add("." + suffix);
                    }

                }
                // With no suffixes at all, paths are matched only as given.
                if(this.fileSuffixes.Count == 0) {
                    this.fileSuffixes.Add("");
                }
                this.fileStoreMode = fileStoreMode;

                if (this.fileStoreMode == FileStoreMode.Cache ||
                    this.fileStoreMode == FileStoreMode.OnlyCache)
                {
                    readFilesToCache();
                }
            }
            catch (Exception ex)
            {
                initializationFailed = true;

                string generateErrorMessage = "";
                for (Exception current = ex; current != null; current = current.InnerException)
                {
                    // Messages are built up with the innermost first: an outer "A" and an inner
                    // "B" give "B\r\nA\r\n".
                    generateErrorMessage = current.Message + "\r\n" + generateErrorMessage;
                }

                errorMessage = generateErrorMessage;

                if (throwExceptionOnInitialization)
                {
                    throw new Exception("File store initialization failed", ex);
                }
            }
        }

        /// <summary>
        /// Gets the file as a string (assuming UTF-8 compatible source bytes).
        /// </summary>
        /// <param name="filePath">File path</param>
        /// <returns>File content as string</returns>
        public string getFileAsString(string filePath)
        {
            byte[] fileAsByteArray = getFileAsByteArray(filePath);
            return Encoding.UTF8.GetString(fileAsByteArray, 0, fileAsByteArray.Length);
        }

        /// <summary>
        /// Get a file as byte array.
        /// </summary>
        /// <param name="filePath">File path</param>
        /// <returns>File content as byte array</returns>
        public byte[] getFileAsByteArray(string filePath)
        {
            if (initializationFailed)
            {
                throw new Exception("File store initialization has failed: " + errorMessage);
            }

            // Cache keys are built as "\relative\path", so the requested path is converted to that
            // form before any lookup. Example: "a/b" becomes "\a\b".
            filePath = filePath.Replace("/", "\\");
            if (!filePath.StartsWith("\\"))
            {
                filePath = "\\" + filePath;
            }

            if ((this.fileStoreMode == FileStoreMode.Cache ||
                this.fileStoreMode == FileStoreMode.OnlyCache) &&
                existsFileInCache(filePath))
            {
                return getFileFromCache(filePath);
            }

            // OnlyCache never reads from disk; anything missing from the cache is reported as not
            // found.
            if (this.fileStoreMode == FileStoreMode.OnlyCache &&
                !existsFileInCache(filePath))
            {
                throw new Exception("File \"" + filePath + "\" was not found from file cache");
            }

            if (this.fileStoreMode == FileStoreMode.Cache && existsFileInOriginalSource(filePath))
            {
                byte[] result = getFileFromOriginalSource(filePath);
                // After any disk hit, the whole cache is rebuilt from the root, so a single new
                // file costs a full tree read.
                readFilesToCache(); // Update cache after file reading from disk
                return result;
            }

            if (this.fileStoreMode == FileStoreMode.NoCache &&
                existsFileInOriginalSource(filePath))
            {
                return getFileFromOriginalSource(filePath);
            }

            if (this.fileStoreMode == FileStoreMode.Cache)
            {
                throw new Exception("File \"" + filePath + "\" was not found from the cache or original source (e.g. disk)");
            }
            else
            {
                throw new Exception("File \"" + filePath + "\" was not found from the original source (e.g. disk)");
            }
        }

        /// <summary>
        /// Check whether the file exists.
        /// </summary>
        /// <param name="filePath">File path</param>
        /// <returns>True if the file exists else false</returns>
        public bool existsFile(string filePath)
        {
            if (initializationFailed)
            {
                throw new Exception("File store initialization has failed: " + errorMessage);
            }

            filePath = filePath.Replace("/", "\\");
            if (!filePath.StartsWith("\\"))
            {
                filePath = "\\" + filePath;
            }

            if ((this.fileStoreMode == FileStoreMode.Cache ||
                this.fileStoreMode == FileStoreMode.OnlyCache) &&
                existsFileInCache(filePath))
            {
                return true;
            }

            if (this.fileStoreMode == FileStoreMode.OnlyCache &&
                !existsFileInCache(filePath))
            {
                return false;
            }

            // This existence check also triggers a full cache rebuild.
            if (this.fileStoreMode == FileStoreMode.Cache && existsFileInOriginalSource(filePath))
            {
                readFilesToCache(); // Update cache after file reading from disk
                return true;
            }

            if (this.fileStoreMode == FileStoreMode.NoCache &&
                existsFileInOriginalSource(filePath))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Check whether the file exists in the cache.
        /// </summary>
        /// <param name="filePath">File path</param>
        /// <returns>True if the file exists else false</returns>
        private bool existsFileInCache(string filePath)
        {
            foreach (string suffix in fileSuffixes) {
                // Suffixes are tried in list order; the first key that matches wins.
                if(filesCache.ContainsKey(filePath + suffix)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Check whether the file exists in the original file source (e.g. disk).
        /// </summary>
        /// <param name="filePath">File path</param>
        /// <returns>True if the file exists else false</returns>
        private bool existsFileInOriginalSource(string filePath)
        {
            foreach (var suffix in fileSuffixes) { 
                if (System.IO.File.Exists(toDiskPath(filePath + suffix)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Get a file as byte array from file cache.
        /// </summary>
        /// <param name="filePath">File path</param>
        /// <returns>File content as byte array</returns>
        private byte[] getFileFromCache(string filePath)
        {
            foreach (var suffix in fileSuffixes) {
                if(filesCache.ContainsKey(filePath + suffix)) {
                    return filesCache[filePath + suffix];
                }
            }

            throw new Exception("File \"" + filePath + "\" not found from file cache");
        }

        /// <summary>
        /// Get a file as byte array from the original source (e.g. disk).
        /// </summary>
        /// <param name="filePath">File path</param>
        /// <returns>File content as byte array</returns>
        private byte[] getFileFromOriginalSource(string filePath)
        {
            foreach (var suffix in fileSuffixes) {
                string fullPath = toDiskPath(filePath + suffix);

                // Requests that reference a parent folder are rejected only on this disk-read
                // path. The existence checks above do not apply this rule.
                if (fullPath.Contains(".."))
                {
                    throw new Exception("File path cannot contain parent folder reference (..)");
                }

                try
                {
                    if (System.IO.File.Exists(fullPath))
                    {
                        return readAllBytes(fullPath);
                    }
                }
                catch (FileNotFoundException ex)
                {
                    throw new Exception("Tried to read file \"" + fullPath + "\" which was not found.", ex);
                }
                catch (Exception ex)
                {
                    throw new Exception("Tried to read file \"" + fullPath + "\" and an error was encountered.", ex);
                }
            }

            // Reached when none of the suffixed candidates exists on disk.
            throw new Exception("File \"" + toDiskPath(filePath) + "\" with any of suffixes "+string.Join(", ", fileSuffixes.ToArray())+" was not found from the original source (e.g. disk)");
        }

        /// <summary>
        /// The disk path of a file path given in the "\\relative\\path" form of the cache keys.
        /// </summary>
        private string toDiskPath(string filePath)
        {
            return Path.Combine(rootPath, filePath.TrimStart('\\').Replace('\\', Path.DirectorySeparatorChar));
        }

        /// <summary>
        /// Read files to cache
        /// </summary>
        public void readFilesToCache()
        {
            // Read application files to memory cache
            filesCache = new Dictionary<string, byte[]>();
            readFilesToCacheRecursive(rootPath, rootPath);
        }

        /// <summary>
        /// Read directory files to cache recursively.
        /// </summary>
        /// <param name="filesPath">Directory path</param>
        /// <param name="filesRootPath">Root path for files (where first-level files can be found from)</param>
        private void readFilesToCacheRecursive(string filesPath, string filesRootPath)
        {
            string[] files = null;

            try
            {
                files = Directory.GetFiles(filesPath);
            }
            catch (Exception ex)
            {
                Exception ex2 = new Exception("Error in getting files from directory " + filesPath, ex);
                throw ex2;
            }

            foreach (string file in files)
            {
                // An empty suffix caches every file; otherwise only files with a matching ending
                // are kept.
                if(fileSuffixes.Contains("") || StringEndsWithAny(file, fileSuffixes)) { 
                    byte[] byteArray = null;
                    try
                    {
                        byteArray = readAllBytes(file);
                    }
                    catch (FileNotFoundException ex)
                    {
                        throw new Exception("Tried to read file \"" + file + "\" which was not found.", ex);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Tried to read file \"" + file + "\" and an error was encountered.", ex);
                    }
                    // Drops the root and its separator, so "C:\root\a\b.txt" becomes the key
                    // "\a\b.txt". This assumes the root has no trailing separator.
                    string relativePath = file.Substring(filesRootPath.Length + 1);
                    // Add throws if the same key appears twice; such a failure stops the whole
                    // cache build.
                    filesCache.Add("\\" + relativePath.Replace(Path.DirectorySeparatorChar, '\\'), byteArray);
                }
            }

            string[] dirs = null;
            try
            {
                dirs = Directory.GetDirectories(filesPath);
            }
            catch (Exception ex)
            {
                Exception ex2 = new Exception("Error in getting directories in " + filesPath, ex);
                throw ex2;
            }
            foreach (string dir in dirs)
            {
                readFilesToCacheRecursive(dir, filesRootPath);
            }
        }

        /// <summary>
        /// Read all bytes in the file (Note: This function works similarly as .NET functions File.ReadAllBytes or
        /// System.IO.File.OpenRead, but this function always can read a file which is opened in third party program).
        /// </summary>
        /// <param name="fileName">File path and filename.</param>
        /// <returns>File content as byte array</returns>
        public byte[] readAllBytes(string fileName)
        {
            byte[] buff = null;
            // FileShare.ReadWrite lets the file be opened even while another process holds it open
            // for reading or writing.
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                buff = new byte[fs.Length];
                // A single Read call is assumed to fill the whole buffer, and the length is cast
                // to int, which limits files to under 2 GB.
                fs.Read(buff, 0, (int)fs.Length);        
            }
            return buff;
            
        }

        /// <summary>
        /// Checks if given search target string ends with either of the given search strings.
        /// </summary>
        /// <param name="searchTarget">Search target string to check</param>
        /// <param name="searchList">List of strings which are searched from the end of the search target</param>
        /// <returns>True if the search target ends with any of the searchList strings</returns>
        public static bool StringEndsWithAny(string searchTarget, List<string> searchList)
        {
            // A null target or list never matches.
            if (searchList == null || searchTarget == null)
            {
                return false;
            }

            foreach (string search in searchList)
            {
                if (searchTarget.EndsWith(search))
                {
                    return true;
                }
            }

            return false;
        }


        public void Dispose()
        {
            filesCache = null; 
        }
    }
}
