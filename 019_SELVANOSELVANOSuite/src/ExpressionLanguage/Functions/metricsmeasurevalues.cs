/*
 * Builds a table of measure values per time period, with the four columns periodid, periodname,
 * startdate and enddate followed by one numeric column per requested value column name. All four
 * arguments are string arrays, and the column-name array sets how many measures are queried; when
 * another array is shorter, its last item is reused for the remaining positions. Each position
 * runs one queryObjects call, and the values it reads are kept in a dictionary under a composite
 * key while the period ids are gathered in first-seen order. A second query then fetches the name
 * and dates of all those periods at once. Finally one row is built per period, and
 * getElementAttribute does the case-insensitive attribute lookups along the way.
 */
using System;
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  public class metricsmeasurevalues : ExpressionFunctionBase
  {
    public metricsmeasurevalues(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) :
      base(args, context, contextArguments, 4, 4)
    {
    }
    public override object evaluate()
    {
      string[] elementIds = getMandatoryArrayParameter<string>(0);
      if (elementIds.Length == 0)
      {
        throw new Exception("Element ids array is empty in MetricsMeasureValues function");
      }
      string[] elementSymbols = getMandatoryArrayParameter<string>(1);
      if (elementSymbols.Length == 0)
      {
        throw new Exception("Element symbols array is empty in MetricsMeasureValues function");
      }
      string[] attributeNames = getMandatoryArrayParameter<string>(2);
      if (attributeNames.Length == 0)
      {
        throw new Exception("Attribute names array is empty in MetricsMeasureValues function");
      }
      string[] valueColumnNames = getMandatoryArrayParameter<string>(3);
      if (valueColumnNames.Length == 0)
      {
        throw new Exception("Value column names array is empty in MetricsMeasureValues function");
      }
      // Only the column-name array may be longer than the others, because any index past the end
      // of a shorter array falls back to that array's last item, as the index expressions below
      // do.
      if (elementIds.Length > valueColumnNames.Length || elementSymbols.Length > valueColumnNames.Length || attributeNames.Length > valueColumnNames.Length)
      {
        throw new Exception("The last array (column names) must not have less items and in the other arrays in MetricsMeasureValues function");
      }
      // The four fixed columns always come first, so value column j lands at row index 4 + j; a
      // value name that equals a fixed column name or repeats an earlier one is rejected here.
      List<string> dataSetColumns = new List<string>();
      dataSetColumns.Add("periodid");
      dataSetColumns.Add("periodname");
      dataSetColumns.Add("startdate");
      dataSetColumns.Add("enddate");
      foreach (string columnName in valueColumnNames)
      {
        if(dataSetColumns.Contains(columnName))
        {
          throw new Exception("Value columns has same column name \"" + columnName + "\" twice in MetricsMeasureValues function");
        }
        dataSetColumns.Add(columnName);
      }
      DataSet dataSet = new DataSet(dataSetColumns.ToArray()); 
      // Maps the key "resultId|elementId|periodId|attributeName" to the raw attribute string.
      // periods keeps each period id once, in the order first met, which later sets the row order;
      // elementIdsFound is indexed by value-column position.
      Dictionary<string,string> values = new Dictionary<string,string>();
      List<string> periods = new List<string>();
      List<string> elementIdsFound = new List<string>();
      // Example: with elementIds ["M1"] and valueColumnNames ["a","b","c"], the index expression
      // gives i = 0, 1 and 2 the id "M1" each time, because elementIds.Length 1 is at most i for i
      // = 1 and 2.
      for (int i = 0; i < valueColumnNames.Length; i++)
      {
        ResultSet queryResult = context.getWebServicesClient().queryObjects(
                                                        "["+(elementIds.Length <= i ? elementIds[elementIds.Length-1] : elementIds[i])+"]", 
                                                        "", 
                                                        "", 
                                                        "values(series=\""+(elementSymbols.Length <= i ? elementSymbols[elementSymbols.Length-1] : elementSymbols[i])+"\")", 
                                                        "");
        // The expected response shape is ResultSet, then a ResultObject, then a ValueElement, then
        // an Element whose children are the per-period entries. A missing level at the first step
        // is reported as a bad measure id, and a missing level at the deeper steps is reported as
        // a bad series symbol.
        if (queryResult == null || queryResult.ChildElements == null || queryResult.ChildElements.Length == 0 || ((ResultObject)queryResult.ChildElements[0]).ChildElements == null)
        {
          throw new Exception("Measure \"" + (elementIds.Length <= i ? elementIds[elementIds.Length - 1] : elementIds[i]) + "\" is not valid (processing " + (i + 1) + ". item) in MetricsMeasureValues function");
        }
        if (((ResultObject)queryResult.ChildElements[0]).ChildElements.Length == 0 || ((ResultObject)queryResult.ChildElements[0]).ChildElements[0].ChildElements == null 
                                                                                   || ((ResultObject)queryResult.ChildElements[0]).ChildElements[0].ChildElements.Length == 0)
        {
          throw new Exception("Symbol \"" + (elementSymbols.Length <= i ? elementSymbols[elementSymbols.Length - 1] : elementSymbols[i]) + "\" is not valid (processing " + (i + 1) + ". item) in MetricsMeasureValues function");
        }
        Element element = (Element) ((ValueElement)((ResultObject)queryResult.ChildElements[0]).ChildElements[0]).ChildElements[0];
        string elementId = getElementAttribute(element, "id");
        elementIdsFound.Add(elementId);
        // An element with null ChildElements adds no periods and no values, and its column stays
        // empty in every row.
        for (int j = 0; element.ChildElements != null && j < element.ChildElements.Length; j++)
        {
          Element timePeriodValueElement = (Element)element.ChildElements[j];
          string periodId = getElementAttribute(timePeriodValueElement, "periodid");
          string elementId2 = ((ResultObject)queryResult.ChildElements[0]).Id;
          string attributeName = attributeNames.Length <= i ? attributeNames[attributeNames.Length - 1] : attributeNames[i];
          string value = getElementAttribute(timePeriodValueElement, attributeName);
          if (!periods.Contains(periodId))
          {
            periods.Add(periodId);
          }
          // Assigning through the indexer lets a later position with the same key overwrite an
          // earlier value instead of throwing.
          values[elementId2 + "|" + elementId + "|" + periodId + "|" + attributeName] = value;
        }
      }
      Dictionary<string, string> periodNames = new Dictionary<string,string>();
      Dictionary<string, string> periodStarts = new Dictionary<string, string>();
      Dictionary<string, string> periodEnds = new Dictionary<string, string>();
      // All period ids are sent in a single bracketed, comma-joined list, for example "[P1,P2]",
      // and each reply is expected to hold name, startdate and enddate as its first three
      // children, in that order.
      ResultSet queryResult2 = context.getWebServicesClient().queryObjects("[" + string.Join(",", periods) + "]", "", "", "name,startdate,enddate", "");
      if (queryResult2 != null && queryResult2.ChildElements != null && queryResult2.ChildElements.Length != 0)
      {
        foreach(ResultObject result in queryResult2.ChildElements)
        {
          string periodId = result.Id;
          if(result != null && result.ChildElements != null && result.ChildElements.Length >= 3)
          {
            // Dictionary.Add throws if the reply contains the same period id twice.
            periodNames.Add(periodId, ((ValueElement)result.ChildElements[0]).Value);
            periodStarts.Add(periodId, ((ValueElement)result.ChildElements[1]).Value);
            periodEnds.Add(periodId, ((ValueElement)result.ChildElements[2]).Value);
          }
        }
      }
      for (int i = 0; i < periods.Count; i++)
      {
        object[] row = new object[dataSet.columnsCount()];
        row[0] = periods[i];
        if (!periodNames.ContainsKey(periods[i]))
        {
          throw new Exception("Period name was not found for period " + periods[i] + " in MetricsMeasureValues function");
        }
        row[1] = periodNames[periods[i]];
        if (!periodStarts.ContainsKey(periods[i]))
        {
          throw new Exception("Period name was not found for period " + periods[i] + " in MetricsMeasureValues function");
        }
        // The date text is turned into a DateTime by evaluating a StringToDate expression through
        // the expression engine.
        row[2] = context.getExpressionEngine().evaluateExpression<DateTime>("StringToDate('" + periodStarts[periods[i]] + "')");
        if (!periodEnds.ContainsKey(periods[i]))
        {
          throw new Exception("Period name was not found for period " + periods[i] + " in MetricsMeasureValues function");
        }
        row[3] = context.getExpressionEngine().evaluateExpression<DateTime>("StringToDate('" + periodEnds[periods[i]] + "')");
        for (int j = 0; j < valueColumnNames.Length; j++)
        {
          string elementId = elementIds.Length <= j ? elementIds[elementIds.Length - 1] : elementIds[j];
          string attributeName = attributeNames.Length <= j ? attributeNames[attributeNames.Length - 1] : attributeNames[j];
          // The key is rebuilt with the requested id in its first slot, so a stored value is found
          // only when the ResultObject id returned for that position matches the requested id.
          string valueKey = elementId + "|" + elementIdsFound[j] + "|" + periods[i] + "|" + attributeName;
          if (values.ContainsKey(valueKey))
          {
            if (values[valueKey] != null)
            {
              try
              {
                // The value is parsed with the invariant culture, so "1.5" becomes 1.5 whatever
                // the server locale is. A null stored value leaves the cell at its default null.
                row[(4+j)] = Convert.ToDouble(values[valueKey], System.Globalization.CultureInfo.InvariantCulture);
              } 
              catch(Exception ex)
              {
                throw new Exception("Converting value \"" + values[valueKey] + "\" to double failed", ex);
              }
            }
          } 
          else
          {
            row[4 + j] = null;
          }
        }
        dataSet.addRow(row);
      }
      return dataSet;
    }
    /// <summary>
    /// Returns the value of the first attribute whose name matches, compared after ToLower on both
    /// sides, so "PeriodId" matches "periodid". Returns null when nothing matches or when any input
    /// is null.
    /// </summary>
    private string getElementAttribute(Element element, string attributeName)
    {
      if (element == null || element.Attributes == null || attributeName == null)
      {
        return null;
      }
      foreach(ValueElement attribute in element.Attributes)
      {
        if(attribute != null && attribute.Name != null && attribute.Name.ToLower() == attributeName.ToLower())
        {
          return attribute.Value;
        }
      }
      return null;
    }
  }
}
