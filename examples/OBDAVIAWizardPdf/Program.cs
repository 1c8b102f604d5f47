// Host side of part 016, as the mail-merge add-in does it after a merged PDF is written:
// it takes the wizard through its COM interface and has it protect the PDF in place.
using System;
using System.IO;
using OBDAVIAWizard;
using PdfSharp.Pdf;

static class Program
{
    const string Usage = "usage: OBDAVIAWizardPdf.exe <file.pdf> <user password> <owner password> [permissions, e.g. \"Print, FormsFill\"]";

    static int Main(string[] args)
    {
        if (args.Length < 3)
        {
            Console.Error.WriteLine(Usage);
            return 2;
        }
        var perms = OBDAVIAPdfPermissionFlags.None;
        try
        {
            if (args.Length > 3)
                perms = (OBDAVIAPdfPermissionFlags)Enum.Parse(typeof(OBDAVIAPdfPermissionFlags), args[3]);
        }
        catch (ArgumentException e)
        {
            Console.Error.WriteLine(e.Message);
            Console.Error.WriteLine(Usage);
            return 2;
        }
        var path = args[0];
        if (!File.Exists(path))
        {
            // The add-in hands over the PDF the merge produced; without one, a one-page PDF stands in.
            var doc = new PdfDocument();
            doc.AddPage();
            doc.Save(path);
        }
        IMMTWizard wizard = new MailMergeWizard();
        wizard.AddPasswordsToPdf(path, args[1], args[2], perms);
        Console.WriteLine("{0}: protected with a password, permissions: {1}", path, args.Length > 3 ? args[3] : "none");
        return 0;
    }
}
