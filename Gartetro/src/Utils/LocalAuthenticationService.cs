/*
 * Wraps the platform ILocalAuthenticationService, which is resolved once from DependencyService
 * when the class is first used. A device token is built only when the device reports that it is
 * secured; otherwise the result is null. The token is the current UTC time in the "u" sortable
 * format, AES-encrypted with a key derived from the app identifier, then Base64-encoded and
 * URL-encoded.
 */
using Gartetro.Core.Interfaces;
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Xamarin.Forms;

namespace Gartetro.Utils
{
    public static class LocalAuthenticationService
    {
        static readonly ILocalAuthenticationService _localInstance = DependencyService.Get<ILocalAuthenticationService>();

        public static bool IsDeviceSecure => _localInstance.IsDeviceSecure();

        public static string GetSecureDeviceToken()
        {
            if (_localInstance.IsDeviceSecure())
            {
                var app = AppUtility.AppInfo;
                var salt = app.AppIdentifier;
                return EncryptString(salt, DateTime.UtcNow.ToString("u", CultureInfo.InvariantCulture));
            }

            return null;
        }

        /// <summary>
        /// The key is the 16-byte MD5 hash of the salt's UTF-8 bytes, which gives a 128-bit AES
        /// key. Disposing the StreamWriter also closes the CryptoStream beneath it, which writes
        /// the final padded block. That is why ToArray is called only after the inner using block
        /// ends.
        /// </summary>
        static string EncryptString(string salt, string plainText)
        {
            // Access MD5 functionaliy
            byte[] saltKey;
            using (MD5 md5 = MD5.Create())
            {
                saltKey = md5.ComputeHash(Encoding.UTF8.GetBytes(salt));
            }

            // Create Aes
            byte[] IV = new byte[16];
            byte[] encrypted;
            using (Aes aes = Aes.Create())
            {
                aes.Key = saltKey;
                aes.IV = IV;

                // Create encryptor to perform the stream transform
                ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            swEncrypt.Write(plainText);
                        }

                        encrypted = msEncrypt.ToArray();
                    }
                }
            }

            // Convert bytes to Base64 string
            var output = Convert.ToBase64String(encrypted);
            // URL encoding turns Base64 characters such as '+', '/' and '=' into escapes, so the
            // token can be placed in a query string.
            return WebUtility.UrlEncode(output);
        }
    }
}
