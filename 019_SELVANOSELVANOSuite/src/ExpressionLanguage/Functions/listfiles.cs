using System;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System.ServiceModel;
using System.IO;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions{
    // ListFiles
    // Function returns DataSet which consists of columns "filename", "filepath", "fullfilepath" of all
    // files in the directory given as parameter. Optional parameter can be given to include or not to include 
    // sub directories below the directory.
    public class listfiles : ExpressionFunctionBase {
        /// <summary>
        /// Rows collect here while traverseFolder recurses. evaluate replaces this with a new
        /// dataset before each traversal.
        /// </summary>
        private DataSet filesData;

        /// <summary>
        /// Takes one or two arguments: the directory path and an optional recursive flag, which
        /// defaults to false.
        /// </summary>
        public listfiles(IFunctionArguments args, 
            SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, 
            IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 1, 2) { }

        public override object evaluate() {
            string directoryPath = getMandatoryParameter<string>(0, false, false);
            bool recursive = getOptionalParameter<bool>(1, false, false, true);

            // Columns: filename, filepath, fullfilepath
            List<string> columns = new List<string>();
            columns.Add("filename");
            columns.Add("filepath");
            columns.Add("fullfilepath");
            filesData = new DataSet(columns.ToArray());

            traverseFolder(directoryPath, recursive);

            return filesData;
        }

        /// <summary>
        /// Depth-first traversal. A directory's files are added before those of its subdirectories.
        /// Any failure to read a directory aborts the whole listing with that directory named in
        /// the message.
        /// </summary>
        private void traverseFolder(string directoryPath, bool recursive) {
            // 1. Get all the files in current directory and add them as new rows to datatable
            string[] files;
            try {
                files = Directory.GetFiles(directoryPath);
            } catch (Exception ex) {
                throw new Exception("Error in getting files from directory " + directoryPath, ex);
            }
            foreach (string filePath in files) {
                // Null or empty paths are skipped without adding a row.
                if (!String.IsNullOrEmpty(filePath)) {
                    object[] dataRow = new object[3];
                    // Backslashes are treated as slashes only to find the split point. The stored
                    // substrings keep the original separators. "C:\a\b.txt" gives filename "b.txt"
                    // and filepath "C:\a".
                    int lastSlash = filePath.Replace('\\', '/').LastIndexOf('/');
                    if (lastSlash > -1) {
                        dataRow[0] = filePath.Substring(lastSlash + 1);
                        dataRow[1] = filePath.Substring(0, lastSlash);
                    } else {
                        // When the path has no separator, both filename and filepath hold the
                        // whole path.
                        dataRow[0] = filePath;
                        dataRow[1] = filePath;
                    }
                    dataRow[2] = filePath;

                    filesData.addRow(dataRow);
                }
            }

            // 2. if recursive get list of directories and run function traverseFolder(dir, recursive) for every directory
            if (recursive) {
                string[] directories = null;
                try {
                    directories = Directory.GetDirectories(directoryPath);
                } catch (Exception ex) {
                    throw new Exception("Error in getting directories in " + directoryPath, ex);
                }

                foreach (string dir in directories) {
                    traverseFolder(dir, recursive);
                }
            }
        }
    }
}
