using System;
using System.Security.Cryptography;
using System.Text.Json;

namespace LordetixTechnologies
{
    public static class SecurityUtilities
    {
        /// <summary>
        /// The stamp of a value: a SHA-256 of its JSON, in which the stamp itself is left out.
        /// </summary>
        public static string ComputeHash<T>(T value)
        {
            return Convert.ToHexString(SHA256.HashData(JsonSerializer.SerializeToUtf8Bytes(value)));
        }

        public static bool VerifyHash<T>(T value, string hash)
        {
            return ComputeHash(value) == hash;
        }
    }
}
