// Part of the SELVANO Web Services stand-in (see Program.cs): the objects of the data file, kept and changed in
// memory, sign-in and sessions, and the object queries the project sends.
//
// Data file: <selvano portal="url"> with <login name= password= user=/> and <session id= user=/> entries and
// <object id= typename= name= .../> elements. Every XML attribute of an object is an attribute of it; a relation
// attribute holds the related ids, comma-separated. Child elements: <attribute name=>text or one XML element
// </attribute> (a structured attribute), <binary attribute= mimetype= filename=>base64</binary> and
// <graph type= mimetype=>base64</graph>.
//
// Queries: QueryObjects(query, criteria, sortBy, attributes, options).
// - query: [id1,id2,...] followed by relation steps, as [MD1].subobjects.instances; the step "currentuser" goes to
//   the signed-in user's object.
// - criteria: comparisons attr="text" (= <> < > <= >=, numbers compared as numbers) joined by AND, OR, NOT and
//   brackets; empty keeps every object.
// - sortBy: attribute names, comma-separated, each followed by "desc" for a descending sort.
// - attributes: comma-separated; each is a name, or name(args) with args "Relation" (take the attribute from the
//   objects reached through that relation), as="alias" (name of the returned value), related(relation="r") (the
//   ids related through r) and any other k="v", which keeps the children <k id="v"> of a structured attribute.
//   value(series="s", period="p") of a measure is the value in its structured attribute "values"
//   (<values><series id=><value periodid= value=/>), of the latest period when p is not one of its periods.
//   An object that lacks an attribute returns no value for it.
// - options: comma-separated name=value pairs; FirstIndex skips that many objects (0-based), MaxCount returns at most
//   that many.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;

namespace SelvanoWebServices
{
    public class SelvanoObject
    {
        public string Id;
        public Dictionary<string, string> Attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, BinaryData> Binary = new Dictionary<string, BinaryData>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, BinaryData> Graphs = new Dictionary<string, BinaryData>(StringComparer.OrdinalIgnoreCase);
    }

    public class Store
    {
        public string portal;
        public Dictionary<string, SelvanoObject> objects = new Dictionary<string, SelvanoObject>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string[]> logins = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
        private int created;

        public static Store Load(Stream data)
        {
            var store = new Store();
            XElement root;
            using (data)
            {
                root = XElement.Load(data);
            }
            store.portal = (string)root.Attribute("portal") ?? "";
            foreach (var e in root.Elements("login"))
            {
                store.logins[(string)e.Attribute("name")] = new[] { (string)e.Attribute("password"), (string)e.Attribute("user") };
            }
            foreach (var e in root.Elements("session"))
            {
                store.sessions[(string)e.Attribute("id")] = (string)e.Attribute("user");
            }
            foreach (var e in root.Elements("object"))
            {
                var o = new SelvanoObject { Id = (string)e.Attribute("id") };
                foreach (var a in e.Attributes().Where(a => a.Name != "id"))
                {
                    o.Attributes[a.Name.LocalName] = a.Value;
                }
                foreach (var a in e.Elements("attribute"))
                {
                    o.Attributes[(string)a.Attribute("name")] = a.HasElements ? a.Elements().First().ToString(SaveOptions.DisableFormatting) : a.Value;
                }
                foreach (var b in e.Elements("binary"))
                {
                    o.Binary[(string)b.Attribute("attribute")] = new BinaryData { Content = Convert.FromBase64String(b.Value.Trim()), MimeType = (string)b.Attribute("mimetype"), FileName = (string)b.Attribute("filename") };
                }
                foreach (var g in e.Elements("graph"))
                {
                    o.Graphs[(string)g.Attribute("type")] = new BinaryData { Content = Convert.FromBase64String(g.Value.Trim()), MimeType = (string)g.Attribute("mimetype") };
                }
                store.objects[o.Id] = o;
            }
            return store;
        }

        public string authenticate(string name, string password)
        {
            string[] login;
            if (name == null || !logins.TryGetValue(name, out login) || login[0] != password)
            {
                throw new SelvanoError("Login failed. Check username and password.");
            }
            string session = Guid.NewGuid().ToString();
            sessions[session] = login[1];
            return session;
        }

        /// <summary>The user object of a session; an unknown session is refused.</summary>
        public SelvanoObject user(string session)
        {
            string user;
            if (session == null || !sessions.TryGetValue(session, out user))
            {
                throw new SelvanoError("Session \"" + session + "\" is not valid. Log in again.");
            }
            return get(user);
        }

