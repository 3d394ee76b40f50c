/*
 * Encrypts and decrypts strings with AES in CBC mode with PKCS7 padding, carried as Base64, and
 * issues and checks short-lived tokens. GetKey encrypts the current UTC time from Calendar.
 * ValidateKey decrypts such a token, parses the time and passes it to HasExpired, which compares
 * it with Settings.ValidFor. Every method derives the same key from Settings.PassPhrase and uses
 * initVectorBytes both as salt and as IV, so text encrypted by one method decrypts in another.
 * Calendar is static state shared by GetKey and HasExpired.
 */
using System;
using System.IO;
using PCLCrypto;

namespace FenmeDor.Authentication
{
    public static class EncryptionService
    {
        /// <summary>
        /// Runs once before any member is first used. AES requires a 16-byte IV, so Settings.Key
        /// must encode in UTF-8 to exactly 16 bytes.
        /// </summary>
        static EncryptionService()
        {
            initVectorBytes = System.Text.Encoding.UTF8.GetBytes(Settings.Key);
            Calendar = new DefaultCalendar();
        }

        /// <summary>
        /// Settable so tests can swap in a fixed clock. Setting it to null makes GetKey and
        /// HasExpired throw.
        /// </summary>
        public static ICalendar Calendar { get; set; }

        // Used both as the salt for the key derivation and as the initialization vector.
        private static readonly byte[] initVectorBytes; 

        private const int keysize = 256;

        public static string DataEncrypt(string input)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(input);
            // Derives 32 bytes, a 256-bit AES key, from the passphrase, salted with
            // initVectorBytes, over 100 iterations.
            var passphraseBytes = PCLCrypto.NetFxCrypto.DeriveBytes.GetBytes(Settings.PassPhrase, initVectorBytes,
                100, 32);
            var algorithm = WinRTCrypto.SymmetricKeyAlgorithmProvider.OpenAlgorithm(SymmetricAlgorithmName.Aes, SymmetricAlgorithmMode.Cbc, SymmetricAlgorithmPadding.PKCS7);
            var key = algorithm.CreateSymmetricKey(passphraseBytes);
            using (var encryptor = WinRTCrypto.CryptographicEngine.CreateEncryptor(key, initVectorBytes))
            {
                using (var memoryStream = new MemoryStream())
                {
                    using (var cryptoStream = new PCLCrypto.CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                        // Writes the padded final block. ToArray must come after this, or the last
                        // block is missing from the result.
                        cryptoStream.FlushFinalBlock();
                        var cipherTextBytes = memoryStream.ToArray();
                        return Convert.ToBase64String(cipherTextBytes);
                    }
                }
            }
        }

        public static string GetKey()
        {
            // The "s" format gives 19 ASCII characters with no fractional seconds or time zone.
            // These pad to 32 bytes of ciphertext, which is 44 Base64 characters.
            string plainText = Calendar.UtcNow.ToString("s");
            byte[] plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            var passphraseBytes = PCLCrypto.NetFxCrypto.DeriveBytes.GetBytes(Settings.PassPhrase, initVectorBytes,
                100, 32);
            var algorithm = WinRTCrypto.SymmetricKeyAlgorithmProvider.OpenAlgorithm(SymmetricAlgorithmName.Aes, SymmetricAlgorithmMode.Cbc, SymmetricAlgorithmPadding.PKCS7);
            var key = algorithm.CreateSymmetricKey(passphraseBytes);
            using (var encryptor = WinRTCrypto.CryptographicEngine.CreateEncryptor(key, initVectorBytes))
            {
                using (var memoryStream = new MemoryStream())
                {
                    using (var cryptoStream = new PCLCrypto.CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                        cryptoStream.FlushFinalBlock();
                        byte[] cipherTextBytes = memoryStream.ToArray();
                        return Convert.ToBase64String(cipherTextBytes);
                    }
                }
            }
        }

        public static bool ValidateKey(string cipherText)
        {
            // Bad Base64 throws FormatException here. A wrong key or bad padding fails while
            // reading, and unparseable text fails in ToDateTime, so malformed tokens throw rather
            // than return false.
            var cipherTextBytes = System.Convert.FromBase64String(cipherText);
            var passphraseBytes = PCLCrypto.NetFxCrypto.DeriveBytes.GetBytes(Settings.PassPhrase, initVectorBytes,
                100, 32);
            var algorithm = WinRTCrypto.SymmetricKeyAlgorithmProvider.OpenAlgorithm(SymmetricAlgorithmName.Aes, SymmetricAlgorithmMode.Cbc, SymmetricAlgorithmPadding.PKCS7);
            var key = algorithm.CreateSymmetricKey(passphraseBytes);

            using (var decryptor = WinRTCrypto.CryptographicEngine.CreateDecryptor(key, initVectorBytes))
            {
                using (var memoryStream = new MemoryStream(cipherTextBytes))
                {
                    using (var cryptoStream = new PCLCrypto.CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                    {
                        // Padding only adds bytes, so the ciphertext length is enough room for the
                        // plaintext. A single Read is relied on to return all of it.
                        var plainTextBytes = new byte[cipherTextBytes.Length];
                        int plainTextByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
                        var plainText = System.Text.Encoding.UTF8.GetString(plainTextBytes, 0, plainTextByteCount);
                        // Parses the text produced by GetKey back into a DateTime, which
                        // HasExpired compares with Calendar.UtcNow.
                        DateTime utcCreated = Convert.ToDateTime(plainText);
                        return !HasExpired(utcCreated);
                    }   
                }
            }
        }

        public static string Encrypt(string input)
        {
            return input;
        }

        public static string DataDecrypt(string cipherText)
        {
            var cipherTextBytes = System.Convert.FromBase64String(cipherText);
            var passphraseBytes = PCLCrypto.NetFxCrypto.DeriveBytes.GetBytes(Settings.PassPhrase, initVectorBytes,
                100, 32);
            var algorithm = WinRTCrypto.SymmetricKeyAlgorithmProvider.OpenAlgorithm(SymmetricAlgorithmName.Aes, SymmetricAlgorithmMode.Cbc, SymmetricAlgorithmPadding.PKCS7);
            var key = algorithm.CreateSymmetricKey(passphraseBytes);

            using (var decryptor = WinRTCrypto.CryptographicEngine.CreateDecryptor(key, initVectorBytes))
            {
                using (var memoryStream = new MemoryStream(cipherTextBytes))
                {
                    using (var cryptoStream = new PCLCrypto.CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                    {
                        // Same sizing and single-Read approach as in ValidateKey.
                        var plainTextBytes = new byte[cipherTextBytes.Length];
                        int plainTextByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
                        return System.Text.Encoding.UTF8.GetString(plainTextBytes, 0, plainTextByteCount);
                    }
                }
            }
        }

        public static string Decrypt(string cipherText)
        {
            return cipherText;
        }

        /// <summary>
        /// A missing time counts as expired, and a time later than now counts as valid. Otherwise
        /// the comparison is strict: with ValidFor at 10 minutes, a token exactly 10 minutes old is
        /// still valid, and one 10 minutes and 1 second old has expired.
        /// </summary>
        public static bool HasExpired(DateTime? utcCreated)
        {
            DateTime now = Calendar.UtcNow;
            if (!utcCreated.HasValue)
                return true;
            if (utcCreated.Value > now)
            {
                return false;
            }
            return now.Subtract(utcCreated.Value) > Settings.ValidFor;
        }
    }

}
