/*
 * Builds messages that carry a UTC timestamp and compute a hash over text made from their fields.
 * SignedTime stamps Time when constructed. Each subclass's CalculateHash joins its own fields to
 * Time with a comma, encodes the text as UTF-8 and passes the bytes to the given hasher. The Hash
 * and Signature properties are only stored here.
 */
using GARTEBEX.Imaging.Model.Utilities;
using System;
using System.Text;

namespace GARTEBEX.Imaging.Model
{
    public class SignedString : SignedTime
    {
        public string Text { get; set; }

        public SignedString()
        {
        }
    }

    public class EncryptedRequest : SignedString
    {
        public EncryptedRequest(string apiKey, string message)
        {
            APIKey = apiKey;
            Text = message;
        }

        public string APIKey { get; set; }

        public override byte[] CalculateHash(IHash hasher)
        {
            // Only the key and the time go into the hash; Text is not included. For example, key K
            // and time T give the UTF-8 bytes of "K,T".
            var toSign = APIKey + _separator + Time;
            var bytes = Encoding.UTF8.GetBytes(toSign);
            return hasher.ComputeHash(bytes);
        }
    }

    public class SignedEntitlements : SignedTime
    {
        public System.Collections.Generic.List<string> Entitlements { get; set; }

        private readonly string _listSeparator = "|";

        public SignedEntitlements(System.Collections.Generic.List<string> entitlements)
        {
            Entitlements = entitlements;
            string.Join(_listSeparator, Entitlements.ToArray());
        }

        public override byte[] CalculateHash(IHash hasher)
        {
            // Entries are joined with a bar before the comma and time, so ["a", "b"] at time T
            // hashes "a|b,T".
            var joinedEntitlements = string.Join(_listSeparator, Entitlements.ToArray());
            var toSign = joinedEntitlements + _separator + Time;
            var bytes = Encoding.UTF8.GetBytes(toSign);
            return hasher.ComputeHash(bytes);
        }
    }

    public class SignedTime : SignedBase
    {
        protected readonly string _separator = ",";
        protected static readonly string DateTimeFormat = "yyy/MM/dd hh:mm:ss";

        public SignedTime()
        {
            // This runs for every subclass too, so each object is stamped once, at construction.
            Time = System.DateTime.UtcNow.ToString(DateTimeFormat);
        }

        public string Time { get; set; }

        public override byte[] CalculateHash(IHash hasher)
        {
            var bytes = Encoding.UTF8.GetBytes(Time);
            return hasher.ComputeHash(bytes);
        }
    }

    public abstract class SignedBase
    {
        public abstract byte[] CalculateHash(IHash hasher);

        public byte[] Hash { get; set; }

        public string Signature { get; set; }
    }
}
