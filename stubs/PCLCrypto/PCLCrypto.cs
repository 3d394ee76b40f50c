// Stand-in for the PCLCrypto library (not served here): the members FenmeDor.Authentication calls,
// handing the work on to System.Security.Cryptography.
using System.IO;
using System.Security.Cryptography;

namespace PCLCrypto
{
    public enum SymmetricAlgorithmName { Aes }
    public enum SymmetricAlgorithmMode { Cbc }
    public enum SymmetricAlgorithmPadding { PKCS7 }
    public enum CryptoStreamMode { Read, Write }

    public static class NetFxCrypto
    {
        public static class DeriveBytes
        {
            /// <summary>PBKDF2 (HMAC-SHA1), as Rfc2898DeriveBytes.</summary>
            public static byte[] GetBytes(string password, byte[] salt, int iterations, int countBytes)
            {
                return Rfc2898DeriveBytes.Pbkdf2(password, salt, iterations, HashAlgorithmName.SHA1, countBytes);
            }
        }
    }

    public class SymmetricKeyAlgorithmProvider
    {
        internal CipherMode Mode;
        internal PaddingMode Padding;

        public CryptographicKey CreateSymmetricKey(byte[] keyMaterial)
        {
            return new CryptographicKey { Provider = this, KeyMaterial = keyMaterial };
        }
    }

    public class CryptographicKey
    {
        internal SymmetricKeyAlgorithmProvider Provider;
        internal byte[] KeyMaterial;

        internal Aes CreateAes(byte[] iv)
        {
            var aes = Aes.Create();
            aes.Mode = Provider.Mode;
            aes.Padding = Provider.Padding;
            aes.Key = KeyMaterial;
            aes.IV = iv;
            return aes;
        }
    }

    public static class WinRTCrypto
    {
        public static class SymmetricKeyAlgorithmProvider
        {
            public static PCLCrypto.SymmetricKeyAlgorithmProvider OpenAlgorithm(SymmetricAlgorithmName name, SymmetricAlgorithmMode mode, SymmetricAlgorithmPadding padding)
            {
                // The three arguments are ignored, and every provider is AES in CBC mode with
                // PKCS7 padding; the library opens the algorithm, mode and padding it is given.
                return new PCLCrypto.SymmetricKeyAlgorithmProvider { Mode = CipherMode.CBC, Padding = PaddingMode.PKCS7 };
            }
        }

        public static class CryptographicEngine
        {
            public static ICryptoTransform CreateEncryptor(CryptographicKey key, byte[] iv)
            {
                using (var aes = key.CreateAes(iv))
                    return aes.CreateEncryptor();
            }

            public static ICryptoTransform CreateDecryptor(CryptographicKey key, byte[] iv)
            {
                using (var aes = key.CreateAes(iv))
                    return aes.CreateDecryptor();
            }
        }
    }

    public class CryptoStream : System.Security.Cryptography.CryptoStream
    {
        public CryptoStream(Stream stream, ICryptoTransform transform, CryptoStreamMode mode)
            : base(stream, transform, mode == CryptoStreamMode.Read ? System.Security.Cryptography.CryptoStreamMode.Read : System.Security.Cryptography.CryptoStreamMode.Write)
        {
        }

        /// <summary>Reads until the buffer is full or the stream ends, as PCLCrypto's stream does.</summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            int total = 0, read;
            while (total < count && (read = base.Read(buffer, offset + total, count - total)) > 0)
                total += read;
            return total;
        }
    }
}
