/*
 * Re-buckets a dataset of time intervals (a value plus a start and end time per row) into the
 * periods between consecutive sorted target time points. The input is sorted by start time through
 * the expression engine's SortBy, and the targets are checked to cover the data and trimmed to the
 * span it needs. Distribute mode requires a contiguous chain of intervals: it splices the targets
 * into the chain, splitting values by time, then merges the pieces between targets. The other
 * modes put each whole row into the period holding its start, middle or end time.
 */
using SELVANO.SELVANOSuite.ExpressionLanguage.Data;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class aggregateintervals : ExpressionFunctionBase
    {
        /// <summary>
        /// Eight parameters in fixed order: dataset, numeric behaviour, aggregation type,
        /// missing-values flag, value column, start column, end column, and the array of target
        /// time points.
        /// </summary>
        public aggregateintervals(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 8, 8) { }

        public override object evaluate()
        {
            DataSet dataSet = getMandatoryParameter<DataSet>(0, true, true);

            if (dataSet == null)
                return null;

            string numericBehavior = getMandatoryParameter<string>(1, false, false);

            // Only the aggregation type is lowercased, so the numeric behaviour must be given
            // exactly in lower case.
            if (numericBehavior != "average" && numericBehavior != "averageskipempties" && numericBehavior != "sum")
                throw new Exception("Numeric behaviour must be \"average\", \"averageskipempties\" or \"sum\"");


            string aggregateType = getMandatoryParameter<string>(2, false, false);
            aggregateType = aggregateType.ToLower();
            if (aggregateType != "distribute" && aggregateType != "start" && aggregateType != "middle" && aggregateType != "end")
                throw new Exception("Aggregation type must be \"distribute\", \"start\", \"middle\" or \"end\"");

            // When this is false, a period that includes any missing piece becomes null. When it
            // is true, missing pieces are skipped or counted as zero, depending on the numeric
            // behaviour.
            bool missingValuesBehavior = getMandatoryParameter<bool>(3, false, true);

            string valueColumnName = getMandatoryParameter<string>(4, false, false);

            string startColumnName = getMandatoryParameter<string>(5, false, false);

            string endColumnName = getMandatoryParameter<string>(6, false, false);

            DateTime[] targetIntervalEndPoints = getMandatoryArrayParameter<DateTime>(7, false, true);
            if (targetIntervalEndPoints == null || targetIntervalEndPoints.Length == 0)
                throw new Exception("Target intervals cannot be empty");

            // Sorting makes consecutive entries define the output periods, whatever order the
            // targets were passed in.
            List<DateTime> targetList = targetIntervalEndPoints.ToList();
            targetList.Sort();

            // Check column indexes
            int valueIndex = dataSet.getColumnNumber(valueColumnName);
            if (valueIndex == -1)
                throw new Exception("Column name \"" + valueColumnName + "\" was not found");
            int startIndex = dataSet.getColumnNumber(startColumnName);
            if (startIndex == -1)
                throw new Exception("Column name \"" + startColumnName + "\" was not found");
            int endIndex = dataSet.getColumnNumber(endColumnName);
            if (endIndex == -1)
                throw new Exception("Column name \"" + endColumnName + "\" was not found");

            // Order dataset by start
            Dictionary<string, Object> dictionary2 = new Dictionary<string, Object>();
            dictionary2.Add("dataset", dataSet);
            dictionary2.Add("sortcolumn", startColumnName);
            // Column indexes were found on the unsorted dataset and are reused on the sorted one,
            // so this relies on SortBy keeping the column order.
            dataSet = (DataSet)context.getExpressionEngine().evaluateExpression<object>("SortBy([dataset], [sortcolumn])", dictionary2);

            // Check that target interval is goes over the whole the dataset
            var minRawStart = dataSet.getCell<DateTime>(startIndex, 0);
            // The end of the last row after sorting by start is taken as the data's end.
            var maxRawEnd = dataSet.getCell<DateTime>(endIndex, dataSet.rowsCount() - 1);

            if (targetList[0].CompareTo(minRawStart) > 0)
                throw new Exception("Target intervals are not defined for the whole input data (in terms of start date)");
            if (targetList[targetList.Count - 1].CompareTo(maxRawEnd) < 0)
                throw new Exception("Target intervals are not defined for the whole input data (in terms of end date)");
            // Drops leading targets that are not needed. With targets 00:00, 01:00, 02:00, 03:00
            // and data starting at 01:30, 00:00 is removed because 01:00 is still before 01:30,
            // and 01:00 stays as the start of the first period.
            while (targetList.Count > 1 && targetList[1] < minRawStart)
            {
                targetList.RemoveAt(0);
            }
            // Mirrors the leading trim at the end: the last target is removed while the one before
            // it is already past the data's end, so the final period still reaches that end.
            while (targetList.Count > 1 && targetList[targetList.Count - 2] > maxRawEnd)
            {
                targetList.RemoveAt(targetList.Count - 1);
            }

            // The output reuses the input's value, start and end column names.
            DataSet intervals = new DataSet(new string[] { valueColumnName, startColumnName, endColumnName });

            // distribute start_time end_time
            if (aggregateType == "distribute")
            {
                // Get raw values
                List<double> rawValues = new List<double>();
                // rawInterval holds boundaries, which are each row's start plus the last row's
                // end. It therefore has one more entry than rawValues, and value k covers
                // rawInterval[k] to rawInterval[k + 1].
                List<DateTime> rawInterval = new List<DateTime>();

                for (int i = 0; i < dataSet.rowsCount(); i++)
                {
                    var val = dataSet.getCell<double>(valueIndex, i);
                    var start = dataSet.getCell<DateTime>(startIndex, i);
                    var end = dataSet.getCell<DateTime>(endIndex, i);
                    // Comparing ticks catches rows whose end precedes their start, while
                    // zero-length rows pass this check.
                    if (end.Ticks - start.Ticks < 0)
                        throw new Exception("Start timestamp is later than end timestamp in row " + i + " (zero based index)");

                    // If not the last row for the set, check db consistency
                    if (i < dataSet.rowsCount() - 1)
                    {
                        var nextStart = dataSet.getCell<DateTime>(startIndex, i + 1);
                        // Distribute mode needs a gap-free chain: each row must end exactly where
                        // the next one starts.
                        if (end.Ticks != nextStart.Ticks)
                            throw new Exception("Next row start timestamp is different than end timestamp in row " + i + " (zero based index)");
                    }

                    rawValues.Add(val);
                    rawInterval.Add(start);
                    if (i == dataSet.rowsCount() - 1)
                    {
                        rawInterval.Add(end);
                    }
                }
                // Check that raw interval doesn't contain same start timestamps
                if (rawInterval.Count() != rawInterval.Distinct().Count())
                    throw new Exception("Input data must not contain same start timestamps");

                // Insert target interval starts/ends to the raw interval
                for (int i = 0; i < targetList.Count(); i++)
                {
                    // Targets already equal to a boundary need no split.
                    if (!rawInterval.Contains(targetList[i]))
                    {
                        // This is the index of the last boundary not after the target, or -1 if
                        // the target precedes all of them. The target is inserted just after it,
                        // which keeps the boundaries sorted.
                        int nearestLower = getNearestLowerIndex(rawInterval, targetList[i]);
                        rawInterval.Insert(nearestLower + 1, targetList[i]);
                        // A target before the first boundary opens a piece with no data, and NaN
                        // marks it as missing.
                        if (nearestLower == -1)
                        {
                            rawValues.Insert(0, double.NaN);
                        }
                        else if (nearestLower == rawValues.Count)
                        {
                            // Before the insert there was one more boundary than there were
                            // values. So nearestLower equal to the value count means the target
                            // lies after the last boundary, and the piece up to the target is
                            // missing.
                            rawValues.Add(double.NaN);
                        }
                        else
                        {
                            // Otherwise the target falls inside segment nearestLower, which is
                            // split in two.
                            Double currentValue = rawValues[nearestLower];
                            // Average/averageskipempties has same behaviour.
                            if (numericBehavior == "average" || numericBehavior == "averageskipempties")
                            {
                                rawValues[nearestLower] = currentValue;
                                // For averages both halves keep the full value, because an average
                                // over part of the period is unchanged.
                                rawValues.Insert(nearestLower, currentValue);
                            }
                            else
                            {
                                // After the insert, nearestLower + 1 is the target and
                                // nearestLower + 2 is the segment's old end. These three spans are
                                // the whole length and the lengths left and right of the target.
                                TimeSpan currentInterval = rawInterval[nearestLower + 2] - rawInterval[nearestLower];
                                TimeSpan leftToMiddle = rawInterval[nearestLower + 1] - rawInterval[nearestLower];
                                TimeSpan startToMiddle = rawInterval[nearestLower + 2] - rawInterval[nearestLower + 1];

                                double firstValue;
                                double secondValue;

                                if (double.IsNaN(currentValue))
                                {
                                    firstValue = double.NaN;
                                    secondValue = double.NaN;
                                }
                                else
                                {
                                    // Sums are split in proportion to time: a value of 10 over
                                    // 01:00 to 03:00, cut at 01:30, gives 2.5 and 7.5.
                                    firstValue = currentValue * (Convert.ToDouble(leftToMiddle.Ticks) / Convert.ToDouble(currentInterval.Ticks));
                                    secondValue = currentValue * (Convert.ToDouble(startToMiddle.Ticks) / Convert.ToDouble(currentInterval.Ticks));
                                }

                                rawValues[nearestLower] = firstValue;
                                rawValues.Insert(nearestLower + 1, secondValue);
                            }
                        }
                    }
                }

                // Aggregate
                int i2 = 0;
                // weightIndex and leftTicks carry the averageskipempties running weight for the
                // merged segment being built, so several merges into one segment keep
                // accumulating.
                int weightIndex = -1;
                long leftTicks = 0;
                // Walks the boundaries and removes each one that is not a target point, merging
                // the segment after it into the one before, until only target periods remain.
                // Index 0 is the first target, which is at or before the data start, so i2 - 1 is
                // valid whenever a merge happens. i2 advances only at a target point, because a
                // removal shifts the next boundary into the same index.
                while (i2 < rawInterval.Count - 1)
                {
                    if (!targetList.Contains(rawInterval[i2]))
                    {
                        if (!missingValuesBehavior)
                        {
                            // Any missing piece makes the merged segment missing.
                            if (double.IsNaN(rawValues[i2 - 1]) || double.IsNaN(rawValues[i2]))
                            {
                                rawValues[i2 - 1] = double.NaN;
                                rawValues.RemoveAt(i2);
                                rawInterval.RemoveAt(i2);
                                continue;
                            }
                        }
                        if (numericBehavior == "averageskipempties")
                        {
                            if (weightIndex != i2 - 1)
                            {
                                weightIndex = i2 - 1;
                                // When a new merge starts, the left weight is the left segment's
                                // own length, or zero if it has no value. It then grows with each
                                // merged piece, since removing a boundary leaves the left index
                                // unchanged.
                                leftTicks = double.IsNaN(rawValues[i2 - 1]) ? 0 : (rawInterval[i2] - rawInterval[i2 - 1]).Ticks;
                            }
                            long rightTicks = double.IsNaN(rawValues[i2]) ? 0 : (rawInterval[i2 + 1] - rawInterval[i2]).Ticks;
                            // This is a time-weighted mean over the pieces that have values. For
                            // example, 10 over 30 minutes merged with a missing 30 minutes stays
                            // 10, while 10 and 20 over 30 minutes each give 15.
                            if (double.IsNaN(rawValues[i2 - 1]))
                                rawValues[i2 - 1] = rawValues[i2];
                            else if (double.IsNaN(rawValues[i2]))
                                rawValues[i2 - 1] = rawValues[i2 - 1];
                            else
                                rawValues[i2 - 1] = (rawValues[i2 - 1] * leftTicks + rawValues[i2] * rightTicks) / (leftTicks + rightTicks);
                            leftTicks += rightTicks;

                        }
                        else if (numericBehavior == "average")
                        {
                            // Plain average counts missing pieces as zero over their time, so 10
                            // over 30 minutes merged with a missing 30 minutes gives 5.
                            if (double.IsNaN(rawValues[i2 - 1]))
                                rawValues[i2 - 1] = 0;
                            if (double.IsNaN(rawValues[i2]))
                                rawValues[i2] = 0;

                            // The left segment's span already includes earlier merged pieces,
                            // because their boundaries were removed, so the weights stay correct
                            // across several merges.
                            TimeSpan first = rawInterval[i2 + 1] - rawInterval[i2 - 1];
                            TimeSpan second = rawInterval[i2] - rawInterval[i2 - 1];
                            TimeSpan third = rawInterval[i2 + 1] - rawInterval[i2];

                            rawValues[i2 - 1] = rawValues[i2 - 1] * (Convert.ToDouble(second.Ticks) / Convert.ToDouble(first.Ticks)) + rawValues[i2] * (Convert.ToDouble(third.Ticks) / Convert.ToDouble(first.Ticks));
                        }
                        else
                        {
                            // Sum adds the pieces, counting missing ones as zero.
                            if (double.IsNaN(rawValues[i2 - 1]))
                                rawValues[i2 - 1] = 0;
                            if (double.IsNaN(rawValues[i2]))
                                rawValues[i2] = 0;
                            rawValues[i2 - 1] = rawValues[i2 - 1] + rawValues[i2];
                        }
                        rawValues.RemoveAt(i2);
                        rawInterval.RemoveAt(i2);
                    }
                    else
                    {
                        i2++;
                    }
                }
                // Each remaining segment is now exactly one target period and becomes one output
                // row, with NaN written as null.
                for (int i3 = 0; i3 < rawInterval.Count - 1; i3++)
                {
                    object[] row = new object[3];
                    if (double.IsNaN(rawValues[i3]))
                        row[0] = null;
                    else
                        row[0] = rawValues[i3];
                    row[1] = rawInterval[i3];
                    row[2] = rawInterval[i3 + 1];
                    intervals.addRow(row);
                }

            }
            // "start time", "middle time", "end time"
            else
            {
                // Maps a period index to the values of the rows placed in it. Periods with no rows
                // have no key.
                Dictionary<int, List<double>> valueDict = new Dictionary<int, List<double>>();
                // Unlike distribute mode, rows here need not form a contiguous chain.
                for (int j = 0; j < dataSet.rowsCount(); j++)
                {
                    var val = dataSet.getCell<double>(valueIndex, j);
                    var start = dataSet.getCell<DateTime>(startIndex, j);
                    var end = dataSet.getCell<DateTime>(endIndex, j);
                    if (end.Ticks - start.Ticks < 0)
                        throw new Exception("Start timestamp is later than end timestamp in row " + j + "(zero based index)");
                    DateTime timeToCompare;
                    // Middle is halfway in ticks, so a row from 01:00 to 02:00 is placed by 01:30.
                    if (aggregateType == "start")
                        timeToCompare = start;
                    else if (aggregateType == "middle")
                        timeToCompare = start.AddTicks((end.Ticks - start.Ticks) / 2);
                    else
                        timeToCompare = end;

                    // Each row goes to the period whose start is the last target point not after
                    // the chosen time, so a point equal to a target starts that period, except the
                    // last target, which ends the last period.
                    int nearestInterval = getNearestLowerIndex(targetList, timeToCompare);
                    if (nearestInterval == targetList.Count - 1 && nearestInterval > 0 && timeToCompare == targetList[nearestInterval])
                        nearestInterval--;

                    if (!valueDict.ContainsKey(nearestInterval))
                        valueDict.Add(nearestInterval, new List<double>());
                    valueDict[nearestInterval].Add(val);
                }

                // Every period between consecutive targets gets a row, even one with no values.
                // Averages here are plain means over rows, not weighted by time.
                for (int i = 0; i < targetList.Count - 1; i++)
                {
                    double totalValue = 0;
                    object[] row;
                    if (valueDict.ContainsKey(i))
                    {

                        foreach (var value in valueDict[i])
                        {
                            totalValue += value;
                        }
                        if (numericBehavior == "average" || numericBehavior == "averageskipempties")
                        {
                            totalValue = totalValue / valueDict[i].Count;
                        }
                    }
                    else if (!missingValuesBehavior)
                    {
                        // With no rows, the total stays 0 when missing values are allowed.
                        // Otherwise it is NaN, which is written as null.
                        totalValue = double.NaN;
                    }

                    row = new object[3];
                    if (double.IsNaN(totalValue))
                        row[0] = null;
                    else
                        row[0] = totalValue;
                    row[1] = targetList[i];
                    row[2] = targetList[i + 1];

                    intervals.addRow(row);
                }
            }
            return intervals;
        }

        /// <summary>
        /// Scans a sorted list linearly for the last index whose value is not after the reference.
        /// For 01:00, 02:00, 03:00 and a reference of 02:00 it returns 1. A reference before 01:00
        /// gives -1, and one after 03:00 gives 2.
        /// </summary>
        private int getNearestLowerIndex(List<DateTime> list, DateTime reference)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].CompareTo(reference) > 0)
                {
                    return i - 1;
                }
            }
            return list.Count - 1;
        }
    }
}
