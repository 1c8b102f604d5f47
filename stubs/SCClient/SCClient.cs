// Stand-in for the SCClient COM type library (the Metrics desktop client's automation interfaces): only the
// members 019's MetricsClient calls. The client itself is a desktop program and is not rebuilt: SCApplicationClass
// is a plain in-process stand-in for it that keeps the connection, sign-in and open models, and answers 0 (done)
// or 1 (refused). Under Windows the interop assembly's coclass carries the CLSID; `new SCApplication()` makes it.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SCClient
{
    [ComImport, Guid("1DAB731B-2B5A-4790-A2A9-02959EA64573"), CoClass(typeof(SCApplicationClass))]
    public interface SCApplication
    {
        int ConnectToServer(string serverName, int port);
        void SetUIMode(int uiMode);
        int Authenticate(string username, string password, string domain);
        int OpenModel(int modelId, out object model);
        int GetModels(out object models);
        void Quit();
    }

    public interface SCModel
    {
        int CloseModel();
        int RefreshDrillDown(int targetObjectId);
        int ApplyInheritanceProperties(int scorecardId, string applyParameter, int applyWholeChain);
        int Recalculate(int periodId, object date);
    }

    [Guid("7CB4E42E-4339-4185-9589-8CC0F11B0AE7"), ClassInterface(ClassInterfaceType.None)]
    public class SCApplicationClass : SCApplication
    {
        private bool connected;
        private bool authenticated;
        private readonly List<int> openedModels = new List<int>();

        public int ConnectToServer(string serverName, int port)
        {
            connected = port > 0;
            return connected ? 0 : 1;
        }

        public void SetUIMode(int uiMode)
        {
        }

        public int Authenticate(string username, string password, string domain)
        {
            authenticated = connected && !string.IsNullOrEmpty(username);
            return authenticated ? 0 : 1;
        }

        public int OpenModel(int modelId, out object model)
        {
            model = null;
            if (!authenticated || modelId <= 0) return 1;
            if (!openedModels.Contains(modelId)) openedModels.Add(modelId);
            model = new SCModelClass();
            return 0;
        }

        /// <summary>One row per model opened in this session: its id and nothing else is known here.</summary>
        public int GetModels(out object models)
        {
            object[,] rows = new object[openedModels.Count, 2];
            for (int i = 0; i < openedModels.Count; i++) rows[i, 0] = openedModels[i];
            models = rows;
            return authenticated ? 0 : 1;
        }

        public void Quit()
        {
            connected = authenticated = false;
        }
    }

    public class SCModelClass : SCModel
    {
        private bool open = true;

        public int CloseModel()
        {
            bool wasOpen = open;
            open = false;
            return wasOpen ? 0 : 1;
        }

        public int RefreshDrillDown(int targetObjectId)
        {
            return open && targetObjectId >= 0 ? 0 : 1;
        }

        public int ApplyInheritanceProperties(int scorecardId, string applyParameter, int applyWholeChain)
        {
            return open && scorecardId > 0 && !string.IsNullOrEmpty(applyParameter) ? 0 : 1;
        }

        public int Recalculate(int periodId, object date)
        {
            return open && periodId >= 0 ? 0 : 1;
        }
    }
}
