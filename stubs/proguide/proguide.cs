// Stand-in for the proguide COM type library (the Modelling desktop client's automation interfaces): only the
// members 019's ModellingClient calls. The client itself is a desktop program and is not rebuilt; the object is
// created from its CLSID at run time, so without it the COM activation fails.
namespace proguide
{
    public enum UIMode
    {
        HideAll = 0,
        ShowAll = 1,
    }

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
}
