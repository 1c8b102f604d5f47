using System.Collections.Generic;
using System.IO;
using System.Text;
using GARTEBEX.Imaging.Model.Utilities;
using Xunit;

namespace GARTEBEX.Imaging.Model.Tests
{
    public class DataAndSigningTests
    {
        class RecordingHash : IHash
        {
            public string Input;

            public byte[] ComputeHash(byte[] data)
            {
                Input = Encoding.UTF8.GetString(data);
                return new byte[] { 42 };
            }
        }

        [Fact]
        public void CompressRoundTripsAndRejectsBadData()
        {
            var text = string.Join(",", new string('x', 500), "ünïcode");
            var packed = DataHelper.Compress(text);

            Assert.True(packed.Length < 100);
            Assert.Equal(text, Encoding.UTF8.GetString(DataHelper.Decompress(packed)));
            Assert.Null(DataHelper.Compress(new byte[0]));
            Assert.ThrowsAny<IOException>(() => DataHelper.Decompress(new byte[] { 1, 2, 3, 4 }));
        }

        [Fact]
        public void EncryptRoundTripsOnlyWithTheSameKey()
        {
            var key = Encoding.UTF8.GetBytes("right");
            var first = DataHelper.EncryptString("model payload", key);
            var second = DataHelper.EncryptString("model payload", key);

            Assert.NotEqual(first, second); // a fresh salt each time
            Assert.Equal("model payload", DataHelper.DecryptString(first, key));
            Assert.Equal("model payload", DataHelper.DecryptString(second, key));
            Assert.NotEqual("model payload", DataHelper.DecryptString(first, Encoding.UTF8.GetBytes("wrong")));
            Assert.Equal("", DataHelper.DecryptString(new byte[10], key));
        }

        [Fact]
        public void SignedTextsJoinTheirFieldsWithTheTime()
        {
            var hash = new RecordingHash();
            var request = new EncryptedRequest("KEY-1", "not signed") { Time = "2024/01/02 03:04:05" };
            Assert.Equal(new byte[] { 42 }, request.CalculateHash(hash));
            Assert.Equal("KEY-1,2024/01/02 03:04:05", hash.Input);

            var entitlements = new SignedEntitlements(new List<string> { "a", "b" }) { Time = "T" };
            entitlements.CalculateHash(hash);
            Assert.Equal("a|b,T", hash.Input);

            new SignedTime { Time = "T" }.CalculateHash(hash);
            Assert.Equal("T", hash.Input);
        }
    }
}
