using System.Runtime.InteropServices;
using System.Text;

internal class IniFileNative
{
    /// <summary>
    /// GetPrivateProfileString cuts longer values to fit this many characters, including the
    /// terminating null.
    /// </summary>
    private const int BufferSize = 1024;

    /// <summary>
    /// A null value deletes the key, and a null key deletes the whole section.
    /// </summary>
    [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
    private static extern long WritePrivateProfileString(string section, string key, string value, string filePath);

    [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
    private static extern long GetPrivateProfileString(string section, string key, string defaultValue, StringBuilder result, int size, string filePath);
}
