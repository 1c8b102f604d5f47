/*
 * Builds an impact-analysis table by following configured chains of object levels through the
 * web-services client and linking each level's objects to the next level by relation ids.
 * runReport drives the work once per instance: processPath and processLevel query every level of
 * every path and fold the results into pathData and the per-path left and right attribute maps.
 * combinePaths then merges all paths into combinedData and the combined attribute maps, and
 * constructResultTable turns those into header and row cells. The first path's nodes decide
 * attributes, labels and columns for all paths, and a running column index picks each cell's
 * separator, datatype and format.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.QuaveFen;
using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;

namespace SELVANO.SELVANOSuite.ImpactAnalysis
{
    /// <summary>
    /// The component that constructs the actual impact analysis data.
    /// </summary>
    public class ImpactAnalysisReport
    {
        /// <summary>
        /// The connection context.
        /// </summary>
        private IContextManager context;

        /// <summary>
        /// The configuration object.
        /// </summary>
        private ImpactAnalysisConfiguration configuration;

        /// <summary>
        /// The characters that are not valid when creating attribute labels
        /// </summary>
        public static readonly string[] NON_VALID_NAME_CHARACTERS = { "(", ")", "\"", "=" };

        /// <summary>
        /// The default separator.
        /// </summary>
        public const string DEFAULT_SEPARATOR = ", ";

        /// <summary>
        /// The chained attribute separator.
        /// </summary>
        public const char CHAINED_ATTRIBUTE_SEPARATOR = '#';

        /// <summary>
        /// The default column datatype: "string".
        /// </summary>
        public const string DEFAULT_COLUMN_DATATYPE = "string";

        /// <summary>
        /// Data collected from paths. Dictionary &lt; left id, Dictionary &lt; right id, Dictionary &lt; attribute name, values &lt; &gt; &gt; &gt;
        /// </summary>
        private List<Dictionary<string, Dictionary<string, Dictionary<string, List<string>>>>> pathData = new List<Dictionary<string, Dictionary<string, Dictionary<string, List<string>>>>>();

        /// <summary>
        /// The attributes of left id elements in paths. path number(int), Dictionary &lt; left id(string), Dictionary &lt; attribute name(string), value(string) > >
        /// </summary>
        private Dictionary<int, Dictionary<string, Dictionary<string, string>>> pathLeftAttributes = new Dictionary<int, Dictionary<string, Dictionary<string, string>>>();

        /// <summary>
        /// The attributes of left id elements. <id(string), <attribute name(string), value(string) > >
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> combinedLeftAttributes = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// The attributes of right id elements in paths. path number(int), Dictionary &lt; right id(string), Dictionary &lt; attribute name(string), value(string) > >
        /// </summary>
        private Dictionary<int, Dictionary<string, Dictionary<string, string>>> pathRightAttributes = new Dictionary<int, Dictionary<string, Dictionary<string, string>>>();

        /// <summary>
        /// The attributes of right id elements. <id(string), <attribute name(string), value(string) > >
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> combinedRightAttributes = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// The attributes of row combining attributes. <id(string), attribute value(string)>
        /// </summary>
        private Dictionary<string, string> rowCombiningAttributeData = new Dictionary<string, string>();

        /// <summary>
        /// The mapping data. from value -> to value
        /// </summary>
        private Dictionary<string, string> mappings = new Dictionary<string, string>();

        /// <summary>
        /// The constructed report data.
        /// </summary>
        private ResultDataTable resultsTable;

        /// <summary>
        /// Creates the impact analysis report.
        /// </summary>
        /// <param name="configuration">The report configuration.</param>
        /// <param name="context">The connection context.</param>
        public ImpactAnalysisReport(ImpactAnalysisConfiguration configuration, IContextManager context)
        {
            // A null configuration is rejected here because every later method reads it without
            // checking; the context is stored as given and is only used once queries run.
            if (configuration == null)
            {
                throw new Exception("Configuration is null.");
            }

            this.configuration = configuration;
            this.context = context;

            // Process mapping data
            if (configuration.mappings != null)
            {
                // Each mapping becomes a from-to entry used by mapValue; Dictionary.Add throws
                // when two mappings share the same from value or a from value is null, so the
                // constructor fails on such configurations.
                foreach (Mapping mapping in configuration.mappings)
                {
                    mappings.Add(mapping.from, mapping.to);
                }
            }
        }

        /// <summary>
        /// Tests if the report configuration is valid. If the configuration is not valid, the returned string contains a description for the error. If the configuration is valid, an empty string is returned.
        /// </summary>
        /// <returns>The result of the configuration test.</returns>
        public string validateReportConfiguration()
        {
            // Only the connections array is checked; runReport indexes it directly, so callers
            // should see an empty result here before running the report. Node-level settings such
            // as elementTypes or attributeLabels are not inspected.
            if (this.configuration.connections == null)
            {
                return "\"Connections\" is null.";
            }

            return "";
        }

        /// <summary>
        /// Runs the report.
        /// </summary>
        /// <returns>The computed result table.</returns>
        public ResultDataTable runReport()
        {
            // If it's already there, we don't need to calculate it again
            if (resultsTable != null)
            {
                // The cached table is returned on later calls, so the pipeline runs at most once
                // per instance; this matters because combinePaths removes the first path's map
                // from pathData and merges the others into it, leaving state that a second pass
                // could not rebuild from.
                return resultsTable;
            }

            // Process paths
            for (int path = 0; path < configuration.connections.Length; path++)
            {
                // Paths are processed in array order, and each one appends its map to pathData on
                // its first level, which keeps pathData[path] aligned with the path number that
                // processLevel uses for later levels.
                processPath(path);
            }

            // The steps must run in this order: combining needs every path's data, and the table
            // reads only combinedData and the combined attribute maps.
            combinePaths();

            constructResultTable();

            sortResults();

            return resultsTable;
        }

        /// <summary>
        /// Sorts the results.
        /// </summary>
        private void sortResults()
        {
        }

        /// <summary>
        /// Combine paths.
        /// </summary>
        private void combinePaths()
        {
            if (this.pathData.Count == 0)
            {
                return;
            }

            // The first path's map becomes the merge target itself rather than a copy, so the
            // lists and dictionaries it holds are extended in place by the other paths.
            this.combinedData = this.pathData[0];

            // Removing the target from pathData leaves only the paths still to merge; after this,
            // pathData no longer lines up with path numbers.
            this.pathData.RemoveAt(0);

            // For every path
            foreach (Dictionary<string, Dictionary<string, Dictionary<string, List<string>>>> pathData in this.pathData)
            {
                foreach (string left in pathData.Keys)
                {
                    // First path data
                    if (!this.combinedData.ContainsKey(left))
                    {
                        // A left id seen in no earlier path is taken over with its whole right-id
                        // subtree, sharing that path's objects.
                        this.combinedData.Add(left, pathData[left]);

                        continue;
                    }

                    foreach (string right in pathData[left].Keys)
                    {
                        // First path data
                        if (!this.combinedData[left].ContainsKey(right))
                        {
                            // A new right id under a known left id likewise takes the path's
                            // attribute dictionary as is.
                            this.combinedData[left].Add(right, pathData[left][right]);

                            continue;
                        }

                        // Where both paths link the same left and right ids, attribute value lists
                        // are concatenated, so a value found by two paths appears twice; for
                        // example level1_name holding [a] in one path and [a, b] in another ends
                        // as [a, a, b].
                        foreach (string attribute in pathData[left][right].Keys)
                        {
                            if (this.combinedData[left][right].ContainsKey(attribute))
                            {
                                this.combinedData[left][right][attribute].AddRange(pathData[left][right][attribute]);
                            }
                            else
                            {
                                this.combinedData[left][right].Add(attribute, pathData[left][right][attribute]);
                            }
                        }
                    }
                }
            }

            // Left-end attributes are copied per id with the indexer, so when several paths
            // describe the same id, the path enumerated last replaces the whole attribute
            // dictionary rather than merging its entries.
            foreach (int key in this.pathLeftAttributes.Keys)
            {
                foreach (string key2 in this.pathLeftAttributes[key].Keys)
                {
                    this.combinedLeftAttributes[key2] = this.pathLeftAttributes[key][key2];
                }
            }

            // Right-end attributes follow the same last-wins rule as the left ones.
            foreach (int key in this.pathRightAttributes.Keys)
            {
                foreach (string key2 in this.pathRightAttributes[key].Keys)
                {
                    this.combinedRightAttributes[key2] = this.pathRightAttributes[key][key2];
                }
            }
        }
        /// <summary>
        /// Merged data of all paths, keyed by left id, right id and attribute name, in the same
        /// shape as each pathData entry; it is set by combinePaths and read by
        /// constructResultTable, and stays null when no path produced data.
        /// </summary>
        private Dictionary<string, Dictionary<string, Dictionary<string, List<string>>>> combinedData;

        /// <summary>
        /// Process a chain of connections (path).
        /// </summary>
        /// <param name="path">The path to process.</param>
        private void processPath(int path)
        {
            // Add path attribute maps
            this.pathLeftAttributes.Add(path, new Dictionary<string, Dictionary<string, string>>());
            // The right map, like the left one above, is created before any level runs, because
            // processLevel writes into both by path number on the first and last levels.
            this.pathRightAttributes.Add(path, new Dictionary<string, Dictionary<string, string>>());

            // Levels run from first to last because each later level extends the chains that the
            // previous levels stored in pathData[path].
            for (int physicalLevel = 0; physicalLevel < this.configuration.connections[path].Length; physicalLevel++)
            {
                this.processLevel(path, physicalLevel);
            }
        }

        /// <summary>
        /// Process all the elements on one connection level path.
        /// </summary>
        /// <param name="path">The path to process.</param>
        /// <param name="physicalLevel">The physical level.</param>
        private void processLevel(int path, int physicalLevel)
        {
            // Determine the connection attribute level
            int logicalLevel;

            // A matchingLevel of 0 means the level is its own logical level; any other value is
            // one-based, so matchingLevel 3 on physical level 5 gives logicalLevel 2. The logical
            // level names this level's columns and picks the first-path node whose attributes are
            // queried, which lets a level of a longer path share columns with a level of the first
            // path.
            if (this.configuration.connections[path][physicalLevel].matchingLevel == 0)
            {
                logicalLevel = physicalLevel;
            }
            else
            {
                logicalLevel = this.configuration.connections[path][physicalLevel].matchingLevel - 1;
            }

            // Construct the query
            List<string> queryAttributes = this.getQueryAttributes(path, physicalLevel, logicalLevel);
            string instances = "";

            if (this.configuration.connections[path][physicalLevel].instance)
            {
                instances = ".instances";
            }

            string filter = this.getFilter(path, physicalLevel);

            string model;

            // A non-empty customQuery replaces the default model query entirely, including the
            // .instances suffix chosen above; otherwise the level queries the subobjects of
            // modelsQuery.
            if (this.configuration.connections[path][physicalLevel].customQuery != null && this.configuration.connections[path][physicalLevel].customQuery != "")
            {
                model = this.configuration.connections[path][physicalLevel].customQuery;
            }
            else
            {
                model = this.configuration.modelsQuery + ".subobjects" + instances;
            }

            // level maps left id to right id to column name to values for this level alone; it is
            // folded into pathData[path] at the end of this method.
            Dictionary<string, Dictionary<string, Dictionary<string, List<string>>>> level = new Dictionary<string, Dictionary<string, Dictionary<string, List<string>>>>();
            
            // Left to right connection data
            Dictionary<string, List<string>> leftToRightConnectionIds = new Dictionary<string, List<string>>();

            // Right to left connection data
            Dictionary<string, List<string>> rightToLeftConnectionIds = new Dictionary<string, List<string>>();

            // Perform the query
            ResultSet result = context.getWebServicesClient().queryObjects(model, filter, "", String.Join(",", queryAttributes), "");
            
            // For every result component
            for (int resultComponent = 0; result.ChildElements != null && resultComponent < result.ChildElements.Length; resultComponent++)
            {
                // Each result object is one element of this level; its value elements carry the
                // aliases built by getQueryAttributes, and the prefix of each alias (left_,
                // right_, attribute_ or rowcombiningattribute) decides how the value is used.
                string id = ((ResultObject)result.ChildElements[resultComponent]).Id;

                    // leftIds and rightIds collect the ids this element links to on the previous
                    // and next level, and otherAttributes collects this level's column values for
                    // the element.
                    List<string> leftIds = new List<string>();
                    List<string> rightIds = new List<string>();
                    Dictionary<string, List<string>> otherAttributes = new Dictionary<string, List<string>>();

                    // For every data value
                    for (int data = 0; result.ChildElements[resultComponent].ChildElements != null && data < result.ChildElements[resultComponent].ChildElements.Length; data++)
                    {
                        string name = ((ValueElement)result.ChildElements[resultComponent].ChildElements[data]).Name;
                        string value = ((ValueElement)result.ChildElements[resultComponent].ChildElements[data]).Value;

                        // A left_ value is a comma-separated list of related ids; the split keeps
                        // empty entries between commas, and an empty value is skipped so it adds
                        // no id.
                        if (name.StartsWith("left_") && value != "")
                        {
                            List<string> split = value.Split(new string[] { "," }, StringSplitOptions.None).ToList<string>();

                            leftIds = leftIds.Concat(split).ToList<string>();

                            // Relation names are only tracked when the level shows its relations
                            // as columns; a left_dependsOn value of element E holding A,B records
                            // pairs A|E and B|E, each with the relation name dependsOn taken after
                            // the five-character prefix.
                            if (configuration.connections[path][physicalLevel].connectionToPreviousAsAttribute || configuration.connections[path][physicalLevel].connectionToNextAsAttribute)
                            {
                                for (int connectionId = 0; connectionId < split.Count; connectionId++)
                                {
                                    string connectionpair = split[connectionId] + "|" + id;

                                    if (!leftToRightConnectionIds.ContainsKey(connectionpair))
                                    {
                                        leftToRightConnectionIds.Add(connectionpair, new List<string>());
                                    }
                                    leftToRightConnectionIds[connectionpair].Add(name.Substring(5));
                                }
                            }
                        }
                        else if (name.StartsWith("right_") && value != "")
                        {
                            List<string> split = value.Split(new string[] { "," }, StringSplitOptions.None).ToList<string>();
                            rightIds = rightIds.Concat(split).ToList<string>();

                            if (configuration.connections[path][physicalLevel].connectionToPreviousAsAttribute || configuration.connections[path][physicalLevel].connectionToNextAsAttribute)
                            {
                                for (int connectionId = 0; connectionId < split.Count; connectionId++)
                                {
                                    // Right relations record pairs the other way round, element id
                                    // first: element E with right_uses holding C gives E|C with
                                    // relation name uses.
                                    string connectionpair = id + "|" + split[connectionId];

                                    if (!rightToLeftConnectionIds.ContainsKey(connectionpair))
                                    {
                                        rightToLeftConnectionIds.Add(connectionpair, new List<string>());
                                    }
                                    rightToLeftConnectionIds[connectionpair].Add(name.Substring(6));
                                }
                            }
                        }
                        else if (name.StartsWith("attribute_") && physicalLevel != 0 && physicalLevel != configuration.connections[path].Length - 1)
                        {
                            // Only on intermediate levels
                            string attributeName = "level" + logicalLevel + "_" + name.Substring(10);

                            // Plain attribute values become columns only on intermediate levels,
                            // named level, logical level, underscore, then the alias without
                            // attribute_, so alias attribute_owner on logical level 2 gives
                            // level2_owner; getConnectionAttributes builds the same names from the
                            // first path's node indexes. First and last level attributes are
                            // stored per id further below instead.
                            if (!otherAttributes.ContainsKey(attributeName))
                            {
                                otherAttributes.Add(attributeName, new List<string>());
                            }

                            otherAttributes[attributeName].Add(value);
                        }
                        else if (name == "rowcombiningattribute")
                        {
                            // Only the first row-combining value seen for an id is kept, across
                            // all levels and paths; the table later uses it as a row's left and
                            // right identifier.
                            if (!rowCombiningAttributeData.ContainsKey(id))
                            {
                                rowCombiningAttributeData.Add(id, ((ValueElement)result.ChildElements[resultComponent].ChildElements[data]).Value);
                            }
                        }
                    }

                    // Process chained attributes
                    int attributeLevel = Math.Min(logicalLevel, configuration.connections[0].Length - 1);
                    // Chained attributes come from the first path's node at the logical level,
                    // clamped to that path's last node, so a deeper path reuses the last node's
                    // list; an absent list yields no chained values.
                    string[] chainedAttributes = configuration.connections[0][attributeLevel].attributes == null ? new string[] { } : configuration.connections[0][attributeLevel].attributes;

                    foreach (string chainedAttribute in chainedAttributes)
                    {
                        // Only attributes containing # are chained; plain ones were already
                        // requested in the main query by getQueryAttributes.
                        if (chainedAttribute.IndexOf(CHAINED_ATTRIBUTE_SEPARATOR) > -1)
                        {
                            // The text before the last # is split into the relation chain and the
                            // text after it names the end attribute: instances#subobjects#symbol
                            // follows instances, then subobjects, then reads symbol. Each chained
                            // attribute costs one query per relation plus one more, for every
                            // element.
                            ICollection<string> chainedAttributeValues = getChainedAttributeValue(id, chainedAttribute.Substring(0, chainedAttribute.LastIndexOf(CHAINED_ATTRIBUTE_SEPARATOR)).Split(CHAINED_ATTRIBUTE_SEPARATOR), chainedAttribute.Substring(chainedAttribute.LastIndexOf(CHAINED_ATTRIBUTE_SEPARATOR) + 1));

                            // Add the chained attribute value to the list of attributes at the attribute level
                            if (physicalLevel == 0)
                            {
                                // Add the left attribute
                                if (!pathLeftAttributes[path].ContainsKey(id))
                                {
                                    pathLeftAttributes[path].Add(id, new Dictionary<string, string>());
                                }

                                // On the first level the values are stored under the full chained
                                // attribute text and joined with getSeparator of the logical level
                                // number, so separator entries act per level here rather than per
                                // column.
                                pathLeftAttributes[path][id].Add(chainedAttribute, string.Join(this.getSeparator(logicalLevel), chainedAttributeValues.ToArray()));
                            }
                            else if (configuration.connections[path].Length - 1 == physicalLevel)
                            {
                                // Add the chained attribute to the right attribute
                                if (!pathRightAttributes[path].ContainsKey(id))
                                {
                                    pathRightAttributes[path].Add(id, new Dictionary<string, string>());
                                }
                                // The last level stores the same way in the right attribute map;
                                // with a single level, the first-level branch above takes
                                // precedence and nothing is stored here.
                                pathRightAttributes[path][id].Add(chainedAttribute, string.Join(this.getSeparator(logicalLevel), chainedAttributeValues.ToArray()));
                            }
                            else
                            {
                                // Only on intermediate levels
                                string attributeName = "level" + logicalLevel + "_" + chainedAttribute;

                                // On intermediate levels the chained values join the other column
                                // values under level, logical level, underscore and the chained
                                // text.
                                if (!otherAttributes.ContainsKey(attributeName))
                                {
                                    otherAttributes.Add(attributeName, new List<string>());
                                }

                                otherAttributes[attributeName].AddRange(chainedAttributeValues);
                            }
                        }                        
                    }

                    // Add option for self relation
                    if (configuration.connections[path][physicalLevel].includeRelationToSelf)
                    {
                        // A self relation puts the element on both sides, so it links to itself in
                        // addition to its related ids.
                        leftIds.Add(id);
                        rightIds.Add(id);
                    }

                    // For cases where we don't have connection data on left or right relations
                    // add self relation
                    if (configuration.connections[path][physicalLevel].connectionToPrevious == null || configuration.connections[path][physicalLevel].connectionToPrevious.Length == 0)
                    {
                        // With no previous-relation names configured, the element stands as its
                        // own left id; for a first level configured this way, the path's left ids
                        // are the level's own elements.
                        leftIds.Add(id);
                    }
                    if (configuration.connections[path][physicalLevel].connectionToNext == null || configuration.connections[path][physicalLevel].connectionToNext.Length == 0)
                    {
                        // Likewise, without next-relation names the element is its own right id,
                        // which lets the next level match it by id when the chains are joined.
                        rightIds.Add(id);
                    }

                    // Now add the actual connection data
                    foreach (string leftId in leftIds)
                    {
                        // Every left id is paired with every right id of the element, and each
                        // pair receives this element's column values; two elements sharing a pair
                        // add their values to the same lists. For example left ids [A] and right
                        // ids [C, D] with level1_name [x] give A to C and A to D, both holding
                        // level1_name [x].
                        if (!level.ContainsKey(leftId))
                        {
                            level.Add(leftId, new Dictionary<string, Dictionary<string, List<string>>>());
                        }

                        foreach (string rightId in rightIds)
                        {
                            if (!level[leftId].ContainsKey(rightId))
                            {
                                level[leftId].Add(rightId, new Dictionary<string, List<string>>());
                            }
                            
                            foreach (string key in otherAttributes.Keys)
                            {
                                if (!level[leftId][rightId].ContainsKey(key))
                                {
                                    level[leftId][rightId].Add(key, new List<string>());
                                }

                                level[leftId][rightId][key].AddRange(otherAttributes[key]);
                            }
                        }
                    }

                    // If at beginning or end set the attribute value data
                    if (physicalLevel == 0)
                    {
                        // Add the left attribute
                        if (!pathLeftAttributes[path].ContainsKey(id))
                        {
                            // First-level elements store their plain attribute values per id with
                            // the indexer, so a repeated alias overwrites the earlier value; the
                            // key is the alias without attribute_, which equals the configured
                            // attribute name when that name has no parentheses, quotes or equals
                            // signs.
                            pathLeftAttributes[path].Add(id, new Dictionary<string, string>());
                        }

                        // Add each attribute in the result to the dictionary
                        for (int data = 0; result.ChildElements[resultComponent].ChildElements != null && data < result.ChildElements[resultComponent].ChildElements.Length; data++)
                        {
                            string name = ((ValueElement)result.ChildElements[resultComponent].ChildElements[data]).Name;

                            if (name.StartsWith("attribute_"))
                            {
                                pathLeftAttributes[path][id][name.Substring(10)] = ((ValueElement)result.ChildElements[resultComponent].ChildElements[data]).Value;
                            }
                        }
                    }
                    else if (configuration.connections[path].Length - 1 == physicalLevel)
                    {
                        // Add the right attribute
                        if (!pathRightAttributes[path].ContainsKey(id))
                        {
                            // Last-level elements fill the right attribute map the same way; a
                            // single-level path never reaches this branch.
                            pathRightAttributes[path].Add(id, new Dictionary<string, string>());
                        }
                        for (int data = 0; result.ChildElements[resultComponent].ChildElements != null && data < result.ChildElements[resultComponent].ChildElements.Length; data++)
                        {
                            string name = ((ValueElement)result.ChildElements[resultComponent].ChildElements[data]).Name;

                            if (name.StartsWith("attribute_"))
                            {
                                pathRightAttributes[path][id][name.Substring(10)] = ((ValueElement)result.ChildElements[resultComponent].ChildElements[data]).Value;
                            }
                        }
                    }
            }

            // If we are querying left and right relations separetely, we need some extra processing           
            // Only go through at left to right relations
            if (configuration.connections[path][physicalLevel].connectionToPrevious != null && configuration.connections[path][physicalLevel].connectionToPrevious.Length != 0 && configuration.connections[path][physicalLevel].connectionToNext != null && configuration.connections[path][physicalLevel].connectionToNext.Length != 0)
            {
                // Left to right data needs to be matched to right to left data linked with ''|'' so that the ids are the same
                foreach (string leftToRigthIdPair in leftToRightConnectionIds.Keys)
                {
                    // With both previous and next relations configured, a left pair A|E and a
                    // right pair E|C meet at element E; for each such match the relation names of
                    // both pairs are appended to every right id already recorded under A, as the
                    // leftRelation and rightRelation columns of this logical level.
                    int index = leftToRigthIdPair.IndexOf("|");

                    string leftId = leftToRigthIdPair.Substring(0, index);
                    string rightId = leftToRigthIdPair.Substring(index + 1);

                    foreach (string rightToLeftIdPair in rightToLeftConnectionIds.Keys)
                    {
                        int index2 = rightToLeftIdPair.IndexOf("|");

                        string leftId2 = rightToLeftIdPair.Substring(0, index2);

                        if (rightId == leftId2)
                        {
                            // level[leftId] exists here because each id in a left pair came from
                            // the same split that was added to leftIds and so became a key of
                            // level.
                            foreach (string rightId3 in level[leftId].Keys)
                            {
                                if (!level[leftId][rightId3].ContainsKey("level" + logicalLevel + "_leftRelation"))
                                {
                                    level[leftId][rightId3].Add("level" + logicalLevel + "_leftRelation", new List<string>());
                                }
                                level[leftId][rightId3]["level" + logicalLevel + "_leftRelation"].AddRange(leftToRightConnectionIds[leftToRigthIdPair]);

                                if (!level[leftId][rightId3].ContainsKey("level" + logicalLevel + "_rightRelation"))
                                {
                                    level[leftId][rightId3].Add("level" + logicalLevel + "_rightRelation", new List<string>());
                                }
                                level[leftId][rightId3]["level" + logicalLevel + "_rightRelation"].AddRange(rightToLeftConnectionIds[rightToLeftIdPair]);
                            }
                        }
                    }
                }
            }
            else
            {
                // Only one of the connectionsToPrevious and connectionsToNext is used, we can set e.g. relation parameters in left level to both left and right
                foreach (string leftToRightIdPair in leftToRightConnectionIds.Keys)
                {
                    // When only one side is configured, each pair already names a stored link:
                    // without next relations E is its own right id, so left pair A|E finds
                    // level[A][E]; the loop over keys only confirms that link exists before the
                    // names are added.
                    int index = leftToRightIdPair.IndexOf("|");

                    string leftId = leftToRightIdPair.Substring(0, index);
                    string rightId = leftToRightIdPair.Substring(index + 1);
                    foreach (string rightId2 in level[leftId].Keys)
                    {
                        if (rightId2 == rightId)
                        {
                            if (!level[leftId][rightId].ContainsKey("level" + logicalLevel + "_leftRelation"))
                            {
                                level[leftId][rightId].Add("level" + logicalLevel + "_leftRelation", new List<string>());
                            }
                            level[leftId][rightId]["level" + logicalLevel + "_leftRelation"].AddRange(leftToRightConnectionIds[leftToRightIdPair]);
                        }
                    }
                }
                foreach (string rightToLeftIdPair in rightToLeftConnectionIds.Keys)
                {
                    // Right pairs E|C work the other way: without previous relations E is its own
                    // left id, so level[E][C] exists and receives the rightRelation names.
                    int index = rightToLeftIdPair.IndexOf("|");

                    string leftId = rightToLeftIdPair.Substring(0, index);
                    string rightId = rightToLeftIdPair.Substring(index + 1);
                    foreach (string rightId2 in level[leftId].Keys)
                    {
                        if (rightId2 == rightId)
                        {
                            if (!level[leftId][rightId].ContainsKey("level" + logicalLevel + "_rightRelation"))
                            {
                                level[leftId][rightId].Add("level" + logicalLevel + "_rightRelation", new List<string>());
                            }
                            level[leftId][rightId]["level" + logicalLevel + "_rightRelation"].AddRange(rightToLeftConnectionIds[rightToLeftIdPair]);
                        }
                    }
                }
            }

            // The first level starts the path's map; pathData[path] holds it only while each path
            // appends exactly once here, in path order.
            if (physicalLevel == 0)
            {
                pathData.Add(level);
            }
            else
            {
                // Each later level extends every stored chain: a chain ending at right id B
                // continues through each right id under B in the new level, keeping the old
                // columns and adding the new ones. For example stored A to B with level1_x [p] and
                // level B to C with level2_y [q] becomes A to C with level1_x [p] and level2_y
                // [q].
                for (int currentPath = 0; currentPath < pathData[path].Keys.Count; currentPath++)
                {
                    // Each left id's chains are rebuilt into tempPathData and replace the old
                    // entry once all its right ids are handled.
                    string currentPathLeftId = pathData[path].Keys.ElementAt(currentPath);

                    Dictionary<string, Dictionary<string, List<string>>> tempPathData = new Dictionary<string, Dictionary<string, List<string>>>();

                    for (int currentPath2 = 0; currentPath2 < pathData[path][currentPathLeftId].Keys.Count; currentPath2++)
                    {
                        string currentPathRightId = pathData[path][currentPathLeftId].Keys.ElementAt(currentPath2);

                        if (level.ContainsKey(currentPathRightId))
                        {
                            foreach (string newRightId in level[currentPathRightId].Keys)
                            {
                                // Several old right ids can lead to the same new right id; their
                                // columns are merged into one entry with values concatenated.
                                if (!tempPathData.ContainsKey(newRightId))
                                {
                                    tempPathData.Add(newRightId, new Dictionary<string, List<string>>());
                                }

                                // Old values are copied into new lists, so the rebuilt chain does
                                // not share lists with the previous level's data.
                                foreach (string oldColumn in pathData[path][currentPathLeftId][currentPathRightId].Keys)
                                {
                                    if (!tempPathData[newRightId].ContainsKey(oldColumn))
                                    {
                                        tempPathData[newRightId].Add(oldColumn, new List<string>());
                                    }

                                    foreach (string oldData in pathData[path][currentPathLeftId][currentPathRightId][oldColumn])
                                    {
                                        tempPathData[newRightId][oldColumn].Add(oldData);
                                    }
                                }

                                foreach (string newColumn in level[currentPathRightId][newRightId].Keys)
                                {
                                    if (!tempPathData[newRightId].ContainsKey(newColumn))
                                    {
                                        tempPathData[newRightId].Add(newColumn, new List<string>());
                                    }

                                    foreach (string newData in level[currentPathRightId][newRightId][newColumn])
                                    {
                                        tempPathData[newRightId][newColumn].Add(newData);
                                    }
                                }
                            }
                        }
                        else if (this.configuration.connections[0][logicalLevel].preserveNonMatching && !tempPathData.ContainsKey("null"))
                        {
                            tempPathData.Add("null", pathData[path][currentPathLeftId][currentPathRightId]);
                        }
                    }

                    // A left id whose chains all ended unmatched keeps an empty dictionary and so
                    // produces no table rows.
                    pathData[path][currentPathLeftId] = tempPathData;
                }
            }
        }

        /// <summary>
        /// Constructs the result table.
        /// </summary>
        private void constructResultTable()
        {
            // Builds up to two header rows and one data row per left and right id pair of
            // combinedData; columns run first-level attributes, connection columns from
            // getConnectionAttributes, then last-level attributes, and each label list must match
            // its attribute list in length for labels to sit above their values.
            resultsTable = new ResultDataTable();

            List<String> connectionAttributes = getConnectionAttributes();

            // columnCount is the running column index that selects each column's separator,
            // datatype and format; it is counted during the header pass too but reset before each
            // group of data rows.
            int columnCount = 0;

            // Headers

            List<ResultDataTableHeader> headers = new List<ResultDataTableHeader>();

            // Optional attribute divider row
            string firstLabel = configuration.connections[0][0].nodeLabel;
            string lastLabel = configuration.connections[0][configuration.connections[0].Length - 1].nodeLabel;
            
            if (firstLabel == null)
            {
                firstLabel = "";
            }
            if (lastLabel == null)
            {
                lastLabel = "";
            }            

            // The divider row is only added when the first or last node has a label; its cells
            // span the first-level attributes, the connection columns and the last-level
            // attributes.
            if (firstLabel != "" || lastLabel != "")
            {
                ResultDataTableHeader divider = new ResultDataTableHeader();
                headers.Add(divider);

                List<ResultDataTableHeaderCell> dividerCells = new List<ResultDataTableHeaderCell>();

                // Attributres of the element on the first level
                if (configuration.connections[0][0].attributes != null && configuration.connections[0][0].attributes.Length != 0)
                {
                    ResultDataTableHeaderCell firstElementCell = new ResultDataTableHeaderCell();
                    firstElementCell.label = firstLabel;
                    firstElementCell.columnSpan = configuration.connections[0][0].attributes.Length;
                    dividerCells.Add(firstElementCell);
                }

                // Attributres of connections
                if (connectionAttributes.Count > 0)
                {
                    ResultDataTableHeaderCell connectionCell = new ResultDataTableHeaderCell();
                    connectionCell.label = "";
                    connectionCell.columnSpan = connectionAttributes.Count;
                    dividerCells.Add(connectionCell);
                }

                // Attributres of the element on the last level         
                if (configuration.connections[0][configuration.connections[0].Length - 1].attributes != null && configuration.connections[0][configuration.connections[0].Length - 1].attributes.Length != 0)
                {
                    ResultDataTableHeaderCell lastElementCell = new ResultDataTableHeaderCell();
                    lastElementCell.label = lastLabel;
                    lastElementCell.columnSpan = configuration.connections[0][configuration.connections[0].Length - 1].attributes.Length;
                    dividerCells.Add(lastElementCell);
                }

                divider.cells = dividerCells.ToArray();
            }

            // Attribute label row
            ResultDataTableHeader normal = new ResultDataTableHeader();
            headers.Add(normal);

            // The header array is built before the label cells are filled, which still works
            // because the array holds the same header object that receives its cells below.
            resultsTable.headers = headers.ToArray();

            List<ResultDataTableHeaderCell> headerCells = new List<ResultDataTableHeaderCell>();

            // Attributres of the element on the first level
            foreach (string label in configuration.connections[0][0].attributeLabels)
            {
                ResultDataTableHeaderCell firstElementCell = new ResultDataTableHeaderCell();
                firstElementCell.label = label;
                firstElementCell.columnSpan = 1;
                headerCells.Add(firstElementCell);

                columnCount += 1;
            }

            // Attributres of connections
            foreach (string cLabel in getConnectionAttributeLabels())
            {
                ResultDataTableHeaderCell connectionCell = new ResultDataTableHeaderCell();
                connectionCell.label = cLabel;
                connectionCell.columnSpan = 1;
                headerCells.Add(connectionCell);

                columnCount += 1;
            }

            // Attributres of the element on the last level
            if (configuration.connections[0].Length > 1)
            {
                foreach (string label in configuration.connections[0][configuration.connections[0].Length - 1].attributeLabels)
                {
                    ResultDataTableHeaderCell lastElementCell = new ResultDataTableHeaderCell();
                    lastElementCell.label = label;
                    lastElementCell.columnSpan = 1;
                    headerCells.Add(lastElementCell);

                    columnCount += 1;
                }
            }

            normal.cells = headerCells.ToArray();

            // Data
            List<ResultDataTableRow> rows = new List<ResultDataTableRow>();

            // Rows are grouped by left id in combinedData's key order, and each group restarts the
            // column index at 0.
            foreach (string leftId in combinedData.Keys)
            {
                columnCount = 0;

                // Construct cell with the correct data
                List<ResultDataTableCell> leftCells = new List<ResultDataTableCell>();
                // The left cells are built once per left id and the same cell objects are added to
                // every row of that id, so a change to one row's left cell would show in all of
                // them.
                foreach (string attributeName in configuration.connections[0][0].attributes ?? new string[] { })
                {
                    ResultDataTableCell cell = new ResultDataTableCell();
                    leftCells.Add(cell);

                    string openTag = "";
                    string closeTag = "";

                    if (configuration.connections[0][0].portalLinkAttributes != null && configuration.connections[0][0].portalLinkAttributes.Contains(attributeName))
                    {
                        // The id is escaped for a single-quoted JavaScript literal first and then
                        // HTML-encoded, because it sits inside a JavaScript string inside an HTML
                        // attribute; the link opens the portal details for the row's left id.
                        openTag = "<a onclick=\"javascript:openPortalUrl('" + WebUtility.HtmlEncode(encodeJavaScriptString(leftId)) + "', 'Details', '');\" style=\"cursor:pointer;\">";
                        closeTag = "</a>";
                    }

                    // An iconurl attribute is rendered as an image from its raw, HTML-encoded
                    // value, bypassing mappings and column formatting.
                    if (combinedLeftAttributes.ContainsKey(leftId) && combinedLeftAttributes[leftId].ContainsKey(attributeName) && attributeName == "iconurl")
                    {
                        cell.rawValue = combinedLeftAttributes[leftId][attributeName];
                        cell.formattedValue = openTag + "<img src=\"" + WebUtility.HtmlEncode(combinedLeftAttributes[leftId][attributeName]) + "\"></img>" + closeTag;
                        cell.sortValue = combinedLeftAttributes[leftId][attributeName];
                    }
                    else if (combinedLeftAttributes.ContainsKey(leftId) && combinedLeftAttributes[leftId].ContainsKey(attributeName))
                    {
                        // Other attributes are mapped first, then formatted by the column's
                        // datatype and format, then HTML-encoded; the raw and sort values keep the
                        // mapped text unformatted.
                        cell.rawValue = mapValue(combinedLeftAttributes[leftId][attributeName]);
                        cell.formattedValue = openTag + WebUtility.HtmlEncode(this.formatValue(mapValue(combinedLeftAttributes[leftId][attributeName]), this.getColumnDatatype(columnCount), this.getColumnFormatting(columnCount))) + closeTag;
                        cell.sortValue = mapValue(combinedLeftAttributes[leftId][attributeName]);
                    }
                    else
                    {
                        // An element with no stored value for the attribute still gets an empty
                        // cell, so every row keeps the same column count.
                        cell.rawValue = "";
                        cell.formattedValue = "";
                        cell.sortValue = "";
                    }

                    columnCount++;
                }

                // columnOnRow remembers where the connection columns start, so each row of this
                // left id resumes the column index from the same point.
                int columnOnRow = columnCount;

                foreach (string rightId in combinedData[leftId].Keys)
                {
                    ResultDataTableRow row = new ResultDataTableRow();
                    rows.Add(row);

                    // Row identifiers come from the row-combining values collected on the first
                    // and last levels; ids without one get an empty string.
                    row.leftIdentifier = rowCombiningAttributeData.ContainsKey(leftId) ? rowCombiningAttributeData[leftId] : "";
                    row.rightIdentifier = rowCombiningAttributeData.ContainsKey(rightId) ? rowCombiningAttributeData[rightId] : "";

                    // Add the data
                    List<ResultDataTableCell> rightCells = new List<ResultDataTableCell>();
                    rightCells.AddRange(leftCells);

                    columnCount = columnOnRow;

                    foreach (string connectionAtttribute in connectionAttributes)
                    {
                        ResultDataTableCell cell = new ResultDataTableCell();
                        rightCells.Add(cell);

                        List<string> values = combinedData[leftId].ContainsKey(rightId) && combinedData[leftId][rightId].ContainsKey(connectionAtttribute) ? combinedData[leftId][rightId][connectionAtttribute] : null;

                        if (values != null)
                        {
                            // Values are mapped and then sorted with the default culture-sensitive
                            // string comparer, so cell order does not depend on query order;
                            // without mappings mapValues returns the stored list itself, so the
                            // sort reorders combinedData in place. Each value is formatted and
                            // HTML-encoded on its own, then all are joined with the column's
                            // separator.
                            values = this.mapValues(values);

                            values.Sort();

                            cell.rawValue = String.Join(this.getSeparator(columnCount), values);
                            cell.formattedValue = String.Join(this.getSeparator(columnCount), this.formatValues(values, this.getColumnDatatype(columnCount), this.getColumnFormatting(columnCount)).Select(WebUtility.HtmlEncode));
                            cell.sortValue = String.Join(this.getSeparator(columnCount), values);
                        }
                        else
                        {
                            cell.rawValue = "";
                            cell.formattedValue = "";
                            cell.sortValue = "";
                        }

                        columnCount++;
                    }

                    string[] rightLevelAttributes = configuration.connections[0][configuration.connections[0].Length - 1].attributes;

                    // If there is only one level, the attributes listed for the right side are the same as the attributes listed at the left side
                    if (configuration.connections[0].Length == 1)
                    {
                        // An empty list keeps a single-level path from repeating its first-level
                        // attribute cells at the row's end, matching the label row, which also
                        // omits them.
                        rightLevelAttributes = new string[]
                        {
                        };
                    }

                    foreach (string attributeName in rightLevelAttributes)
                    {
                        ResultDataTableCell cell = new ResultDataTableCell();
                        rightCells.Add(cell);

                        string openTag = "";
                        string closeTag = "";

                        if (configuration.connections[0][configuration.connections[0].Length - 1].portalLinkAttributes != null && configuration.connections[0][configuration.connections[0].Length - 1].portalLinkAttributes.Contains(attributeName))
                        {
                            // Last-level cells link to the portal details of the row's right id,
                            // escaped in the same two steps as the left link.
                            openTag = "<a onclick=\"javascript:openPortalUrl('" + WebUtility.HtmlEncode(encodeJavaScriptString(rightId)) + "', 'Details', '');\" style=\"cursor:pointer;\">";
                            closeTag = "</a>";
                        }

                        // Right attributes follow the same iconurl, mapped and empty-cell rules as
                        // the left ones but are looked up by right id, so a row under the null
                        // placeholder shows empty cells here.
                        if (combinedRightAttributes.ContainsKey(rightId) && combinedRightAttributes[rightId].ContainsKey(attributeName) && attributeName == "iconurl")
                        {
                            cell.rawValue = combinedRightAttributes[rightId][attributeName];
                            cell.formattedValue = openTag + "<img src=\"" + WebUtility.HtmlEncode(combinedRightAttributes[rightId][attributeName]) + "\"></img>" + closeTag;
                            cell.sortValue = combinedRightAttributes[rightId][attributeName];
                        }
                        else if (combinedRightAttributes.ContainsKey(rightId) && combinedRightAttributes[rightId].ContainsKey(attributeName))
                        {
                            cell.rawValue = mapValue(combinedRightAttributes[rightId][attributeName]);
                            cell.formattedValue = openTag + WebUtility.HtmlEncode(this.formatValue(mapValue(combinedRightAttributes[rightId][attributeName]), this.getColumnDatatype(columnCount), this.getColumnFormatting(columnCount))) + closeTag;
                            cell.sortValue = mapValue(combinedRightAttributes[rightId][attributeName]);
                        }
                        else
                        {
                            cell.rawValue = "";
                            cell.formattedValue = "";
                            cell.sortValue = "";
                        }

                        columnCount++;
                    }

                    // Add the filled row to the result data
                    row.cells = rightCells.ToArray();
                }
            }

            // Set the collected ojects to the actual output
            resultsTable.rows = rows.ToArray();
        }

        /// <summary>
        /// Gets a chained attribute value. Basically this exploits chained joint queries: "['0001','0002','0003']#instances#subobjects#instances#symbol".
        /// </summary>
        /// <param name="objectId">The start object id.</param>
        /// <param name="relationAttributes">The relation attributes.</param>
        /// <param name="endAttribute">The value attribute.</param>
        /// <returns>The attribut value of the ending object.</returns>
        private ICollection<string> getChainedAttributeValue(string objectId, string[] relationAttributes, string endAttribute)
        {
            // An empty chain returns no values, which also ensures newIds1 has been set once the
            // loop below ends.
            if (relationAttributes == null || relationAttributes.Count() == 0)
            {
                return new List<string>();
            }

            // The start id may itself be a comma-separated list; empty entries are dropped and the
            // set removes repeats.
            HashSet<string> ids = new HashSet<string>(objectId.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            HashSet<string> newIds1 = null;

            // Related
            foreach (string relationAttribute in relationAttributes)
            {
                newIds1 = new HashSet<string>();
                // Each step queries all current ids at once with a related() attribute for one
                // relation and replaces the id set with the union of related ids; ids X with
                // relation instances returning Y,Z leave Y and Z for the next step. Only the first
                // value element of each result object is read.
                ResultSet related = context.getWebServicesClient().queryObjects("[" + String.Join(",", ids.ToArray()) + "]", "", "", "related(relation=\"" + relationAttribute + "\")", "");

                for (int childNumber = 0; related != null && related.ChildElements != null && childNumber < related.ChildElements.Length; childNumber++)
                {
                    if (related.ChildElements[childNumber].ChildElements != null && related.ChildElements[childNumber].ChildElements.Length != 0 && ((ValueElement)((ResultObject)related.ChildElements[childNumber]).ChildElements[0]).Value != "")
                    {
                        foreach (string relatedObjct in ((ValueElement)((ResultObject)related.ChildElements[childNumber]).ChildElements[0]).Value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            newIds1.Add(relatedObjct);
                        }
                    }
                }

                ids = newIds1;
            }

            // The final id set is copied to an array for the attribute query; an empty set gives
            // an empty bracket list.
            string[] newIds = new string[newIds1.Count];
            newIds1.CopyTo(newIds);

            // Attribute
            ResultSet attribute = context.getWebServicesClient().queryObjects("[" + String.Join(",", newIds) + "]", "", "", endAttribute, "");

            // The end attribute is read from the first value element of each reached object and
            // empty values are skipped, so the result holds one entry per object with a value, in
            // result order, with repeats kept.
            List<string> result = new List<string>();
            for (int childNumber = 0; attribute != null && attribute.ChildElements != null && childNumber < attribute.ChildElements.Length; childNumber++)
            {
                if (attribute.ChildElements[childNumber].ChildElements != null && attribute.ChildElements[childNumber].ChildElements.Length != 0 && ((ValueElement)((ResultObject)attribute.ChildElements[childNumber]).ChildElements[0]).Value != "")
                {
                    string value = ((ValueElement)((ResultObject)attribute.ChildElements[childNumber]).ChildElements[0]).Value;

                    if (value != null && value != "")
                    {
                        result.Add(value);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the attributes used in the current query.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="physicalLevel">The physical level.</param>
        /// <param name="logicalLevel">The logical level.</param>
        /// <returns>The query attribute list.</returns>
        private List<string> getQueryAttributes(int path, int physicalLevel, int logicalLevel)
        {
            // Every alias built here (left_, right_, attribute_, rowcombiningattribute) is a name
            // processLevel tests when reading the results, so the two methods must change
            // together.
            List<string> queryAttributes = new List<string>();

            // Left attributes
            string[] relations = configuration.connections[path][physicalLevel].connectionToPrevious == null ? new string[] { } : configuration.connections[path][physicalLevel].connectionToPrevious;

            foreach (string relationAttribute in relations)
            {
                // Each previous relation R becomes related(relation="R", as="left_R"), which
                // returns the ids linked by R as one comma-separated value.
                queryAttributes.Add("related(relation=\"" + relationAttribute + "\", as=\"left_" + relationAttribute + "\")");
            }

            // Right attributes
            relations = configuration.connections[path][physicalLevel].connectionToNext;

            for (int rightRelationNumber = 0; relations != null && rightRelationNumber < relations.Length; rightRelationNumber++)
            {
                // Next relations use the right_ prefix in the same way.
                queryAttributes.Add("related(relation=\"" + relations[rightRelationNumber] + "\", as=\"right_" + relations[rightRelationNumber] + "\")");
            }

            int attibuteLevel = logicalLevel;

            // Comparison between last physical and last logical connection
            if (configuration.connections[0].Length <= attibuteLevel)
            {
                // A logical level beyond the first path's node count is clamped to its last node,
                // matching the clamp processLevel uses for chained attributes.
                attibuteLevel = configuration.connections[0].Length - 1;
            }

            // Custom Attributes
            string[] attributes = configuration.connections[0][attibuteLevel].attributes == null ? new string[] { } : configuration.connections[0][attibuteLevel].attributes;

            foreach (string customAttribute in attributes)
            {
                // Chained attributes are skipped here and resolved per element by
                // getChainedAttributeValue.
                if (customAttribute.IndexOf(CHAINED_ATTRIBUTE_SEPARATOR) == -1)
                {
                    string attribute = "";

                    if (customAttribute.IndexOf("(") > -1)
                    {
                        // An attribute with arguments has its last character, taken as the closing
                        // parenthesis, dropped and the alias added as an extra argument:
                        // owner(kind="x") becomes owner(kind="x", as="attribute_ownerkindx"), the
                        // alias having parentheses, quotes and equals signs removed.
                        attribute = customAttribute.Substring(0, customAttribute.Length - 1) + ", as=\"attribute_" + this.removeNonValidNameCharacters(customAttribute) + "\")";
                    }
                    else
                    {
                        // A bare attribute gets the alias as its only argument: symbol becomes
                        // symbol(as="attribute_symbol").
                        attribute = customAttribute + "(as=\"attribute_" + this.removeNonValidNameCharacters(customAttribute) + "\")";
                    }

                    queryAttributes.Add(attribute);
                }
            }

            // rowcombiningattribute
            if (physicalLevel == 0 || configuration.connections[path].Length - 1 == physicalLevel)
            {
                // Only end levels request the row-combining attribute, defaulting to symbol, since
                // the table reads it only for a row's left and right ids.
                string rowCombiningAttribute = configuration.rowCombiningAttribute != null ? configuration.rowCombiningAttribute : "symbol";
                queryAttributes.Add(rowCombiningAttribute + "(as=\"rowcombiningattribute\")");
            }

            return queryAttributes;
        }

        /// <summary>
        /// Gets the filter used in the query.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="physicalLevel">The physical level.</param>
        /// <returns>The filter.</returns>
        private string getFilter(int path, int physicalLevel)
        {
            string filter = "";

            // Filter
            if (configuration.connections[path][physicalLevel].elementTypes != null && configuration.connections[path][physicalLevel].elementTypes[0] != "*")
            {
                // Element types become an OR of typename tests and a custom filter is ANDed with
                // them in parentheses: types A and B with filter F give (typename="A" OR
                // typename="B") AND (F). A first type of * drops the type test, leaving only the
                // custom filter, and with neither the filter is an empty string.
                filter = "typename=\"" + String.Join("\" OR typename=\"", configuration.connections[path][physicalLevel].elementTypes) + "\"";

                if (configuration.connections[path][physicalLevel].filter != null && configuration.connections[path][physicalLevel].filter != "")
                {
                    filter = "(" + filter + ") AND (" + configuration.connections[path][physicalLevel].filter + ")";
                }
            }
            else
            {
                if (configuration.connections[path][physicalLevel].filter != null && configuration.connections[path][physicalLevel].filter != "")
                {
                    filter = configuration.connections[path][physicalLevel].filter;
                }
            }

            return filter;
        }

        /// <summary>  
        /// Gets the attributes used for the actual data output. <returns>The connection attributes.</returns>
        /// </summary>
        private List<string> getConnectionAttributes()
        {
            // Lists the first path's connection column keys in node order: a node's leftRelation
            // then rightRelation key when enabled, then its attribute keys on intermediate nodes
            // only. Node 1 with attribute owner and both flags set gives level1_leftRelation,
            // level1_rightRelation, level1_owner.
            List<string> result = new List<string>();

            int index = 0;

            foreach (ImpactAnalysisNode node in configuration.connections[0])
            {
                if (node.connectionToPreviousAsAttribute) { result.Add("level" + index + "_leftRelation"); }
                if (node.connectionToNextAsAttribute) { result.Add("level" + index + "_rightRelation"); }

                // Attributes
                if (index != 0 && index != configuration.connections[0].Length - 1)
                {
                    foreach (string attribute in node.attributes ?? new string[] { })
                    {
                        // Invalid name characters are stripped so the key matches the name
                        // processLevel stored, such as level1_ownerkindx for owner(kind="x").
                        result.Add("level" + index + "_" + this.removeNonValidNameCharacters(attribute));
                    }
                }

                index++;
            }

            return result;
        }

        private List<string> getConnectionAttributeLabels()
        {
            // Produces header labels in the same order as getConnectionAttributes, so header and
            // data columns line up only while both walks agree and each intermediate node has one
            // label per attribute.
            List<string> result = new List<string>();

            int index = 0;

            foreach (ImpactAnalysisNode node in configuration.connections[0])
            {
                if (node.connectionToPreviousAsAttribute)
                {
                    if (node.connectionToPreviousAttributeLabel != null)
                    {
                        result.Add(node.connectionToPreviousAttributeLabel);
                    }
                    else
                    {
                        // Relation columns without a configured label fall back to the fixed text
                        // Relation name.
                        result.Add("Relation name");
                    }
                }

                if (node.connectionToNextAsAttribute)
                {
                    if (node.connectionToNextAttributeLabel != null)
                    {
                        result.Add(node.connectionToNextAttributeLabel);
                    }
                    else
                    {
                        result.Add("Relation name");
                    }
                }

                // Attributes
                if (index != 0 && index != configuration.connections[0].Length - 1)
                {
                    foreach (string attributeLabel in node.attributeLabels ?? new string[] { })
                    {
                        result.Add(attributeLabel);
                    }
                }

                index++;
            }

            return result;
        }

        /// <summary>
        /// Formats a values by a given format.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <param name="columnFormat">The column format.</param>
        /// <param name="formatting">The formatting.</param>
        /// <returns>The formatted value.</returns>
        private List<string> formatValues(List<string> values, string columnFormat, string formatting)
        {
            // Formats each value independently with the same column settings; it throws on the
            // first value formatValue cannot parse.
            List<string> result = new List<string>();

            for (int index = 0; index < values.Count; index++)
            {
                result.Add(this.formatValue(values[index], columnFormat, formatting));
            }

            return result;
        }

        /// <summary>
        /// Formats a value by a given format.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="columnFormat">The column format.</param>
        /// <param name="formatting">The formatting.</param>
        /// <returns>The formatted value.</returns>
        private string formatValue(string value, string columnFormat, string formatting)
        {
            // Null or empty input gives an empty string before any parsing, so missing values
            // never reach the parsers.
            if (value == null || value == "")
            {
                return "";
            }

            // Format the data by the given formatting data type
            if (columnFormat == "datetime")
            {
                // A datetime value must match the exact pattern with milliseconds and a UTC
                // offset, or ParseExact throws FormatException; the parsed value is then written
                // with the column's format string, or the general pattern when that is null.
                DateTime date = DateTime.ParseExact(value, "yyyy-MM-ddTHH:mm:ss.fffzzz", System.Globalization.CultureInfo.InvariantCulture);

                return date.ToString(formatting);
            }
            else if (columnFormat == "date")
            {
                // A date column keeps only the first ten characters, the year-month-day part, so
                // full timestamps are accepted; shorter input makes Substring throw.
                value = value.Substring(0, 10);

                return DateTime.ParseExact(value, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture).ToString(formatting);
            }
            else if (columnFormat == "numeric")
            {
                // Processes as a double
                return double.Parse(value, System.Globalization.CultureInfo.InvariantCulture).ToString(formatting);
            }

            // Numeric values above are parsed with the invariant culture, so a dot is the decimal
            // mark, but written in the current culture; any other datatype, including the default
            // string, returns the value unchanged here.
            return value;
        }

        /// <summary>
        /// Maps all the values from a collection.
        /// </summary>
        /// <param name="input">The input data.</param>
        /// <returns>The mapped values.</returns>
        private List<string> mapValues(List<string> input)
        {
            // Without configured mappings the input list itself is returned, not a copy, so
            // callers that change the result change their own list.
            if (configuration.mappings == null)
            {
                return input;
            }

            List<string> temp = new List<string>();

            foreach (string value in input)
            {
                temp.Add(this.mapValue(value));
            }

            return temp;
        }

        /// <summary>
        /// Maps a single value. Returns the value 'as is' if there no mapping exists for the value, otherwise returns the mapped value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The mapped value.</returns>
        private string mapValue(string value)
        {
            if (configuration.mappings == null)
            {
                return value;
            }

            // Lookup uses the dictionary built in the constructor; a value with no entry is
            // returned unchanged, so mappings only rename the values they list.
            if (!this.mappings.ContainsKey(value))
            {
                return value;
            }

            return this.mappings[value];
        }

        /// <summary>
        /// Remove empties from the collection.
        /// </summary>
        /// <param name="input">The collection data.</param>
        /// <returns>The collection with no empty values.</returns>
        private ICollection<string> removeEmpties(ICollection<string> input)
        {
            while (input.Remove(""))
            {
            }

            return input;
        }

        /// <summary>
        /// Escapes a value for use inside a quoted JavaScript string literal.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The escaped value.</returns>
        private static string encodeJavaScriptString(string value)
        {
            StringBuilder builder = new StringBuilder();

            // A null value encodes as an empty string.
            foreach (char c in value ?? "")
            {
                if (c < ' ' || c == '\\' || c == '\'' || c == '"' || c == '<' || c == '>' || c == '&' || c == '\u2028' || c == '\u2029')
                {
                    builder.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                }
                else
                {
                    builder.Append(c);
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Removes restricted characters from a string.
        /// </summary>
        /// <param name="input">The input string.</param>
        /// <returns>The string with the restricted characters removed.</returns>
        private string removeNonValidNameCharacters(string input)
        {
            // Each listed character is removed everywhere rather than replaced, so owner(kind="x")
            // becomes ownerkindx; different attributes can therefore produce the same name.
            foreach (string nonValidCharacter in NON_VALID_NAME_CHARACTERS)
            {
                input = input.Replace(nonValidCharacter, "");
            }

            return input;
        }

        /// <summary>
        /// Gets the separator to use on a data column.
        /// </summary>
        /// <param name="columnNumber">The column number.</param>
        /// <returns>The separator.</returns>
        private string getSeparator(int columnNumber)
        {
            // Separators are indexed by column; a negative index, a missing array or an index past
            // its end falls back to the comma-and-space default, so separators "; " and " | " give
            // " | " for column 1 and ", " for column 2.
            if (columnNumber < 0 || configuration.separator == null || configuration.separator.Length <= columnNumber)
            {
                return DEFAULT_SEPARATOR;
            }

            return configuration.separator[columnNumber];
        }

        /// <summary>
        /// Gets the column datatype.
        /// </summary>
        /// <param name="columnNumber">The column number.</param>
        /// <returns>The column datatype.</returns>
        private string getColumnDatatype(int columnNumber)
        {
            // Each columnFormats entry is a small array whose first item is the datatype and
            // second the format string; an entry of numeric and F2 gives numeric here. Missing or
            // empty entries default to string, which formatValue passes through unchanged.
            if (columnNumber < 0 || configuration.columnFormats == null || configuration.columnFormats.Length <= columnNumber || configuration.columnFormats[columnNumber] == null || configuration.columnFormats[columnNumber].Length == 0)
            {
                return DEFAULT_COLUMN_DATATYPE;
            }

            return configuration.columnFormats[columnNumber][0];
        }

        /// <summary>
        /// Gets the column formatting.
        /// </summary>
        /// <param name="columnNumber">The column number.</param>
        /// <returns>The column formatting.</returns>
        private string getColumnFormatting(int columnNumber)
        {
            // The format string is the second item; entries with fewer than two items give null,
            // which the ToString calls in formatValue treat as their default format.
            if (columnNumber < 0 || configuration.columnFormats == null || configuration.columnFormats.Length <= columnNumber || configuration.columnFormats[columnNumber] == null || configuration.columnFormats[columnNumber].Length < 2)
            {
                return null;
            }

            return configuration.columnFormats[columnNumber][1];
        }
    }
}
