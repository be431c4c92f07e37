/*
 * Computes a lowercase hexadecimal digest of a file's contents using MD5, SHA1 or SHA512, chosen
 * by a HashType value. HashFile opens the file read-only, hashes the stream and hands the raw
 * bytes to MakeHashString for formatting.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace SAP_NET_App.Update {
    static class Hasher {
        //MD5はハッシュ値が被ることがあるらしいから、
        //SHA512推奨
        internal static string HashFile(string filePath, HashType algo) {
            switch (algo) {
                case HashType.MD5: {
                    using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                        return MakeHashString(MD5.Create().ComputeHash(stream));
                }
                case HashType.SHA1: {
                    using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                        return MakeHashString(SHA1.Create().ComputeHash(stream));
                }
                case HashType.SHA512: {
                    using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                        return MakeHashString(SHA512.Create().ComputeHash(stream));
                }
                // Unlisted HashType values yield an empty string rather than throwing.
                default: {
                    return "";
                }
            }
        }
        private static string MakeHashString(byte[] hash) {
            StringBuilder sb = new StringBuilder();
            // x2 writes two hex digits per byte, so byte 10 becomes 0a and a 64-byte SHA512 hash
            // becomes 128 characters.
            foreach (byte Byte in hash) sb.Append(Byte.ToString("x2").ToLower());
            return sb.ToString();
        }
    }
}
