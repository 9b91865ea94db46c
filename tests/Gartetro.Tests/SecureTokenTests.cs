/*
 * Checks that a secure device token is produced only when the phone has a secure lock. The token
 * is decrypted and must hold a recent UTC time.
 */
using System;
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Android.Host;
using Gartetro.Utils;
using Xunit;

namespace Gartetro.Tests
{
    public class SecureTokenTests : AppTest
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TokenOnlyWithSecureLock(bool secure)
        {
            Phone.DeviceSecure = secure;
            var token = LocalAuthenticationService.GetSecureDeviceToken();
            Assert.Equal(secure, LocalAuthenticationService.IsDeviceSecure);
            if (!secure)
            {
                Assert.Null(token);
                return;
            }
            // The token is URL-decoded, Base64-decoded and AES-CBC decrypted with the MD5 of the
            // app id as key and new byte[16] as IV; the text must parse in "u" format and lie
            // within the last minute.
            using var aes = Aes.Create();
            aes.Key = MD5.HashData(Encoding.UTF8.GetBytes("com.example.normal"));
            var plain = Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(WebUtility.UrlDecode(token)), new byte[16]));
            var time = DateTime.ParseExact(plain, "u", CultureInfo.InvariantCulture);
            Assert.InRange(DateTime.UtcNow - time, TimeSpan.Zero, TimeSpan.FromMinutes(1));
        }
    }
}
