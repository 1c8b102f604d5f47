// Stand-in for phantomjs running 019's WebpageasimageFunctionScript.js: a page renderer is not rebuilt. It speaks
// the script's protocol: one JSON request a line on stdin ({"pageUrl", "width", "height", "zoom", "renderingDelay",
// "timeout"}), answered by "imagedata:" and a base64 PNG of width x height scaled by zoom, a blank page; "exit" ends it.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;

class Program
{
    static int Main(string[] args)
    {
        if (args.Length == 0 || !File.Exists(args[0]))
        {
            Console.Error.WriteLine("Can't open '" + (args.Length == 0 ? "" : args[0]) + "'");
            return 1;
        }
        string line;
        while ((line = Console.In.ReadLine()) != null && line.Trim() != "exit")
        {
            double zoom = number(line, "zoom", 1);
            int width = (int)Math.Round(number(line, "width", 400) * zoom);
            int height = (int)Math.Round(number(line, "height", 0) * zoom);
            Thread.Sleep((int)number(line, "renderingDelay", 0));
            using (Bitmap page = new Bitmap(Math.Max(width, 1), Math.Max(height, 1)))
            using (Graphics graphics = Graphics.FromImage(page))
            using (MemoryStream png = new MemoryStream())
            {
                graphics.Clear(Color.White);
                page.Save(png, ImageFormat.Png);
                Console.Out.WriteLine("imagedata:" + Convert.ToBase64String(png.ToArray()));
                Console.Out.Flush();
            }
        }
        return 0;
    }

    static double number(string json, string name, double defaultValue)
    {
        Match match = Regex.Match(json, "\"" + name + "\"\\s*:\\s*(-?[0-9.]+)");
        return match.Success ? double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture) : defaultValue;
    }
}