        public SelvanoObject get(string id)
        {
            SelvanoObject o;
            if (id == null || !objects.TryGetValue(id.Trim(), out o))
            {
                throw new SelvanoError("Object \"" + id + "\" was not found.");
            }
            return o;
        }

        public static string[] ids(string list)
        {
            return (list ?? "").Split(',').Select(i => i.Trim()).Where(i => i != "").ToArray();
        }

        /// <summary>A new object in the namespace, added to the subobjects of its parents.</summary>
        public SelvanoObject create(string namespaceId, string parentIds)
        {
            var o = new SelvanoObject();
            do
            {
                o.Id = namespaceId + ".new" + (++created);
            } while (objects.ContainsKey(o.Id));
            objects[o.Id] = o;
            if (ids(parentIds).Length > 0)
            {
                o.Attributes["parentobjects"] = string.Join(",", ids(parentIds));
            }
            foreach (var parent in ids(parentIds))
            {
                var p = get(parent);
                p.Attributes["subobjects"] = string.Join(",", ids(value(p, "subobjects")).Concat(new[] { o.Id }));
            }
            return o;
        }

        public void set(SelvanoObject o, string[][] attributes)
        {
            foreach (var a in attributes ?? new string[0][])
            {
                o.Attributes[a[0]] = a.Length > 1 ? a[1] : "";
            }
        }

        /// <summary>One line of measure values: measure (id or symbol), scorecard, series, period id, value; the value
        /// is written into the measure's structured attribute "values" (&lt;values&gt;&lt;series id=&gt;&lt;value
        /// periodid= value=/&gt;).</summary>
        public void setMeasureValue(string model, string[] line)
        {
            if (line == null || line.Length < 5)
            {
                throw new SelvanoError("A measure value line needs measure, scorecard, series, period and value.");
            }
            var measure = objects.Values.FirstOrDefault(o => o.Id.Equals(line[0], StringComparison.OrdinalIgnoreCase))
                ?? objects.Values.FirstOrDefault(o => o.Id.StartsWith(model + ".", StringComparison.OrdinalIgnoreCase) && line[0].Equals(value(o, "symbol"), StringComparison.OrdinalIgnoreCase));
            if (measure == null)
            {
                throw new SelvanoError("Measure \"" + line[0] + "\" was not found in model \"" + model + "\".");
            }
            var values = value(measure, "values") == null ? new XElement("values") : XElement.Parse(value(measure, "values"));
            var series = values.Elements("series").FirstOrDefault(s => (string)s.Attribute("id") == line[2]);
            if (series == null)
            {
                values.Add(series = new XElement("series", new XAttribute("id", line[2])));
            }
            var entry = series.Elements("value").FirstOrDefault(v => (string)v.Attribute("periodid") == line[3]);
            if (entry == null)
            {
                series.Add(entry = new XElement("value", new XAttribute("periodid", line[3])));
            }
            entry.SetAttributeValue("value", line[4]);
            measure.Attributes["values"] = values.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>An attribute's value; "id" is the object's id. Null when the object lacks it.</summary>
        public string value(SelvanoObject o, string attribute)
        {
            string v;
            if (attribute.Trim().Equals("id", StringComparison.OrdinalIgnoreCase) || attribute.Trim().Equals("objectid", StringComparison.OrdinalIgnoreCase))
            {
                return o.Id;
            }
            return o.Attributes.TryGetValue(attribute.Trim(), out v) ? v : null;
        }

        private IEnumerable<SelvanoObject> related(SelvanoObject o, string relation)
        {
            return ids(value(o, relation)).Where(objects.ContainsKey).Select(i => objects[i]);
        }

        public ResultSet query(SelvanoObject user, string query, string criteria, string sortBy, string attributes, string options)
        {
            var steps = split(query ?? "", '.');
            if (steps.Count == 0 || steps[0] == "")
            {
                throw new SelvanoError("The query is empty.");
            }
            string first = steps[0].Trim();
            IEnumerable<SelvanoObject> found = ids(first.StartsWith("[") && first.EndsWith("]") ? first.Substring(1, first.Length - 2) : first).Where(objects.ContainsKey).Select(i => objects[i]);
            foreach (var step in steps.Skip(1).Select(s => s.Trim()))
            {
                found = step.Equals("currentuser", StringComparison.OrdinalIgnoreCase) ? new[] { user } : found.SelectMany(o => related(o, step)).ToList();
            }
            var result = found.Distinct().ToList();
            if (!string.IsNullOrWhiteSpace(criteria))
            {
                result = result.Where(o => new Criteria(this, o, criteria).matches()).ToList();
            }
            foreach (var key in split(sortBy ?? "", ',').Select(k => k.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)).Where(k => k.Length > 0).Reverse())
            {
                bool descending = key.Length > 1 && key[1].Equals("desc", StringComparison.OrdinalIgnoreCase);
                result = (descending ? result.OrderByDescending(o => value(o, key[0]), Comparer<string>.Create(compare)) : result.OrderBy(o => value(o, key[0]), Comparer<string>.Create(compare))).ToList();
            }
            result = result.Skip(int.Parse(option(options, "FirstIndex") ?? "0")).Take(int.Parse(option(options, "MaxCount") ?? int.MaxValue.ToString())).ToList();
            var specs = split(attributes ?? "", ',').Select(s => s.Trim()).Where(s => s != "").ToList();
            return new ResultSet
            {
                TotalResultsReturned = result.Count,
                ChildElements = result.Select(o => (GenericElement)new ResultObject { Id = o.Id, ChildElements = specs.Select(s => fetch(o, s)).Where(v => v != null).ToArray() }).ToArray()
            };
        }

