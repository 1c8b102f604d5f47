/*
 * Runs an ODBC query and copies every row into a DataSet whose columns take the names of the
 * result fields, with database nulls turned into null.
 */
using System;
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  public class odbcreaddata : ExpressionFunctionBase
  {
    public odbcreaddata(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) :
      base(args, context, contextArguments, 2, 4)
    {
    }
    public override object evaluate()
    {
      string connectionString = getMandatoryParameter<string>(0);
      string commandText = getMandatoryParameter<string>(1, false, true);
      // A timeout of -1, which is also the default, leaves the driver's own timeout setting
      // untouched.
      int connectionTimeoutSeconds = getOptionalParameter<int>(2, -1, false, true);
      int commandTimeoutSeconds = getOptionalParameter<int>(3, -1, false, true);
      System.Data.Odbc.OdbcConnection conn = new System.Data.Odbc.OdbcConnection(connectionString); 
      if (connectionTimeoutSeconds != -1)
      {
        conn.ConnectionTimeout = connectionTimeoutSeconds;
      }
      try
      {
        conn.Open();
      } 
      catch(Exception ex)
      {
        // Open failures are rethrown with the driver exception kept as the inner exception.
        throw new Exception("Error in opening ODBC connection", ex);
      } 
      System.Data.Odbc.OdbcCommand cmd = conn.CreateCommand();
      if (commandTimeoutSeconds != -1)
      {
        cmd.CommandTimeout = commandTimeoutSeconds;
      }
      cmd.CommandText = commandText;
      System.Data.Odbc.OdbcDataReader dr = null;
      try
      {
      // The inner try only wraps execution errors; the outer try/finally covers reading, so the
      // reader, command and connection are closed whether reading succeeds or throws.
      try
      {
        dr = cmd.ExecuteReader();
      }
      catch(Exception ex)
      {
        throw new Exception("Error in executing ODBC command", ex);
      }
      List<string> colNames = new List<string>();
      for (int i = 0; i < dr.FieldCount; i++)
      {
        colNames.Add(dr.GetName(i));
      }
      DataSet dataSet = new DataSet(colNames.ToArray());
      int rowCount = 0;
      while(dr.Read())
      {
        object[] vals = new object[dataSet.columnsCount()];
        int dataCount;
        try
        {
          // GetValues fills vals and returns how many fields it copied. A count different from the
          // column count aborts with the zero-based row number in the message.
          dataCount = dr.GetValues(vals);
        }
        catch(Exception ex)
        {
          throw new Exception("Error in reading ODBC data row. Row number (zero based): " + rowCount, ex);
        }
        for (int i = 0; i < vals.Length; i++)
        {
          if(vals[i] == DBNull.Value)
          {
            vals[i] = null;
          }
        }
        if (dataCount != dataSet.columnsCount())
        {
          throw new Exception("Columns count is " + dataCount + " in row " + rowCount + " (zero based index), but the number of columns should be " + dataSet.columnsCount() + " (error in reading ODBC data)");
        }
        dataSet.addRow(vals);
        rowCount++;
      }
      // The data is fully copied into the DataSet before the finally block closes the reader, so
      // the returned set does not depend on the open connection.
      return dataSet;
      }
      finally
      {
        // Resources are released on every path.
        if (dr != null)
        {
          dr.Close();
        }
        cmd.Dispose();
        conn.Close();
      }
    }
  }
}
