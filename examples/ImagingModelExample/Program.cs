// Example host for part 014 (GARTEBEX.Imaging.Model): does a caller's part. It builds an orthographic
// imaging model, copies it keeping only user-defined cracks, sends it through DataHelper (gzip, then
// AES with a password) and back, and prints the text a request signs, with its SHA-256 hash.
// Usage: mono ImagingModelExample.exe [password] [apiKey]
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using GARTEBEX.Imaging.Model;
using GARTEBEX.Imaging.Model.Calibration;
using GARTEBEX.Imaging.Model.Geometry;
using GARTEBEX.Imaging.Model.Utilities;
using Newtonsoft.Json;

class Sha256Hash : IHash
{
    public byte[] LastInput;

    public byte[] ComputeHash(byte[] data)
    {
        LastInput = data;
        using (var sha = SHA256.Create()) return sha.ComputeHash(data);
    }
}

static class Program
{
    static readonly JsonSerializerSettings Json = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };

    static Crack NewCrack(float width, double x0, double y0, double x1, double y1, bool userDefined, uint serial)
    {
        var start = new Point3D { X = x0, Y = y0, Z = 0 };
        var end = new Point3D { X = x1, Y = y1, Z = 0 };
        var mid = new Point3D { X = (x0 + x1) / 2, Y = (y0 + y1) / 2, Z = 0 };
        return new Crack(new Crack.Roi(20, 40, (int)x0, (int)x1, (int)y0, (int)y1), width, end, start, mid, end, start, mid)
        {
            IsUserDefined = userDefined,
            SerialNumber = serial,
            Path = new[] { new Point((int)x0, (int)y0), new Point((int)x1, (int)y1) }
        };
    }

    static void Describe(string title, OrthographicImagingModel m)
    {
        Console.WriteLine($"{title}: calibration {m.CalibrationModel.GetType().Name} {m.CalibrationModel.BasePath} [{string.Join(", ", m.CalibrationModel.FileNames)}], " +
                          $"max width {m.CrackMeasurementParameters.MaxWidth}, {m.OrthographicImages.Count} images, " +
                          $"layout {m.StitchingLayout.BlockRows}x{m.StitchingLayout.BlockColumns} inactive [{string.Join(",", m.StitchingLayout.InactiveBlocks)}]");
        foreach (var image in m.OrthographicImages)
            Console.WriteLine($"  image {image.Id} {image.FileName} r{image.Row}c{image.Column} {image.GetType().Name} " +
                              $"mask rows {image.GetMask()?.Length ?? 0}, cracks: " +
                              string.Join("; ", image.Cracks.Select(c => $"#{c.SerialNumber} {c.CrackWidthMM}mm ({c.StartPt2D.X},{c.StartPt2D.Y})-({c.EndPt2D.X},{c.EndPt2D.Y}){(c.IsUserDefined ? " user" : "")}")));
    }

    static int Main(string[] args)
    {
        var password = Encoding.UTF8.GetBytes(args.Length > 0 ? args[0] : "example password");
        var apiKey = args.Length > 1 ? args[1] : "example-api-key";

        var model = new OrthographicImagingModel
        {
            CalibrationModel = new CustomCalibration("/data/calibration", new List<string> { "intrinsics.xml", "distortion.xml" }),
            CrackMeasurementParameters = new CrackMeasurementParameters { DetectionSensitivity = 3, MinWidth = 0.1 },
            CrackFilteringParameters = new CrackFilteringParameters { CrackFilterFilePath = new[] { "filter.bin" }, CrackFilterThreshold = new[] { 0.75 } },
            DisconnectedImages = new[] { 2 },
            StitchingLayout = new StitchingLayout { BlockRows = 1, BlockColumns = 2, BlockWidth = 512, BlockHeight = 512, PixelWidth = 1024, PixelHeight = 512, InactiveBlocks = new[] { 1 } }
        };
        var first = new OrthographicImage { Id = 1, FileName = "wall_1.png", WidthPixels = 512, HeightPixels = 512, Row = 0, Column = 0 };
        first.Cracks.Add(NewCrack(0.3f, 10, 20, 110, 60, true, 1));
        first.Cracks.Add(NewCrack(0.1f, 200, 200, 220, 260, false, 2));
        var second = new NonStitchedOrthographicImage { Id = 2, FileName = "wall_2.png", WidthPixels = 4, HeightPixels = 2, Row = 0, Column = 1,
            Mask = new[] { new[] { true, true, false, false }, new[] { true, false, false, false } } };
        second.Cracks.Add(NewCrack(0.5f, 1, 0, 3, 1, false, 3));
        model.OrthographicImages.Add(first);
        model.OrthographicImages.Add(second);
        Describe("model", model);

        var copy = new OrthographicImagingModel(model, true);
        Describe("copy with user-defined cracks only", copy);

        var json = JsonConvert.SerializeObject(copy, Json);
        var compressed = DataHelper.Compress(json);
        var encrypted = DataHelper.EncryptString(Convert.ToBase64String(compressed), password);
        if (encrypted == null)
        {
            Console.Error.WriteLine("The password must not be empty.");
            return 2;
        }
        Console.WriteLine($"json {json.Length} chars, gzip {compressed.Length} bytes, encrypted {encrypted.Length} bytes (57 salt)");

        var decrypted = DataHelper.DecryptString(encrypted, password);
        var readBack = JsonConvert.DeserializeObject<OrthographicImagingModel>(
            Encoding.UTF8.GetString(DataHelper.Decompress(Convert.FromBase64String(decrypted))), Json);
        Describe("read back", readBack);
        Console.WriteLine("read back equals copy: " + (JsonConvert.SerializeObject(readBack, Json) == json));
        Console.WriteLine("wrong password gives: \"" + DataHelper.DecryptString(encrypted, Encoding.UTF8.GetBytes("wrong")) + "\"");

        var hasher = new Sha256Hash();
        var request = new EncryptedRequest(apiKey, "measure image 1");
        request.Hash = request.CalculateHash(hasher);
        Console.WriteLine("request signs: " + Encoding.UTF8.GetString(hasher.LastInput));
        Console.WriteLine("request hash:  " + BitConverter.ToString(request.Hash).Replace("-", "").ToLowerInvariant());
        var entitlements = new SignedEntitlements(new List<string> { "crack-measurement", "stitching" });
        entitlements.Hash = entitlements.CalculateHash(hasher);
        Console.WriteLine("entitlements sign: " + Encoding.UTF8.GetString(hasher.LastInput));
        return 0;
    }
}