        /// <summary>An option's value (options: comma-separated name=value pairs, names in any case), null when not given.</summary>
        public static string option(string options, string name)
        {
            return (options ?? "").Split(',').Select(p => p.Split('=')).Where(p => p.Length == 2 && p[0].Trim().Equals(name, StringComparison.OrdinalIgnoreCase)).Select(p => p[1].Trim()).FirstOrDefault();
        }

        // One requested attribute of an object, or null when the object has no value for it.
        private GenericElement fetch(SelvanoObject o, string spec)
        {
            int open = spec.IndexOf('(');
            string name = (open < 0 ? spec : spec.Substring(0, open)).Trim();
            var named = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var positional = new List<string>();
            if (open >= 0)
            {
                foreach (var arg in split(spec.Substring(open + 1, spec.LastIndexOf(')') - open - 1), ',').Select(a => a.Trim()).Where(a => a != ""))
                {
                    int eq = arg.IndexOf('=');
                    if (eq > 0 && !arg.StartsWith("\""))
                    {
                        named[arg.Substring(0, eq).Trim()] = unquote(arg.Substring(eq + 1));
                    }
                    else
                    {
                        positional.Add(unquote(arg));
                    }
                }
            }
            string v;
            if (name.Equals("related", StringComparison.OrdinalIgnoreCase))
            {
                v = named.ContainsKey("relation") ? value(o, named["relation"]) : null;
            }
            else if (name.Equals("value", StringComparison.OrdinalIgnoreCase) && value(o, "values") != null)
            {
                // A measure's value: of the series given (or the first), in the period given (or the latest).
                var series = XElement.Parse(value(o, "values")).Elements("series").FirstOrDefault(s => !named.ContainsKey("series") || (string)s.Attribute("id") == named["series"]);
                var entries = series == null ? new List<XElement>() : series.Elements("value").ToList();
                var entry = entries.FirstOrDefault(e => named.ContainsKey("period") && (string)e.Attribute("periodid") == named["period"]) ?? entries.LastOrDefault();
                v = entry == null ? null : (string)entry.Attribute("value");
                named.Remove("series");
                named.Remove("period");
            }
            else
            {
                var from = positional.Count > 0 ? related(o, positional[0]) : new[] { o };
                var values = from.Select(f => value(f, name)).Where(x => x != null).ToList();
                v = values.Count == 0 ? null : string.Join(",", values);
            }
            if (v == null)
            {
                return null;
            }
            var element = new ValueElement { Name = named.ContainsKey("as") ? named["as"] : name, Value = v, ValueType = type(v) };
            if (v.StartsWith("<"))
            {
                element.ValueType = "xml";
                IEnumerable<XElement> children = XElement.Parse(v).Elements();
                foreach (var filter in named.Where(n => !n.Key.Equals("as", StringComparison.OrdinalIgnoreCase)))
                {
                    children = children.Where(c => c.Name.LocalName != filter.Key || (string)c.Attribute("id") == filter.Value).ToList();
                }
                element.ChildElements = children.Select(toElement).ToArray();
            }
            return element;
        }

