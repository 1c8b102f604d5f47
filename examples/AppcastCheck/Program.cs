// Example caller of QualeVex.Deployment: reads an update feed, says whether it updates the
// installed version and checks the feed's signature against the publisher's public key.
using System;
using System.IO;
using System.IO.Abstractions;
using System.Security.Cryptography;
using QualeVex.Deployment.Models;
using QualeVex.Security.Cryptography;

internal static class Program
{
    private static int Main(string[] args)
    {
        if (args.Length != 3)
        {
            Console.Error.WriteLine("usage: AppcastCheck <feed.xml> <installed-version> <public-key.xml>");
            return 2;
        }

        Appcast appcast;
        bool isUpdate, isSigned;
        try
        {
            appcast = Appcast.FromFile(new FileSystem(), args[0]);
            var key = RSA.Create();
            key.FromXmlString(File.ReadAllText(args[2]));
            isUpdate = appcast.IsUpdateOf(args[1]);
            isSigned = appcast.Verify(new XmlDsigVerifier(key));
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e.Message.Split('\n')[0]);
            return 2;
        }

        Console.WriteLine($"{appcast.Item.Title}: version {appcast.Enclosure.Version}, published {appcast.Item.PubDate:u}");
        Console.WriteLine(isSigned ? "Signature: valid" : "Signature: NOT valid");
        if (!isSigned) return 1;
        Console.WriteLine(isUpdate
            ? $"Update of {args[1]}: yes, {appcast.Enclosure.Url}"
            : $"Update of {args[1]}: no");
        return 0;
    }
}
