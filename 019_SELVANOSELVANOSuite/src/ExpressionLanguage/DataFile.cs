using System.Linq;

namespace SELVANO.SELVANOSuite.ExpressionLanguage {
    /// <summary>
    /// A datatype to handle files inside expressions
    /// </summary>
    public class DataFile {
        /// <summary>
        /// Contains the actual data
        /// </summary>
        private byte[] data;

        /// <summary>
        /// Creates new datafile from existing binary data
        /// </summary>
        /// <param name="data">The data on which to base this datafile</param>
        public DataFile(byte[] data) {
            // A null input becomes an empty buffer, so size() gives 0 rather than throwing.
            if (data == null) this.data = new byte[0];
            else this.data = data;
        }

        /// <summary>
        /// Returns the same buffer, not a copy, so writes to it change this file.
        /// </summary>
        public byte[] getData() {
            return data;
        }

        /// <summary>
        /// Returns the total size of data in bytes
        /// </summary>
        /// <returns>The total size of data in bytes</returns>
        public int size() {
            return data.Count();
        }

        public object[] getDataAsObjectArray() {
            // Each byte is boxed separately, so the result has one object per byte.
            var result = new object[data.Count()];
            for(int i = 0; i < data.Count(); i++) {
                result[i] = data[i];
            }
            return result;
        }

        public override string ToString() {
            return "(Datafile_" + data.Count() + "bytes)";
        }

        public string toJSON() {
            // Bytes are written as decimal numbers. For example, bytes 1 and 255 give "[1, 255]".
            return "[" + string.Join(", ", data.ToArray()) + "]";
        }

        public string toJavascript() {
            return "[" + string.Join(", ", data.ToArray()) + "]";
        }
    }
}
