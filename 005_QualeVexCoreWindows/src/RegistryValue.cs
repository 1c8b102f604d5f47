/*
 * Represents one named value under a RegistryKeyName, together with its data and registry kind,
 * and can overwrite or delete that value in the live registry. When no kind is given, it is
 * inferred from the .NET type of the data. The in-memory Value and ValueKind are updated only
 * after the registry call succeeds.
 */
using System;
using Microsoft.Win32;

namespace QualeVex.Core.Windows
{
    public class RegistryValue
    {
        internal RegistryValue(RegistryKeyName keyName, string valueName, object value = null, RegistryValueKind valueKind = RegistryValueKind.Unknown)
        {
            KeyName = keyName ?? throw new ArgumentNullException(nameof(keyName));
            ValueName = valueName;
            Value = value;
            // An Unknown kind means "infer it": a null value stays Unknown, and an int becomes
            // DWord.
            ValueKind = valueKind == RegistryValueKind.Unknown ? CalculateValueKind(value) : valueKind;
        }

        public RegistryKeyName KeyName { get; }

        public string ValueName { get; }

        public RegistryValueKind ValueKind { get; private set; }

        public object Value { get; private set; }

        public void Delete()
        {
            using (var key = KeyName.OpenRegistryKey(true))
            {
                if (key == null)
                    throw new InvalidOperationException($"Key not found: {KeyName}.");

                // Called without its second argument, DeleteValue throws if the value is already
                // absent, which leaves Value and ValueKind unchanged.
                key.DeleteValue(ValueName);
            }

            Value = null;
            ValueKind = RegistryValueKind.Unknown;
        }

        public void Set(object value, RegistryValueKind valueKind = RegistryValueKind.Unknown)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            using (var key = KeyName.OpenRegistryKey(true))
            {
                if (key == null)
                    throw new InvalidOperationException($"Key not found: {KeyName}.");

                valueKind = valueKind == RegistryValueKind.Unknown ? CalculateValueKind(value) : valueKind;
                key.SetValue(ValueName, value, valueKind);
                Value = value;
                ValueKind = valueKind;
            }
        }

        public override string ToString()
        {
            return $"{KeyName}: {Value}";
        }

        /// <summary>
        /// Order matters. Int and long are tested before the array check, and any other non-array,
        /// such as a bool or a string, falls back to String. Among arrays, only byte[] and string[]
        /// are accepted; an int[], for example, throws ArgumentException.
        /// </summary>
        public static RegistryValueKind CalculateValueKind(object value)
        {
            if (value == null)
            {
                return RegistryValueKind.Unknown;
            }

            if (value is int)
            {
                return RegistryValueKind.DWord;
            }

            if (value is long)
            {
                return RegistryValueKind.QWord;
            }

            if (!(value is Array))
            {
                return RegistryValueKind.String;
            }

            if (value is byte[])
            {
                return RegistryValueKind.Binary;
            }

            if (value is string[])
            {
                return RegistryValueKind.MultiString;
            }

            throw new ArgumentException($"Invalid type: '{value.GetType().Name}'.", nameof(value));
        }
    }
}
