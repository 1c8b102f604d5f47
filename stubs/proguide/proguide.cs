// Stand-in for the proguide COM type library (the Modelling desktop client's automation interfaces): only the
// members 019's ModellingClient calls. The client and its server are not rebuilt: PGApplicationClass is a plain
// in-process stand-in that keeps the server's models in memory for the life of the process (a model opens
// empty under any id it is asked for) and edits a copy of one, written back on SaveModel or CloseModel(1).
// Calls answer 0 (done) or 1 (refused). Under Windows the interop assembly's coclass carries the CLSID;
// `new PGApplication()` makes it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace proguide
{
    public enum UIMode
    {
        HideAll = 0,
        ShowAll = 1,
    }

    [ComImport, Guid("5692304C-51C7-4989-B5B7-C1C81AD42B10"), CoClass(typeof(PGApplicationClass))]
    public interface PGApplication
    {
        int ConnectToServer(string serverName, int port);
        void SetUIMode(UIMode uiMode);
        int Authenticate(string username, string password, string domain);
        int OpenServerModel(int modelId, out object model);
        int GetServerModels(out object models);
        int Quit(int save);
    }

    public interface PGModel
    {
        int CloseModel(int save);
        int CreateElement(string typeName, string elementName, string parameters, ref object targetId);
        int CreateInstance(int elementId, string parameters, ref object newItems);
        int SetProperty(int elementId, string propertyName, object value);
        int GetProperty(int elementId, string propertyName, out object value);
        int DeleteElement(int elementId, string parameters);
        int SaveModel();
    }

    [Guid("1592DB8C-3AD5-4A89-A19E-7C1968BB9CDE"), ClassInterface(ClassInterfaceType.None)]
    public class PGApplicationClass : PGApplication
    {
        /// <summary>The server's models: model id to element id to property name and value.</summary>
        internal static readonly Dictionary<int, Dictionary<int, Dictionary<string, object>>> serverModels = new Dictionary<int, Dictionary<int, Dictionary<string, object>>>();

        private bool connected;
        private bool authenticated;
        private PGModelClass openModel;

        public int ConnectToServer(string serverName, int port)
        {
            connected = port > 0;
            return connected ? 0 : 1;
        }

        public void SetUIMode(UIMode uiMode)
        {
        }

        public int Authenticate(string username, string password, string domain)
        {
            authenticated = connected && !string.IsNullOrEmpty(username);
            return authenticated ? 0 : 1;
        }

        public int OpenServerModel(int modelId, out object model)
        {
            model = null;
            if (!authenticated || modelId <= 0) return 1;
            lock (serverModels)
            {
                if (!serverModels.ContainsKey(modelId)) serverModels[modelId] = new Dictionary<int, Dictionary<string, object>>();
                openModel = new PGModelClass(modelId, serverModels[modelId]);
            }
            model = openModel;
            return 0;
        }

        /// <summary>One row of 14 columns per server model: the id in column 1, the name (its element 1's Name) in column 9.</summary>
        public int GetServerModels(out object models)
        {
            models = null;
            if (!authenticated) return 1;
            lock (serverModels)
            {
                object[,] rows = new object[serverModels.Count, 14];
                int i = 0;
                foreach (KeyValuePair<int, Dictionary<int, Dictionary<string, object>>> serverModel in serverModels)
                {
                    object name = null;
                    if (serverModel.Value.ContainsKey(1)) serverModel.Value[1].TryGetValue("Name", out name);
                    rows[i, 1] = serverModel.Key;
                    rows[i, 9] = name;
                    i++;
                }
                models = rows;
            }
            return 0;
        }

        public int Quit(int save)
        {
            int returnCode = openModel != null && openModel.isOpen ? openModel.CloseModel(save) : 0;
            openModel = null;
            connected = authenticated = false;
            return returnCode;
        }
    }

    public class PGModelClass : PGModel
    {
        private readonly int modelId;
        private Dictionary<int, Dictionary<string, object>> elements;
        internal bool isOpen = true;

        internal PGModelClass(int modelId, Dictionary<int, Dictionary<string, object>> serverElements)
        {
            this.modelId = modelId;
            elements = copy(serverElements);
        }

        private static Dictionary<int, Dictionary<string, object>> copy(Dictionary<int, Dictionary<string, object>> elements)
        {
            return elements.ToDictionary(e => e.Key, e => new Dictionary<string, object>(e.Value));
        }

        public int CloseModel(int save)
        {
            if (!isOpen) return 1;
            if (save == 1) SaveModel();
            isOpen = false;
            return 0;
        }

        public int CreateElement(string typeName, string elementName, string parameters, ref object targetId)
        {
            if (!isOpen || string.IsNullOrEmpty(typeName)) return 1;
            int id = elements.Count == 0 ? 1 : elements.Keys.Max() + 1;
            elements[id] = new Dictionary<string, object> { { "TypeName", typeName }, { "Name", elementName } };
            targetId = id;
            return 0;
        }

        /// <summary>Adds an instance to the element; newItems gets the new instance's id.</summary>
        public int CreateInstance(int elementId, string parameters, ref object newItems)
        {
            if (!isOpen || !elements.ContainsKey(elementId)) return 1;
            int[] instances = instancesOf(elementId);
            int instanceId = instances.Length == 0 ? 1 : instances.Max() + 1;
            elements[elementId]["Instances"] = instances.Concat(new[] { instanceId }).ToArray();
            newItems = instanceId.ToString();
            return 0;
        }

        private int[] instancesOf(int elementId)
        {
            object instances;
            return elements[elementId].TryGetValue("Instances", out instances) ? (int[])instances : new int[0];
        }

        public int SetProperty(int elementId, string propertyName, object value)
        {
            if (!isOpen || !elements.ContainsKey(elementId) || string.IsNullOrEmpty(propertyName)) return 1;
            elements[elementId][propertyName] = value;
            return 0;
        }

        public int GetProperty(int elementId, string propertyName, out object value)
        {
            value = null;
            if (!isOpen || !elements.ContainsKey(elementId) || !elements[elementId].ContainsKey(propertyName)) return 1;
            value = elements[elementId][propertyName];
            return 0;
        }

        /// <summary>Deletes the element, or with "InstanceId=n" among the ";"-separated parameters one of its instances.</summary>
        public int DeleteElement(int elementId, string parameters)
        {
            if (!isOpen || !elements.ContainsKey(elementId)) return 1;
            string instance = (parameters ?? "").Split(';').FirstOrDefault(p => p.StartsWith("InstanceId=", StringComparison.OrdinalIgnoreCase));
            if (instance == null)
            {
                elements.Remove(elementId);
                return 0;
            }
            int instanceId;
            int[] instances = instancesOf(elementId);
            if (!int.TryParse(instance.Substring("InstanceId=".Length), out instanceId) || !instances.Contains(instanceId)) return 1;
            elements[elementId]["Instances"] = instances.Where(i => i != instanceId).ToArray();
            return 0;
        }

        public int SaveModel()
        {
            if (!isOpen) return 1;
            lock (PGApplicationClass.serverModels)
            {
                PGApplicationClass.serverModels[modelId] = copy(elements);
            }
            return 0;
        }
    }
}
