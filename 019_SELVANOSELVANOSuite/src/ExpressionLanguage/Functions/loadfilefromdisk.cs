/*
 * Reads an entire file from a path into memory and wraps the bytes in a DataFile.
 */
using System;
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System.ServiceModel;
using System.IO;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions{
    // LoadFileFromDisk(file path)
    // Function loads file and returns a DataFile object
    public class loadfilefromdisk : ExpressionFunctionBase {

        public loadfilefromdisk(IFunctionArguments args, 
            SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, 
            IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 1, 1) { }

        public override object evaluate() {
            string filePath = getMandatoryParameter<string>(0, false, false);

            try {
                // A relative path is resolved against the process's current directory, and the
                // whole file is loaded in one read.
                return new DataFile(File.ReadAllBytes(filePath));
            } catch (FileNotFoundException ex) {
                throw new Exception("Tried to read file \"" + filePath + "\" which was not found", ex);
            } catch (Exception ex) {
                throw new Exception("Tried to read file \"" + filePath + "\" and an error was encountered", ex);
            }
        }
    }
}