        private static GenericElement toElement(XElement x)
        {
            return new Element
            {
                Name = x.Name.LocalName,
                Value = x.HasElements ? null : x.Value,
                Attributes = x.Attributes().Select(a => new ValueElement { Name = a.Name.LocalName, Value = a.Value, ValueType = type(a.Value) }).ToArray(),
                ChildElements = x.Elements().Select(toElement).ToArray()
            };
        }

        private static string type(string v)
        {
            double d;
            DateTime t;
            if (double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                return "double";
            }
            return v.Length >= 10 && v[4] == '-' && DateTime.TryParseExact(v, new[] { "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ssK", "yyyy-MM-ddTHH:mm:ss.fffK" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out t) ? "datetime" : "string";
        }

        /// <summary>Numbers compare as numbers, other text ordinally ignoring case; a missing value sorts first.</summary>
        public static int compare(string a, string b)
        {
            double x, y;
            if (a == null || b == null)
            {
                return a == null ? (b == null ? 0 : -1) : 1;
            }
            if (double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out x) && double.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out y))
            {
                return x.CompareTo(y);
            }
            return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
        }

        private static string unquote(string s)
        {
            s = s.Trim();
            return s.Length >= 2 && s.StartsWith("\"") && s.EndsWith("\"") ? s.Substring(1, s.Length - 2) : s;
        }

        // Splits at the separator where it stands outside quotes, brackets and parentheses.
        private static List<string> split(string s, char separator)
        {
            var parts = new List<string>();
            var part = new StringBuilder();
            int depth = 0;
            bool quoted = false;
            foreach (char c in s)
            {
                if (c == '"') quoted = !quoted;
                else if (!quoted && (c == '(' || c == '[')) depth++;
                else if (!quoted && (c == ')' || c == ']')) depth--;
                if (c == separator && depth == 0 && !quoted)
                {
                    parts.Add(part.ToString());
                    part.Clear();
                }
                else
                {
                    part.Append(c);
                }
            }
            parts.Add(part.ToString());
            return parts;
        }
    }

    /// <summary>Evaluates a criteria text on one object (see the top of this file).</summary>
    internal class Criteria
    {
        private readonly Store store;
        private readonly SelvanoObject o;
        private readonly List<string> tokens = new List<string>();
        private int at;

        public Criteria(Store store, SelvanoObject o, string text)
        {
            this.store = store;
            this.o = o;
            for (int i = 0; i < text.Length;)
            {
                char c = text[i];
                int start = i;
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '"')
                {
                    i = text.IndexOf('"', i + 1);
                    if (i < 0) throw new SelvanoError("Unclosed quote in criteria \"" + text + "\".");
                    i++;
                }
                else if ("<>!=".IndexOf(c) >= 0)
                {
                    while (i < text.Length && "<>!=".IndexOf(text[i]) >= 0) i++;
                }
                else if (c == '(' || c == ')') i++;
                else
                {
                    while (i < text.Length && !char.IsWhiteSpace(text[i]) && "<>!=()\"".IndexOf(text[i]) < 0) i++;
                }
                tokens.Add(text.Substring(start, i - start));
            }
        }

        public bool matches()
        {
            bool result = or();
            if (at != tokens.Count) throw new SelvanoError("Unexpected \"" + tokens[at] + "\" in criteria.");
            return result;
        }

        private string next()
        {
            if (at >= tokens.Count) throw new SelvanoError("The criteria ends too early.");
            return tokens[at++];
        }

        private bool peek(string word)
        {
            return at < tokens.Count && tokens[at].Equals(word, StringComparison.OrdinalIgnoreCase);
        }

        private bool or()
        {
            bool result = and();
            while (peek("or")) { at++; result = and() | result; }
            return result;
        }

        private bool and()
        {
            bool result = unary();
            while (peek("and")) { at++; result = unary() & result; }
            return result;
        }

        private bool unary()
        {
            if (peek("not")) { at++; return !unary(); }
            if (peek("("))
            {
                at++;
                bool result = or();
                if (next() != ")") throw new SelvanoError("Missing \")\" in criteria.");
                return result;
            }
            string attribute = next(), op = next(), literal = next();
            string v = store.value(o, attribute);
            if (literal.StartsWith("\"")) literal = literal.Substring(1, literal.Length - 2);
            int c = Store.compare(v ?? "", literal);
            switch (op)
            {
                case "=": return c == 0;
                case "<>": case "!=": return c != 0;
                case "<": return c < 0;
                case ">": return c > 0;
                case "<=": return c <= 0;
                case ">=": return c >= 0;
                default: throw new SelvanoError("Unknown operator \"" + op + "\" in criteria.");
            }
        }
    }
}
