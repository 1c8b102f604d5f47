/*
 * Answers OData-style list requests with JSON. Each request builds a QuaveFenContext with both web
 * services and the expression engine, using app settings plus the caller's session. The query runs
 * either as a FromWithTypes web service call or as a raw expression. Filter and search then run on
 * the result, and for expression queries sorting and paging follow. Every step is an
 * expression-engine call that replaces dataValues. The result is written inside a
 * {"d":{"results":…,"__count":…}} envelope.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Configuration;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.QuaveFen
{
    public class SELVANOSuiteODataService : IHttpHandler
    {
        public void ProcessRequest(HttpContext httpContext)
        {
            object httpContextLock = new object();
            var appSettingsDict = new Dictionary<string, string>();
            foreach (var a in WebConfigurationManager.AppSettings.AllKeys)
            {
                appSettingsDict.Add(a, WebConfigurationManager.AppSettings[a]);
            }
            //store all request parameters by name into another dictionary.
            var requestParamters = new Dictionary<string, string>();
            // Request.Params merges the query string, form, cookies and server variables. Names
            // that are null or empty, such as a bare ?flag, are skipped because Dictionary.Add
            // rejects a null key.
            foreach (String k in httpContext.Request.Params.AllKeys)
            {
                if (!string.IsNullOrEmpty(k))
                {
                    requestParamters.Add(k, httpContext.Request.Params[k]);
                }
            }

            QuaveFenContext context = null;
            try
            {
                lock (httpContextLock)
                {
                    appSettingsDict["sessionid"] = httpContext.Request.Params.Get("xsession");
                    // This overrides any configured value of this setting, but only for this
                    // request, since the dictionary is rebuilt each time.
                    appSettingsDict["applicationexpressionfunctionsnamespace"] = "SELVANO.SELVANOSuite.ExpressionLanguage.ODataFunctions";
                }
                context = new QuaveFenContext(appSettingsDict, new ContextService[]
                {
                    ContextService.WebServices,
                    ContextService.ExpressionEngine
                });
                // Defaults to an expression query when querytype is absent; any value other than
                // expression or webservice is rejected below.
                string querytype = "expression";
                if (requestParamters.ContainsKey("querytype"))
                {
                    querytype = requestParamters["querytype"];
                }

                DataSet dataValues = null;
                int count = 0;

                Dictionary<string, object> variables = null;

                string query = QPRWSECommonFunctions.lookupDictionary(requestParamters, "query", null);
                // Convert.ToInt32 throws on a non-numeric $skip or $top, which leads to the 500
                // path; $skip defaults to 0 and $top to -1.
                int skip = Convert.ToInt32(QPRWSECommonFunctions.lookupDictionary(requestParamters, "$skip", "0"));
                int top = Convert.ToInt32(QPRWSECommonFunctions.lookupDictionary(requestParamters, "$top", "-1"));
                string orderby = QPRWSECommonFunctions.lookupDictionary(requestParamters, "$orderby", null);
                string filter = QPRWSECommonFunctions.lookupDictionary(requestParamters, "$filter", null);
                string search = QPRWSECommonFunctions.lookupDictionary(requestParamters, "$search", null);
                string searchmode = QPRWSECommonFunctions.lookupDictionary(requestParamters, "searchmode", "false");
                string dateformat = QPRWSECommonFunctions.lookupDictionary(requestParamters, "dateformat", "yyyy-MM-ddTHH:mm:ss.fffzzz");

                // A search-mode request with no search text skips every query and returns a
                // dataset built from an empty column list, with count left at 0.
                if (string.IsNullOrEmpty(search) && searchmode.ToLower() == "true")
                {
                    dataValues = new DataSet(new string[0]);
                }
                else
                {
                    //1. Get data source dataset
                    if (querytype == "webservice")
                    {
                        string options = QPRWSECommonFunctions.lookupDictionary(requestParamters, "options", "");
                        // Paging is pushed into the web service options. With empty options,
                        // $skip=10 and $top=5 give FirstIndex=10,MaxCount=5. The default $skip of
                        // 0 still appends FirstIndex=0, and MaxCount is left out while $top stays
                        // -1.
                        if (skip > -1)
                        {
                            options += (string.IsNullOrEmpty(options) ? "" : ",") + "FirstIndex=" + skip;
                        }
                        if (top > -1)
                        {
                            options += (string.IsNullOrEmpty(options) ? "" : ",") + "MaxCount=" + top;
                        }
                        string sortby = convertOrderByToSortBy(orderby);
                        variables = new Dictionary<string, object>();
                        variables.Add("query", query);
                        variables.Add("criteria", QPRWSECommonFunctions.lookupDictionary(requestParamters, "criteria", ""));
                        variables.Add("sortby", sortby);
                        variables.Add("attributes", QPRWSECommonFunctions.lookupDictionary(requestParamters, "attributes", ""));
                        variables.Add("options", options);

                        // The five values reach FromWithTypes as named variables instead of being
                        // spliced into the expression text.
                        dataValues = context.getExpressionEngine().evaluateExpression<DataSet>("FromWithTypes([query], [criteria], [sortby], [attributes], [options])", variables);
                    }
                    else if (querytype == "expression")
                    {
                        // For expression queries the query parameter is itself the expression, and
                        // it is evaluated with no variables.
                        dataValues = context.getExpressionEngine().evaluateExpression<DataSet>(query, null);
                    }
                    else
                    {
                        throw new Exception("Query type is unknown");
                    }

                    // Filter and search apply to the result of either query type, filter first,
                    // each on the output of the step before it.
                    if (!string.IsNullOrEmpty(filter))
                    {
                        variables = new Dictionary<string, object>();
                        variables.Add("dataset", dataValues);
                        variables.Add("whereexpression", convertODataFilterToExpression(filter));
                        dataValues = context.getExpressionEngine().evaluateExpression<DataSet>("Where([dataset], [whereexpression])", variables);
                    }
                    if (!string.IsNullOrEmpty(search))
                    {
                        variables = new Dictionary<string, object>();
                        variables.Add("dataset", dataValues);
                        variables.Add("searchstring", search);
                        variables.Add("dateformat", dateformat);
                        dataValues = context.getExpressionEngine().evaluateExpression<DataSet>("SearchDataset([dataset], [searchstring], [dateformat])", variables);
                    }
                    // count is taken after filter and search but before sorting and paging, so for
                    // expression queries __count is the total of matching rows, not the page size.
                    // Webservice results arrive already limited by FirstIndex and MaxCount.
                    count = dataValues.rowsCount();

                    // Only expression queries are sorted and paged here, because webservice
                    // queries already passed sortby and paging in their options.
                    if (querytype == "expression")
                    {
                        if (!string.IsNullOrEmpty(orderby))
                        {
                            variables = new Dictionary<string, object>();
                            variables.Add("dataset", dataValues);
                            variables.Add("sortingdefinition", orderby);
                            dataValues = context.getExpressionEngine().evaluateExpression<DataSet>("SortBy([dataset], [sortingdefinition])", variables);
                        }
                        if (skip > -1)
                        {
                            variables = new Dictionary<string, object>();
                            variables.Add("dataset", dataValues);
                            variables.Add("startrow", Convert.ToInt64(skip));
                            // rowscount carries $top unchanged, including -1 when $top was not
                            // given; both values are converted to Int64 for DatasetRows.
                            variables.Add("rowscount", Convert.ToInt64(top));
                            dataValues = context.getExpressionEngine().evaluateExpression<DataSet>("DatasetRows([dataset], [startrow], [rowscount])", variables);
                        }
                    }
                }

                httpContext.Response.StatusCode = 200;
                httpContext.Response.ContentType = "application/json";
                // The envelope is built by concatenation, for example {"d":{"results":[…],
                // "__count": "42"}}, with the count written as a quoted string.
                httpContext.Response.Write("{\"d\":{\"results\":" + dataValues.toJSON() 
                    + ", \"__count\": \"" + count + "\"}}");

                httpContext.Response.Flush();
                context.Dispose();
            }
            catch (System.Web.HttpException)
            {
                // An HttpException only disposes the context; no status or error body is written
                // for it.
                context?.Dispose();
            }
            catch (Exception e)
            {
                // Dispose errors are swallowed so that the 500 response below is still written.
                try
                {
                    context?.Dispose();
                }
                catch (Exception)
                {
                }
                httpContext.Response.StatusCode = 500;
                httpContext.Response.ContentType = "text/html";
                httpContext.Response.Write(QPRWSECommonFunctions.generateErrorMessageAsHtml(e));
                httpContext.Response.Flush();
            }
        }

        /// <summary>
        /// This is an identity mapping: sortby for webservice queries is exactly $orderby, or null
        /// when $orderby is absent.
        /// </summary>
        private string convertOrderByToSortBy(string orderby)
        {
            // samples are the same: "type desc, name, number"
            return orderby;
        }

        private string convertODataFilterToExpression(string filter)
        {
            // Only eq with a space on each side is rewritten, so name eq 'A' becomes name = 'A',
            // while other operators such as ne or gt pass through unchanged. The caller never
            // passes null because it checks IsNullOrEmpty first.
            return filter.Replace(" eq ", " = ");
        }

        public bool IsReusable
        {
            // False tells ASP.NET to create a new handler for each request.
            get { return false; }
        }
    }
}
