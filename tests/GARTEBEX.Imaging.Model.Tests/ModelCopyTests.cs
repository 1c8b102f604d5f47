using System.Collections.Generic;
using System.Linq;
using GARTEBEX.Imaging.Model;
using GARTEBEX.Imaging.Model.Calibration;
using GARTEBEX.Imaging.Model.Geometry;
using Xunit;

namespace GARTEBEX.Imaging.Model.Tests
{
    public class ModelCopyTests
    {
        static Crack NewCrack(bool userDefined, uint serial)
        {
            var start = new Point3D { X = 1.5, Y = 2.5, Z = 3 };
            var end = new Point3D { X = 10.25, Y = 20.75, Z = 4 };
            return new Crack(new Crack.Roi(5, 6, 1, 2, 3, 4), 0.4f, end, start, start, end, start, start)
            {
                IsUserDefined = userDefined,
                SerialNumber = serial,
                Path = new[] { new Point(1, 2), new Point(10, 20) }
            };
        }

        static OrthographicImagingModel NewModel()
        {
            var model = new OrthographicImagingModel
            {
                CalibrationModel = new CustomCalibration("/cal", new List<string> { "a.xml" }),
                CrackMeasurementParameters = new CrackMeasurementParameters { MaxWidth = 3.5 },
                CrackFilteringParameters = new CrackFilteringParameters { CrackFilterThreshold = new[] { 0.5 } },
                DisconnectedImages = new[] { 7 },
                StitchingLayout = new StitchingLayout { BlockRows = 2, InactiveBlocks = new[] { 1 } }
            };
            var plain = new OrthographicImage { Id = 1, Row = 3, FileName = "1.png" };
            plain.Cracks.Add(NewCrack(true, 11));
            plain.Cracks.Add(NewCrack(false, 12));
            var masked = new NonStitchedOrthographicImage { Id = 2, Mask = new[] { new[] { true, false } } };
            masked.Cracks.Add(NewCrack(false, 21));
            model.OrthographicImages.Add(plain);
            model.OrthographicImages.Add(masked);
            return model;
        }

        [Fact]
        public void CopyKeepsOnlyUserDefinedCracksAndSharesNothing()
        {
            var model = NewModel();
            var copy = new OrthographicImagingModel(model, true);

            Assert.Equal(new uint[] { 1, 2 }, copy.OrthographicImages.Select(i => i.Id));
            Assert.Equal(3, copy.OrthographicImages[0].Row);
            var crack = Assert.Single(copy.OrthographicImages[0].Cracks);
            Assert.Equal(11u, crack.SerialNumber);
            Assert.Equal(10.25, crack.EndPt.X);
            Assert.Equal(new Pointf(1.5f, 2.5f), crack.StartPt2D);
            Assert.Equal(5, crack.RoiValue.Height);
            Assert.Empty(copy.OrthographicImages[1].Cracks);
            Assert.Equal(new[] { true, false }, copy.OrthographicImages[1].GetMask()[0]);
            Assert.Equal(3.5, copy.CrackMeasurementParameters.MaxWidth);

            // Edit everything the original holds by reference: the copy must not change.
            var original = model.OrthographicImages[0].Cracks[0];
            original.Path[0].X = 99;
            original.RoiValue.Height = 99;
            ((NonStitchedOrthographicImage)model.OrthographicImages[1]).Mask[0][0] = false;
            model.CalibrationModel.FileNames.Add("b.xml");
            model.CrackFilteringParameters.CrackFilterThreshold[0] = 9;
            model.DisconnectedImages[0] = 9;
            model.StitchingLayout.InactiveBlocks[0] = 9;

            Assert.Equal(1, crack.Path[0].X);
            Assert.Equal(5, crack.RoiValue.Height);
            Assert.True(copy.OrthographicImages[1].GetMask()[0][0]);
            Assert.Equal(new[] { "a.xml" }, copy.CalibrationModel.FileNames);
            Assert.Equal(0.5, copy.CrackFilteringParameters.CrackFilterThreshold[0]);
            Assert.Equal(7, copy.DisconnectedImages[0]);
            Assert.Equal(1, copy.StitchingLayout.InactiveBlocks[0]);
        }

        [Fact]
        public void CopyWithAllCracksKeepsThemAndTheCalibrationKind()
        {
            var model = NewModel();
            model.CalibrationModel = new NivoCalibration("/nivo");
            var copy = new OrthographicImagingModel(model, false);

            Assert.Equal(new uint[] { 11, 12 }, copy.OrthographicImages[0].Cracks.Select(c => c.SerialNumber));
            Assert.Single(copy.OrthographicImages[1].Cracks);
            var nivo = Assert.IsType<NivoCalibration>(copy.CalibrationModel);
            Assert.Equal("/nivo", nivo.BasePath);
            Assert.NotSame(model.CalibrationModel, nivo);
        }

        [Fact]
        public void ResultFailsWhenAnyImageFailed()
        {
            var result = new TotalStationImagingResult();
            result.TotalStationImageResults.Add(new TotalStationImageResult());
            Assert.False(result.ResultedInError);

            // Codes other than Success come from the measuring engine.
            result.TotalStationImageResults.Add(new TotalStationImageResult { ErrorCode = (ErrorCodes)1 });
            Assert.True(result.ResultedInError);
        }
    }
}
