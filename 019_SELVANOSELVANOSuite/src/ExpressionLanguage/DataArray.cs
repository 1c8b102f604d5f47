using System;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage {
    /// <summary>
    /// An array datatype to be used inside expressions
    /// </summary>
    public class DataArray {
        /// <summary>
        /// Contains the actual data
        /// </summary>
        private List<object> data;

        /// <summary>
        /// Creates an empty array
        /// </summary>
        public DataArray() {
            data = new List<object>();
        }

        /// <summary>
        /// Creates a DataArray from any kind of existing object array
        /// </summary>
        /// <param name="data">The data to be copied to this DataArray</param>
        public DataArray(object[] data) {
            // The items are copied one by one, so later changes to the source array do not affect
            // this one. A null source gives an empty array.
            this.data = new List<object>();
            if (data != null) {
                for (int i = 0; i < data.Length; i++) {
                    this.data.Add(data[i]);
                }
            }
        }

        /// <summary>
        /// Creates a DataArray from a List
        /// </summary>
        /// <param name="data">The data to be used inside DataArray</param>
        public DataArray(List<object> data) {
            // The list is kept by reference, not copied, so later changes to the caller's list
            // show up in this array, and the reverse is also true. A null list gives an empty
            // array.
            if (data == null) this.data = new List<object>();
            else this.data = data;
        }

        /// <summary>
        /// Adds a new item to the end of the array
        /// </summary>
        /// <param name="item">The item to add</param>
        public void add(object item) {
            data.Add(item);
        }

        /// <summary>
        /// Returns the amount of items in the array
        /// </summary>
        /// <returns>the amount of items in the array</returns>
        public int count() {
            return data.Count;
        }

        /// <summary>
        /// Returns an item of the array at the given index
        /// </summary>
        /// <param name="index">the index in an item to return</param>
        /// <returns>An item at the given index</returns>
        public object getItem(int index) {
            // Only the upper bound is checked here. A negative index reaches the List indexer,
            // which throws ArgumentOutOfRangeException. The message counts from 1: index 2 on two
            // items reads "doesn't have 3. item - it only has 2 items".
            if (data.Count <= index) {
                throw new Exception("Array doesn't have " + (index + 1) + ". item - it only has " + data.Count + " items");
            }
            return data[index];
        }

        /// <summary>
        /// Returns the live internal list, not a copy. sort() relies on this to sort its copy in
        /// place.
        /// </summary>
        public List<object> getData() {
            return data;
        }

        /// <summary>
        /// Copies the data from the DataArray class to an array
        /// </summary>
        /// <typeparam name="T">Current data type of the items in the array</typeparam>
        /// <param name="allowNullValue">If null values are allowed in the array</param>
        /// <param name="allowEmptyStringValue">If empty string values are allowed in the array</param>
        /// <returns>An array which contains the same items as this DataArray class
        ///  but in the desired form</returns>
        /// <exception cref="Exception">If ArrayList has items which are of the wrong datatype 
        ///  or null/empty values, exception will be thrown</exception>
        public T[] toArray<T>(bool allowNullValue = true, bool allowEmptyStringValue = true) {
            T[] result = new T[data.Count];
            for (int i = 0; i < data.Count; i++) {
                var itemObject = data[i];
                // The null check comes first because a null item passes the type check below. When
                // nulls are allowed they become default(T), for example 0 for int.
                if (!allowNullValue && itemObject == null) {
                    throw new Exception(i + 1 + ". item in an array is null which is not allowed, array: " +
                        this.presentObjectAsString("yyyy-MM-dd"));
                }
                if (itemObject != null && !(itemObject is T)) {
                    throw new Exception((i + 1) + ". item in an array is of type \""
                        + data[i].GetType().Name.convertToSimplifiedTypes() + "\" but it is supposed to be \""
                        + typeof(T).Name.convertToSimplifiedTypes()
                        + "\", array: " +
                        this.presentObjectAsString("yyyy-MM-dd"));
                }
                // The cast to string is valid because the type check above has already passed for
                // T = string.
                if (typeof(T) == typeof(string) && !allowEmptyStringValue && (string)itemObject == "") {
                    throw new Exception(i + 1 + ". item in an array is an empty string which is not allowed, array: " +
                        this.presentObjectAsString("yyyy-MM-dd"));

                }
                result[i] = itemObject == null ? default(T) : (T)itemObject;
            }

            return result;
        }


        /// <summary>
        /// Compares two arrays and create a new one with removed items
        /// </summary>
        /// <param name="other">Other array which to compare with</param>
        /// <returns>A new array without the removed items</returns>
        public DataArray except(DataArray other) {
            // LINQ set operations use default equality and return distinct items. For example, [1,
            // 1, 2] except [2] gives [1].
            return new DataArray(data.Except(other.getData()).ToList());
        }


        /// <summary>
        /// Compares two arrays and create a new one with added items
        /// </summary>
        /// <param name="other">Other array which to compare with</param>
        /// <returns>A new array with the added items</returns>
        public DataArray union(DataArray other) {
            // The result keeps first-seen order, with this array's items before new items from the
            // other array, and has no duplicates.
            return new DataArray(data.Union(other.getData()).ToList());
        }


        /// <summary>
        /// Returns the intersection of the arrays
        /// </summary>
        /// <param name="other">Other array which to compare with</param>
        /// <returns>A new array with the similar items</returns>
        public DataArray intersect(DataArray other) {
            return new DataArray(data.Intersect(other.getData()).ToList());
        }


        /// <summary>
        /// Removes the duplicate items from this array and returns a new one
        /// </summary>
        /// <returns>A new array without the duplicates</returns>
        public DataArray distinct() {
            // Keeps the first occurrence of each item, in its original order.
            return new DataArray(data.Distinct().ToList());
        }


        /// <summary>
        /// Reverses the order of the items in the array from the last to first
        /// </summary>
        /// <returns>a new array with items reversed</returns>
        public DataArray reverse() {
            // Enumerable.Reverse returns a new sequence, whereas List.Reverse would reverse this
            // array in place.
            return new DataArray(Enumerable.Reverse(data).ToList());
        }


        /// <summary>
        /// Sorts the items in the array
        /// </summary>
        /// <returns>a new array with the items sorted from smallest to largest</returns>
        public DataArray sort() {
            // Sorts a copy so this array stays unchanged. List.Sort uses the default comparer, so
            // items that cannot be compared with each other make it throw
            // InvalidOperationException.
            var result = copy();
            result.getData().Sort();
            return result;
        }

        /// <summary>
        /// Copies all the items from this array to a new one
        /// </summary>
        /// <returns>A new array with the same items</returns>
        public DataArray copy() {
            var result = new DataArray();
            for (int i = 0; i < data.Count; i++) {
                result.add(data[i]);
            }
            return result;
        }

        /// <summary>
        /// Returns true if the parameter item is one of the items in the array
        /// </summary>
        /// <param name="item">The item to look for</param>
        /// <returns>true if the item was in the array, false otherwise</returns>
        public bool contains(object item) {
            // Matching uses each item's Equals, so boxed values compare by value.
            return data.Contains(item);
        }
        
        /// <summary>
        /// Returns true if all the items in the array are the parameter typed
        /// </summary>
        /// <typeparam name="T">The datatype to look for in the array</typeparam>
        /// <returns>true if all the items in the array have the parameter type</returns>
        public bool containsOnlyDatatype<T>() {
            foreach (var item in data) {
                // A null item is never "is T", so any null returns false. An empty array returns
                // true.
                if (!(item is T)) return false;
            }
            return true;
        }


        public string ToString(string dateFormat) {
            IList<string> tempData = new List<string>();
            for (int i = 0; i < data.Count; i++) {
                // Each item is formatted with the given date format.
                tempData.Add(data[i].presentObjectAsString(dateFormat));
            }
            return "[" + string.Join(", ", tempData.ToArray()) + "]";
        }

        public override string ToString() {
            // By default dates include milliseconds and the UTC offset.
            return ToString("yyyy-MM-ddTHH:mm:ss.fffzzz");
        }

        /// <summary>
        /// Converts all the items in the array to a JSON string presentation
        /// </summary>
        /// <returns>String in JSON presentation of this array</returns>
        public string toJSON() {
            IList<string> tempData = new List<string>();
            foreach (object o in data) {
                tempData.Add(o.convertToJSON());
            }
            return "[" + string.Join(", ", tempData.ToArray()) + "]";
        }

        public string toJavascript() {
            IList<string> tempData = new List<string>();
            foreach (object o in data) {
                tempData.Add(o.convertToJavascript());
            }
            return "[" + string.Join(", ", tempData.ToArray()) + "]";
        }

        /// <summary>
        /// Converts the data to a result table for ExpressionTester, only minimal datatypes supported
        /// </summary>
        /// <returns>the data in simple array types</returns>
        public object[] convertArrayToResultTable() {
            IList<object> tempData = new List<object>();
            foreach (object o in data) {
                // Only null, primitive types and strings pass. decimal, DateTime and nested arrays
                // are not primitive, so they throw.
                if (o == null || o.GetType().IsPrimitive || o is string) {
                    tempData.Add(o);
                } else {
                    throw new Exception("In a DataArray, there is an item of type \"" + o.GetType().Name + "\"" +
                        " which cannot be shown by the expression tester");
                }
            }
            return tempData.ToArray();
        }
    }
}
