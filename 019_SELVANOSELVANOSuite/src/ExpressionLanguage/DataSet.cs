/*
 * Holds a table of named columns and rows of untyped cell values for the expression language.
 * DataSet owns the column-name array and a list of DataSetRow objects. Each row keeps its cell
 * array plus a reference back to the data set that added it, so any lookup by column name goes
 * through that data set. The set operations intersect, distinct and contains depend on
 * DataSetRow's value-based Equals and GetHashCode. DatasetComparer turns a text sort specification
 * into an order on rows. Rows are rendered as text, JSON or JavaScript through
 * QPRWSECommonFunctions helpers.
 */
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace SELVANO.SELVANOSuite.ExpressionLanguage
{
    public class DataSet
    {

        /// <summary>
        /// Column names in order. The constructor rejects null and duplicate names, so each name
        /// maps to exactly one index; getColumnNumber and containsSameColumns depend on this.
        /// </summary>
        protected string[] columns;
        /// <summary>
        /// Rows in insertion order; sort reorders this list in place.
        /// </summary>
        protected List<DataSetRow> data;

        public DataSet(string[] columns)
        {
            if (columns == null)
            {
                throw new Exception("Column definitions should not be empty");
            }

            // Distinct uses ordinal, case-sensitive string equality, so "A" and "a" count as two
            // different columns. For example, {"a","b","a"} gives 2 distinct names against 3
            // entries and throws.
            if (columns.Distinct().Count() != columns.Count())
            {
                throw new Exception("Duplicate column names were found. All columns: " + string.Join(", ", columns));
            }

            // The array is stored without copying, so later changes to the caller's array also
            // change these columns.
            this.columns = columns;
            this.data = new List<DataSetRow>();
        }

        /// <summary>
        /// The column checks of the other constructor run first. The list is then kept as given,
        /// with no check that each row's length matches the column count.
        /// </summary>
        public DataSet(string[] columns, List<DataSetRow> data) :this(columns)
        {
            this.data = data;
        }

        public string[] getColumns()
        {
            return columns;
        }

        public string getColumnName(int columnIndex)
        {
            // Valid indexes run from 0 to columns.Length - 1. With 3 columns, index 3 passes this
            // check and is reported by the next one as "Dataset has 3 columns".
            if (columnIndex < 0)
            {
                throw new Exception("Tried to reference dataset column index " + columnIndex + " (first column is number 0)");
            }
            if (columns.Length <= columnIndex)
            {
                throw new Exception("Dataset has " + columns.Length + " columns; tried to reference column " + columnIndex + " (first column is number 0)");
            }
            return columns[columnIndex];
        }

        public int rowsCount()
        {
            return this.data.Count;
        }

        public int columnsCount()
        {
            return this.columns.Length;
        }

        public DataSetRow getRow(int rowNumber)
        {
            if (rowNumber < 0)
            {
                throw new Exception("Tried to reference dataset row index " + rowNumber + " (first row is number 0)");
            }
            // Valid row numbers run from 0 to Count - 1, so an empty data set rejects every row
            // number.
            if (this.data.Count <= rowNumber)
            {
                throw new Exception("Dataset has " + this.data.Count + " rows; tried to reference row " + rowNumber + " (first row is number 0)");
            }
            return this.data[rowNumber];
        }

        /// <summary>
        /// The row length must equal the column count; for example, a 3-column data set rejects a
        /// 2-element array. The array itself becomes the row's storage without copying, whereas
        /// copyRow passes a fresh copy.
        /// </summary>
        public void addRow(object[] data)
        {
            if (this.columns.Count() != data.Count())
            {
                throw new Exception("Tried to add new row to a dataset which has different amount of columns (" + data.Count() + " vs. " + this.columns.Count() + ")");
            }

            DataSetRow row = new DataSetRow(data, this);
            this.data.Add(row);
        }

        public object getCell(int columnNumber, int rowNumber)
        {
            return getRow(rowNumber).getCell(columnNumber);
        }

        public object getCell(string columnName, int rowNumber)
        {
            return getRow(rowNumber).getCell(columnName);
        }

        /// <summary>
        /// A null cell fails the is-check for every T and throws. A boxed int read as long also
        /// throws, because "is" tests the runtime type and does no conversion.
        /// </summary>
        public T getCell<T>(int columnNumber, int rowNumber)
        {
            object cell = getRow(rowNumber).getCell(columnNumber);
            if (!(cell is T))
            {
                throw new Exception("Dataset cell value type is not \"" + typeof(T).Name + "\"");
            }
            return (T)cell;
        }

        /// <summary>
        /// Linear scan with exact, case-sensitive comparison. It returns -1 rather than throwing
        /// when the name is missing; DataSetRow.getCell(string) and reorderColumns turn -1 into
        /// their own exceptions.
        /// </summary>
        public int getColumnNumber(string columnName)
        {
            for (int c = 0; c < this.columns.Length; c++)
            {
                if (this.columns[c] == columnName)
                {
                    return c;
                }
            }
            return -1;
        }

        /// <summary>
        /// Column order is ignored, so ["a","b"] matches ["b","a"]. Equal counts plus every name of
        /// this being found in other is enough, because both column arrays are duplicate-free.
        /// </summary>
        public bool containsSameColumns(DataSet other)
        {
            if (this.columnsCount() != other.columnsCount())
            {
                return false;
            }

            List<string> otherColumns = new List<string>(other.columns);

            foreach (string columnName in this.columns)
            {
                if (!otherColumns.Contains(columnName))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Copies this data set's rows into a new data set laid out in other's column order,
        /// matching columns by name. Example: this has columns [a,b] and row {1,2}, and other has
        /// [b,a]; the result has columns [b,a] and row {2,1}. A missing column is detected only
        /// while cells are copied, so a data set with no rows never raises the mismatch error.
        /// </summary>
        public DataSet reorderColumns(DataSet other)
        {
            string[] otherColumns = other.getColumns();
            DataSet result = new DataSet(otherColumns);
            for (int r = 0; r < this.rowsCount(); r++)
            {
                object[] newRow = new object[otherColumns.Length];
                for (int c = 0; c < otherColumns.Length; c++)
                {
                    int otherColumnNumber = this.getColumnNumber(otherColumns[c]);
                    if (otherColumnNumber == -1)
                    {
                        throw new Exception("Datasets don't contain same columns; dataset rows cannot be reordered");
                    }
                    // The new row array refers to the same cell objects; the cells themselves are
                    // not cloned.
                    newRow[c] = getCell(otherColumnNumber, r);
                }
                result.addRow(newRow);
            }
            return result;
        }

        /// <summary>
        /// The other data set is first rearranged into this column order, so column order does not
        /// affect matching. Enumerable.Intersect then yields each matching row of this data set
        /// once, in this data set's order, using DataSetRow's Equals and GetHashCode. Duplicate
        /// rows therefore collapse to one.
        /// </summary>
        public DataSet intersect(DataSet other)
        {
            if (!containsSameColumns(other))
            {
                throw new Exception("Datasets don't contain same columns; intersect is not possible");
            }

            DataSet otherReordered = other.reorderColumns(this);

            DataSet result = new DataSet(columns);

            foreach (DataSetRow dataSetRow in this.data.Intersect(otherReordered.data))
            {
                // copyRow gives the result its own cell arrays, and the new rows refer back to the
                // result rather than to this data set.
                dataSetRow.copyRow(result);
            }
            return result;
        }


        /// <summary>
        /// Duplicates are found by value equality, and the first occurrence is kept in place. For
        /// example, rows {1,x},{2,y},{1,x} become {1,x},{2,y}.
        /// </summary>
        public DataSet distinct()
        {
            DataSet result = new DataSet(columns);
            foreach (DataSetRow dataSetRow in this.data.Distinct())
            {
                dataSetRow.copyRow(result);
            }
            return result;
        }

        /// <summary>
        /// Row arrays are copied, so replacing a cell in the copy leaves this data set untouched.
        /// The cell objects themselves are shared.
        /// </summary>
        public DataSet copy()
        {
            DataSet result = new DataSet(this.getColumns());
            foreach (DataSetRow row in this.data)
            {
                row.copyRow(result);
            }
            return result;
        }


        /// <summary>
        /// List.Contains calls DataSetRow's IEquatable Equals, so a row from another data set with
        /// equal values counts as contained.
        /// </summary>
        public bool contains(DataSetRow other)
        {
            return data.Contains(other);
        }


        /// <summary>
        /// Sorts the rows in place. List.Sort is not stable, so rows the comparer treats as equal
        /// may change their relative order.
        /// </summary>
        public void sort(DatasetComparer comparer)
        {
            this.data.Sort(comparer);
        }

        /// <summary>
        /// Keys are the column names, which are unique, so Add cannot meet a duplicate key. A bad
        /// row number throws from getCell.
        /// </summary>
        public Dictionary<string, object> getRowAsDictionary(int rowNumber)
        {
            Dictionary<string, object> row = new Dictionary<string, object>();
            for (int colNumber = 0; colNumber < this.columns.Length; colNumber++)
            {
                // getCell(int, int) checks the row number again for every column before reading
                // the cell.
                row.Add(this.columns[colNumber], getCell(colNumber, rowNumber));
            }
            return row;
        }

        /// <summary>
        /// Renders the column array and then each row through presentObjectAsString. The parts are
        /// joined with ", " inside double braces, and dateFormat is passed on for any date values.
        /// </summary>
        public string ToString(string dateFormat)
        {
            IList<string> rows = new List<string>();
            rows.Add(QPRWSECommonFunctions.presentObjectAsString(columns, dateFormat));
            for (int r = 0; r < this.data.Count; r++)
            {
                rows.Add(QPRWSECommonFunctions.presentObjectAsString(data[r], dateFormat));
            }
            return "{{" + string.Join(", ", rows.ToArray()) + "}}";
        }

        public override string ToString()
        {
            // The default date format is an ISO 8601-style timestamp with milliseconds and UTC
            // offset.
            return ToString("yyyy-MM-ddTHH:mm:ss.fffzzz");
        }

        /// <summary>
        /// Builds a JSON array with one object per row, keyed by column name. Rows are separated by
        /// a comma and CRLF, and a data set with no rows gives "[]".
        /// </summary>
        public string toJSON()
        {
            IList<object> rows = new List<object>();
            foreach (DataSetRow dataSetRow in data)
            {
                rows.Add(dataSetRow.toJSON());
            }
            return "[" + string.Join(",\r\n", rows.ToArray()) + "]";
        }

        /// <summary>
        /// Same layout as toJSON, but cell values are written by convertToJavascript.
        /// </summary>
        public string toJavascript()
        {
            IList<object> rows = new List<object>();
            foreach (DataSetRow dataSetRow in data)
            {
                rows.Add(dataSetRow.toJavascript());
            }
            return "[" + string.Join(",\r\n", rows.ToArray()) + "]";
        }

        /// <summary>
        /// Builds an array of arrays that holds only the cell values in column order, without
        /// column names.
        /// </summary>
        public string dataToJSON()
        {
            IList<object> rows = new List<object>();
            foreach (DataSetRow dataSetRow in data)
            {
                rows.Add(dataSetRow.dataToJSON());
            }
            return "[" + string.Join(",\r\n", rows.ToArray()) + "]";
        }
    }

    /// <summary>
    /// Orders rows by a list of column names, each ascending or descending, comparing cells with
    /// QPRWSECommonFunctions.compareObjects.
    /// </summary>
    public class DatasetComparer : IComparer<DataSetRow>
    {
        /// <summary>
        /// Parallel arrays: entry i holds the i-th sort column, and the matching entry of
        /// sortbyDirection holds "asc" or "desc".
        /// </summary>
        private string[] sortbyAttributes;
        private string[] sortbyDirection;

        public DatasetComparer(string sortBy)
        {
            // Parses a comma-separated specification. For example, "Amount desc, Name ASC, Id"
            // yields columns [Amount, Name, Id] with directions [desc, asc, asc]. The suffix test
            // ignores case and needs a space before the word, so "Indesc" stays a column name.
            string[] sortParameters = sortBy.Split(',');
            this.sortbyAttributes = new string[sortParameters.Length];
            this.sortbyDirection = new string[sortParameters.Length];

            for (int i = 0; i < sortParameters.Length; i++)
            {
                string param = sortParameters[i].Trim();
                if (param.ToLower().EndsWith(" desc") && param.Length > 5)
                {
                    this.sortbyDirection[i] = "desc";
                    this.sortbyAttributes[i] = param.Substring(0, param.Length - 5).Trim();
                }
                else
                {
                    this.sortbyDirection[i] = "asc";
                    if (param.ToLower().EndsWith(" asc"))
                    {
                        this.sortbyAttributes[i] = param.Substring(0, param.Length - 4).Trim();
                    }
                    else
                    {
                        this.sortbyAttributes[i] = param;
                    }
                }
            }
        }
        /// <summary>
        /// Walks the sort columns in order and returns the first non-zero comparison, negated for
        /// "desc". If every column compares equal, the rows tie with 0. Names are resolved through
        /// each row's own data set, so an unknown name throws.
        /// </summary>
        public int Compare(DataSetRow datasetRow1, DataSetRow datasetRow2)
        {
            for (int i=0; i < this.sortbyAttributes.Length; i++)
            {
                int comparisonResult = QPRWSECommonFunctions.compareObjects(datasetRow1.getCell(this.sortbyAttributes[i]), datasetRow2.getCell(this.sortbyAttributes[i]));
                if (comparisonResult != 0)
                {
                    if (this.sortbyDirection[i] == "asc")
                    {
                        return comparisonResult;
                    }
                    return -comparisonResult;

                }
            }
            return 0;
        }
    }

    /// <summary>
    /// One row of cells tied to the data set that added it. Equality, hashing and ordering all work
    /// on the cell values.
    /// </summary>
    public class DataSetRow : IComparable<DataSetRow>, IEquatable<DataSetRow>
    {
        /// <summary>
        /// Cell values by column index; the constructor stores the passed array as is.
        /// </summary>
        object[] data;
        /// <summary>
        /// The data set used to resolve column names and the column count.
        /// </summary>
        DataSet dataset;

        public DataSetRow(object[] data, DataSet dataset)
        {
            this.data = data;
            this.dataset = dataset;
        }

        public object getCell(int columnIndex)
        {
            // Valid indexes run from 0 to data.Length - 1; this checks the row's own array, not
            // the data set's column list.
            if (columnIndex < 0)
            {
                throw new Exception("Tried to reference dataset column " + columnIndex + " (first column is number 0)");
            }
            if (this.data.Length <= columnIndex)
            {
                throw new Exception("Dataset row has " + this.data.Length + " columns; tried to reference column " + columnIndex + " (first column is number 0)");
            }
            return this.data[columnIndex];
        }

        public object getCell(string columnName)
        {
            // Resolves the name through the owning data set's columns and then reads by index. An
            // unknown name throws instead of returning null.
            int columnNumber = this.dataset.getColumnNumber(columnName);
            if (columnNumber == -1)
            {
                throw new Exception("Column name \"" + columnName + "\" was not found.");
            }
            return getCell(columnNumber);
        }

        public object[] getData()
        {
            // Returns the internal array, so writing into it changes the row.
            return this.data;
        }

        public int numberOfColumns()
        {
            // Reports the data set's column count, not this row's array length; the two agree for
            // rows added through addRow.
            return this.dataset.columnsCount();
        }

        public string getColumnName(int index)
        {
            return this.dataset.getColumnName(index);
        }

        public int getColumnNumber(string columnName)
        {
            return this.dataset.getColumnNumber(columnName);
        }

        /// <summary>
        /// Compares cell by cell with compareObjects, and rows of different lengths are never
        /// equal. This is the method that List.Contains, Distinct and Intersect call through the
        /// default equality comparer.
        /// </summary>
        public bool Equals(DataSetRow other)
        {
            if (other == null || this.data.Length != other.data.Length)
            {
                return false;
            }
            for (int i = 0; i < this.data.Length; i++)
            {
                if (QPRWSECommonFunctions.compareObjects(this.data[i], other.data[i]) != 0)
                {
                    return false;
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            // XORs the cell hashes and skips nulls. As a result, rows with the same values in any
            // order, such as {1,2} and {2,1}, hash alike, and Equals then tells them apart.
            int hash = 0;
            for (int c = 0; c < data.Length; c++)
            {
                if (data[c] != null)
                {
                    hash = hash ^ data[c].GetHashCode();
                }
            }
            return hash;
        }

        public void copyRow(DataSet targetDataSet)
        {
            // Copies the cell array and adds it through addRow. addRow checks that the target has
            // the same column count and ties the new row to the target.
            object[] row = new object[this.data.Length];
            this.data.CopyTo(row, 0);
            targetDataSet.addRow(row);
        }

        /// <summary>
        /// Returns true if any field contains the search string
        /// </summary>
        /// <param name="searchString"></param>
        /// <returns></returns>
        public bool searchString(string searchString, string dateFormat)
        {
            // Null or empty search text matches every row.
            if (string.IsNullOrEmpty(searchString))
            {
                return true;
            }

            // The search text is lowercased once here, and string cells are lowercased too, so
            // text matching ignores case.
            searchString = searchString.ToLower();
            foreach (object cell in this.data)
            {
                if (cell is string)
                {
                    string value1 = ((string)cell).ToLower();
                    if(value1.Contains(searchString))
                    {
                        return true;
                    }
                    continue;
                }

                if(cell is DateTime)
                {
                    // The formatted date text is not lowercased, so a format that writes
                    // capitalised month names will not match the lowercased search text.
                    string value2 = ((DateTime)cell).ToString(dateFormat);
                    if (value2.Contains(searchString))
                    {
                        return true;
                    }
                    continue;
                }

                // Numeric cells are matched through ToString. Cells of other types, such as bool,
                // and null cells never match.
                if (cell is int || cell is short || cell is int || cell is long || cell is decimal || cell is double)
                {
                    string value3 = cell.ToString();
                    if (value3.Contains(searchString))
                    {
                        return true;
                    }
                    continue;
                }
            }
            return false;
        }

        /// <summary>
        /// For comparing two rows: returns 0 if equals; -1, if this < to; 1 if  this > than
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(DataSetRow other)
        {
            // Lexicographic by column index: the first column where compareObjects is non-zero
            // decides. The loop runs over the owning data set's column count and reads other's
            // cells at the same indexes.
            for (int c = 0; c < this.dataset.columnsCount(); c++)
            {
                string columnName = this.dataset.getColumnName(c);
                int comparisonResult = QPRWSECommonFunctions.compareObjects(this.data[c], other.data[c]);
                if (comparisonResult != 0)
                {
                    return comparisonResult;
                }
            }
            return 0;
        }

        public string ToString(string dateFormat)
        {
            IList<string> columnValues = new List<string>();
            for (int c = 0; c < this.data.Length; c++)
            {
                columnValues.Add(QPRWSECommonFunctions.presentObjectAsString(this.data[c], dateFormat));
            }
            // Cells are joined with a comma and no space, inside single braces.
            return "{" + string.Join(",", columnValues.ToArray()) + "}";
        }

        public override string ToString()
        {
            return ToString("yyyy-MM-ddTHH:mm:ss.fffzzz");
        }

        public string toJSON()
        {
            // Pairs each cell position with the column name at that index, and the value is
            // converted by convertToJSON.
            string[] columns = this.dataset.getColumns();
            List<string> rows = new List<string>();
            for (int c = 0; c < data.Length; c++)
            {
                rows.Add("\"" + columns[c] + "\": " + QPRWSECommonFunctions.convertToJSON(data[c]));
            }
            return "{" + string.Join(", ", rows.ToArray()) + "}";
        }

        public string toJavascript()
        {
            string[] columns = this.dataset.getColumns();
            List<string> rows = new List<string>();
            for (int c = 0; c < data.Length; c++)
            {
                rows.Add("\"" + columns[c] + "\": " + QPRWSECommonFunctions.convertToJavascript(data[c]));
            }
            return "{" + string.Join(", ", rows.ToArray()) + "}";
        }

        public string dataToJSON()
        {
            string[] columns = this.dataset.getColumns();
            List<string> rows = new List<string>();
            for (int c = 0; c < data.Length; c++)
            {
                // Only the values are written, in a JSON array with no column names.
                rows.Add(QPRWSECommonFunctions.convertToJSON(data[c]));
            }
            return "[" + string.Join(", ", rows.ToArray()) + "]";
        }
    }
}
