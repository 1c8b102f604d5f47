using System.Net.Sockets;

internal class ClientConnection
{
    /// <summary>
    /// Static, so host, port and timeout are shared by every ClientConnection.
    /// </summary>
    private static string serverHost;
    private static int serverPort;
    private static int receiveTimeout;
    private Socket socket;
    public string Response;
}
