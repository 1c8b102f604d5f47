// Example caller of QualeVex.Dss.Services: signs files through XAdESService (a detached XAdES signature over
// their digests) or ASiCWithXAdESService (--asic, an ASiC-E container), writes the signature beside the first
// file, validates it back through the same service and prints the report, with the progress steps as they pass.
// --validate validates a signature written before against the files as they are now.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Google.Protobuf;
using Grpc.Core;
using QualeVex.Dss.Services;
using QualeVex.Dss.V1;

internal static class Program
{
    private static async Task<int> Main(string[] args)
    {
        var asic = args.Contains("--asic");
        var rest = args.Where(a => a != "--asic").ToList();
        var validateOnly = rest.Count > 1 && rest[1] == "--validate";
        if (rest.Count < (validateOnly ? 3 : 4) || (asic && rest.Count > 4))
        {
            Console.Error.WriteLine("usage: DssSign <host:port> <certificate.pfx> <password> <file>... [--asic]");
            Console.Error.WriteLine("       DssSign <host:port> --validate <signature> [<signed file>...] [--asic]");
            Console.Error.WriteLine("(--asic: one file, in an ASiC-E container)");
            return 2;
        }

        var channel = new Channel(rest[0], ChannelCredentials.Insecure);
        var client = new SignatureService.SignatureServiceClient(channel);
        var progress = new PrintedProgress();
        var files = rest.Skip(3).ToList();
        try
        {
            DssDocument signature;
            if (validateOnly)
                signature = DssDocument.FromFile(rest[2]);
            else
            {
                var certificate = new X509Certificate2(File.ReadAllBytes(rest[1]), rest[2], X509KeyStorageFlags.Exportable);
                Console.WriteLine("Signing:");
                signature = asic
                    ? await new ASiCWithXAdESService(client).SignDocumentAsync(DssDocument.FromFile(files[0]), certificate, progress: progress)
                    : await new XAdESService(client).SignDocumentsAsync(Digests(files), certificate, progress: progress);
                var path = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(files[0])), signature.Name);
                File.WriteAllBytes(path, signature.Content);
                Console.WriteLine($"Signature written to {path}");
            }

            Console.WriteLine("Validating:");
            var reports = asic
                ? await new ASiCWithXAdESService(client).ValidateSignatureAsync(signature, progress: progress)
                : await new XAdESService(client).ValidateSignatureAsync(new XAdESSignatureHolder
                {
                    Signature = new Document { Name = signature.Name, Content = ByteString.CopyFrom(signature.Content) },
                    Documents = { Digests(files).Documents }
                }, progress: progress);
            var signatures = reports.SelectMany(r => r.Signatures).ToList();
            foreach (var report in reports)
            {
                Console.WriteLine($"Validation report of {report.DocumentName}{(report.ContainerType == null ? "" : " (" + report.ContainerType + ")")}");
                foreach (var s in report.Signatures)
                {
                    Console.WriteLine($"  Signature {s.Id} ({s.SignatureFormat}) in {s.Filename}");
                    Console.WriteLine($"    Indication:   {s.Indication} / {s.SubIndication}");
                    Console.WriteLine($"    Signing time: {s.SigningDate} {s.SigningTime}");
                    Console.WriteLine($"    Signed by:    {s.SignedBy}");
                    foreach (var scope in s.SignatureScopes)
                        Console.WriteLine($"    Scope:        {scope.Name} ({scope.Scope})");
                }
            }
            if (signatures.Count == 0) Console.WriteLine($"No signature found in {signature.Name}.");
            return signatures.Count > 0 && signatures.All(s => s.Indication == "TOTAL_PASSED") ? 0 : 1;
        }
        catch (Exception e) when (e is IOException || e is CryptographicException || e is DssServiceException || e is RpcException)
        {
            Console.Error.WriteLine("DssSign: " + ((e as RpcException)?.Status.Detail ?? e.Message));
            return 1;
        }
        finally
        {
            await channel.ShutdownAsync();
        }
    }

    // The files' SHA-256 digests under their names, as the signature refers to them.
    private static DigestDocumentsHolder Digests(System.Collections.Generic.IEnumerable<string> files)
    {
        using (var sha256 = SHA256.Create())
            return new DigestDocumentsHolder
            {
                Documents =
                {
                    files.Select(f => new DigestDocument
                    {
                        Name = Path.GetFileName(f),
                        DigestAlgorithm = "http://www.w3.org/2001/04/xmlenc#sha256",
                        DigestValue = ByteString.CopyFrom(sha256.ComputeHash(File.ReadAllBytes(f)))
                    })
                }
            };
    }

    private sealed class PrintedProgress : ICreateSignatureProgress, IValidateSignatureProgress
    {
        public void Report(CreateSignatureRequest value) => Console.WriteLine("  -> " + value.State);
        public void Report(CreateSignatureResponse value) => Console.WriteLine("  <- " + value.State);
        public void Report(ValidateSignatureRequest value) => Console.WriteLine("  -> " + value.State);
        public void Report(ValidateSignatureResponse value) => Console.WriteLine("  <- " + value.State);
    }
}
