/*
 * Reads one attribute of one or more objects through the web services client and returns the
 * non-empty values joined into one string. A single id with no extra condition goes straight to
 * getAttributeAsString, while a comma list or a condition is sent as one bracketed queryObjects
 * call. When pre-relations are given, the ids are first walked through each relation in turn, each
 * hop's results becoming the next hop's ids, and the final relation is queried from the ids
 * reached. Only the first value of each returned object is used.
 */
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System.Collections.Generic;
using System;
using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;
using SELVANO.SELVANOSuite.ExpressionLanguage;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
	public class getattribute : ExpressionFunctionBase
	{
        /// <summary>
        /// The string array form is used with string.Join and Split for bracketed id lists and for
        /// ids returned by the service. The char array splits the caller's input.
        /// </summary>
        public static string[] WEB_SERVICE_SEPARATOR = { "," }; // Separator used in getAttribute -function
        public static char[] INPUT_SEPARATOR = { ',' }; // Separator used in getAttribute -function

        public getattribute(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
			: base(args, context, contextArguments, 2, 6) { }

        /* Parameter 0: Object IDs
         * Parameter 1: Relation
         * Parameter 2: Attribute
         * Parameter 3: Relations that are searched before relation is searched
         * Parameter 4: Separator between ids
         */
		public override object evaluate()
		{
            #region GET PASSED PARAMETERS
            string objectIds = getMandatoryParameter<string>(0, true, true);
            // A null or empty id list returns an empty string before any other parameter is read
            // or any query is made.
            if (string.IsNullOrEmpty(objectIds)) return "";
			string relation = getMandatoryParameter<string>(1, false, false);
			string attribute = getOptionalParameter<string>(2, "", true, true);
			string preRelation = getOptionalParameter<string>(3, "", true, true);
			string separator = getOptionalParameter<string>(4, "", true, true);
			if (separator == null) separator = "";
			// Parameter 5 is an extra condition passed to every query below, and a non-empty one
			// forces the query path even for a single id.
			string additionalCondition = getOptionalParameter<string>(5, "", true, true);
			if (additionalCondition == null) additionalCondition = "";
            #endregion

            #region Evaluate
            string returnValue = "";

			if (string.IsNullOrEmpty(preRelation))
			{
				// A comma anywhere in the ids means a list, so "a,b" is sent as the query "[a,b]"
				// instead of a direct lookup.
				if (!objectIds.Contains(INPUT_SEPARATOR[0].ToString()) && additionalCondition == "")
				{
					returnValue = context.getWebServicesClient().getAttributeAsString(objectIds, relation, attribute);
				}
				else
				{
					string[] query1Ids = objectIds.Split(INPUT_SEPARATOR, System.StringSplitOptions.RemoveEmptyEntries);
					WebServicesExtensions.SELVANOWebServices.ResultSet query1ResultSet = context.getWebServicesClient().queryObjects("[" + string.Join(WEB_SERVICE_SEPARATOR[0], query1Ids) + "]", "", additionalCondition, relation, attribute);
					List<string> returnStrings = new List<string>();
					if (query1ResultSet != null && query1ResultSet.ChildElements != null)
					{
						for (int i = 0; i < query1ResultSet.ChildElements.Length; i++)
						{
							if (query1ResultSet.ChildElements[i].ChildElements != null && query1ResultSet.ChildElements[i].ChildElements.Length > 0)
							{
								if (((WebServicesExtensions.SELVANOWebServices.ValueElement)((WebServicesExtensions.SELVANOWebServices.ResultObject)query1ResultSet.ChildElements[i]).ChildElements[0]).Value != "")
								{
									string value = ((WebServicesExtensions.SELVANOWebServices.ValueElement)((WebServicesExtensions.SELVANOWebServices.ResultObject)query1ResultSet.ChildElements[i]).ChildElements[0]).Value;
									if (value != null && value != "")
									{

										returnStrings.Add(value);
									}
								}
							}
						}
					}

					// Values are joined with the separator parameter, which defaults to empty, so
					// values x and y give "xy" unless a separator such as ";" is passed.
					returnValue = string.Join(separator, returnStrings);
				}
			}
			else
			{
				string[] preRelations = preRelation.Split(INPUT_SEPARATOR, System.StringSplitOptions.RemoveEmptyEntries);
				HashSet<string> preIdsHashSet = new HashSet<string>();
                // The id set starts from the input without removing empty entries, and the HashSet
                // merges duplicate ids. The temp set begins as the same set so that, if no
                // pre-relation survives the split, the final query uses the input ids.
                preIdsHashSet = new HashSet<string>(objectIds.Split(INPUT_SEPARATOR));
                HashSet<string> preIdsHashSetTemp = preIdsHashSet;
				foreach (string pr in preRelations)
				{
					// This runs before each hop only: an empty set ends the function with an empty
					// string instead of issuing a query.
					if (preIdsHashSet.Count == 0)
						return "";
					preIdsHashSetTemp = new HashSet<string>();
					string[] preIdsTemp = new string[preIdsHashSet.Count];
					preIdsHashSet.CopyTo(preIdsTemp);
					// Each hop queries the current ids through related(relation="...") with the
					// same attribute and condition. The first value of every returned object is
					// split on commas, and each piece joins the id set for the next hop.
					WebServicesExtensions.SELVANOWebServices.ResultSet preQueryResultSet = context.getWebServicesClient().queryObjects("[" + string.Join(WEB_SERVICE_SEPARATOR[0], preIdsTemp) + "]", "", additionalCondition, "related(relation=\"" + pr + "\")", attribute);
					if (preQueryResultSet != null && preQueryResultSet.ChildElements != null)
					{
						for (int i = 0; i < preQueryResultSet.ChildElements.Length; i++)
						{
							if (preQueryResultSet.ChildElements[i].ChildElements != null && preQueryResultSet.ChildElements[i].ChildElements.Length != 0 && ((WebServicesExtensions.SELVANOWebServices.ValueElement)((WebServicesExtensions.SELVANOWebServices.ResultObject)preQueryResultSet.ChildElements[i]).ChildElements[0]).Value != "")
							{
								foreach (string preId in ((WebServicesExtensions.SELVANOWebServices.ValueElement)((WebServicesExtensions.SELVANOWebServices.ResultObject)preQueryResultSet.ChildElements[i]).ChildElements[0]).Value.Split(WEB_SERVICE_SEPARATOR, System.StringSplitOptions.RemoveEmptyEntries))
								{
									preIdsHashSetTemp.Add(preId);
								}
							}
						}
					}
					preIdsHashSet = preIdsHashSetTemp;
				}

				// After the loop the temp set holds the ids reached by the last hop, so for
				// relations "r1,r2" these are the objects two hops from the input.
				string[] preIds = new string[preIdsHashSetTemp.Count];
				preIdsHashSetTemp.CopyTo(preIds);

				WebServicesExtensions.SELVANOWebServices.ResultSet query2ResultSet = context.getWebServicesClient().queryObjects("[" + string.Join(WEB_SERVICE_SEPARATOR[0], preIds) + "]", "", additionalCondition, relation, attribute);

				List<string> returnStrings2 = new List<string>();
				for (int i = 0; query2ResultSet != null && query2ResultSet.ChildElements != null && i < query2ResultSet.ChildElements.Length; i++)
				{
					if (query2ResultSet.ChildElements[i].ChildElements != null && query2ResultSet.ChildElements[i].ChildElements.Length != 0 && ((WebServicesExtensions.SELVANOWebServices.ValueElement)((WebServicesExtensions.SELVANOWebServices.ResultObject)query2ResultSet.ChildElements[i]).ChildElements[0]).Value != "")
					{
						string value = ((WebServicesExtensions.SELVANOWebServices.ValueElement)((WebServicesExtensions.SELVANOWebServices.ResultObject)query2ResultSet.ChildElements[i]).ChildElements[0]).Value;
						if (value != null && value != "")
						{
							returnStrings2.Add(value);
						}
					}
				}

				returnValue = string.Join(separator, returnStrings2);
			}

			// A null string from getAttributeAsString comes back as empty.
			if (returnValue == null) returnValue = "";
			return returnValue;
            #endregion
        }
	}
}
