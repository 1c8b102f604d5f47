/*
 * Static settings for server host, API version, language and a private config path, none given
 * values here.
 */
using System.Windows.Forms;
using System.Resources;
using WCommLib;

internal class ConfigKeys
{
    public static string ServerHost;
    public static string ApiVersion;
    public static string DefaultLanguage;
    private static string configPath;
}
