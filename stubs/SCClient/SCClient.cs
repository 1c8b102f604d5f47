// Stand-in for the SCClient COM type library (the Metrics desktop client's automation interfaces): only the
// members 019's MetricsClient calls. The client itself is a desktop program and is not rebuilt; the object is
// created from its CLSID at run time, so without it the COM activation fails.
namespace SCClient
{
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
}
