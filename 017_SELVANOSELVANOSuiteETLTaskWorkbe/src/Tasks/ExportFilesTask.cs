/*
 * Writes each row of the dataset held in the "sourcedataset" property to disk. The bytes come from
 * the column named by "binarydatacolumn" and the path from the column named by "filepathcolumn".
 * The task stops at the first invalid row or failed write.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ETLTaskWorkbench.Tasks
{
    public class exportfilestask : TaskEngineTaskBase
    {
        public exportfilestask(XElement configuration, IContextManager context, Dictionary<string, object> commonParameters) : 
            base(configuration, context, commonParameters) // Nothing to do
        {
        }

        public override void processTask()
        {
            // No row properties are evaluated in this task, so this resolves from header
            // properties only.
            DataSet sourceDataset = getMandatoryProperty<DataSet>("sourcedataset");
            if (sourceDataset == null)
            {
                throw new Exception("Input dataset must not be null in ExportFiles task");
            }
            context.getLogger().writeLog("Found " + sourceDataset.rowsCount() + " files to write to disk", LogLevel.Information);

            // These two properties hold column names, and the actual data is read per row below.
            string dataColumn = getMandatoryProperty<string>("binarydatacolumn");
            string filepathColumn = getMandatoryProperty<string>("filepathcolumn");

            for (int i = 0; i < sourceDataset.rowsCount(); i++)
            {
                object file = sourceDataset.getCell(dataColumn, i);
                // The expression engine's file functions hand file contents over as DataFile.
                if (file is DataFile) file = ((DataFile)file).getData();
                // Row numbers in the messages are 1-based: index 0 is reported as row 1.
                if (file == null)
                {
                    throw new Exception("File data must not be null in row " + (i + 1) + ". row in ExportFiles task");
                }
                if (!(file is byte[]))
                {
                    throw new Exception("File data must be byte array in row " + (i + 1) + ". in ExportFiles task");
                }
                byte[] fileData = (byte[]) file;

                object filepath = sourceDataset.getCell(filepathColumn, i);
                if (filepath == null)
                {
                    throw new Exception("File location must not be null in row " + (i + 1) + ". in ExportFiles task");
                }
                if (!(filepath is string))
                {
                    throw new Exception("File location must be string in row " + (i + 1) + ". in ExportFiles task");
                }
                string filepathString = (string)filepath;

                context.getLogger().writeLog("Writing file: " + filepathString, LogLevel.Verbose);
                try
                {
                    // WriteAllBytes creates or overwrites the file, and it throws if the target
                    // directory does not exist.
                    File.WriteAllBytes(filepathString, fileData);
                }
                catch (Exception e)
                {
                    // Files written for earlier rows stay on disk when a later row fails.
                    throw new Exception("Writing following file failed: " + filepathString + " in row " + (i + 1), e);
                }
                context.getLogger().writeLog("Files written successfully to disk", LogLevel.Information);
            }
        }
    }
}
