using System;
using System.Collections.Generic;
using System.Net.Sockets;

internal class AppConfig
{
    private static string fileName;
}

public class Clock
{
    public static DateTime StartTime;
    /// <summary>
    /// A System.Timers.Timer raises Elapsed on a thread-pool thread unless SynchronizingObject is
    /// set, so its handlers cannot touch controls directly.
    /// </summary>
    public static System.Timers.Timer Timer;
}

internal class Cache
{
    private static ProfileData profile;
    private static List<CatalogItem> catalogItems;
    private static List<PaperInfo> papers;
}

internal class PaperCache
{
    /// <summary>
    /// Null until a dictionary is created, and keyed by int.
    /// </summary>
    public static Dictionary<int, ServerInfo> Papers;
}

internal class NetworkClient
{
    /// <summary>
    /// host, port and timeout are static and shared by every NetworkClient, while each instance has
    /// its own socket and Token.
    /// </summary>
    private static string host;
    private static int port;
    private static int timeout;
    private Socket socket;
    public string Token;
}

internal class Paths
{
    public static string Root;
    public static string Data;
    public static string Output;
    private static string config;
}

internal class ResourceNames
{
    private static string[] images;
    private static string[] icons;
    private static string[] sounds;
    private static string[] pages;
}
