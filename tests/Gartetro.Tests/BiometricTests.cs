/*
 * Checks the biometric PIN commands through their JSON replies. A PIN saved under one user token
 * is reported STORED and is returned only for that token. A save keeps nothing unless the
 * fingerprint answer is passed and a PIN is given. Each BiometricStatus code in the theory makes
 * the status answer BIOMETRIC_NOT_AVAILABLE with its own reason. getPin is refused without a
 * prompt while the web view is hidden.
 */
using Android.Host;
using Xunit;

namespace Gartetro.Tests
{
    public class BiometricTests : AppTest
    {
        [Fact]
        public void PinIsKeptPerUserTokenBehindThePrompt()
        {
            Do("fingerprint passed");
            Assert.Contains("\"status\":\"SUCCESS\"", Do("biometric_savePin {\"userToken\":\"a\",\"pinCode\":\"1234\"}"));
            Assert.Contains("\"status\":\"STORED\"", Do("biometric_getStatus {\"userToken\":\"a\"}"));
            // Token "b" has nothing stored, so it reports AVAILABLE with the FINGERPRINT type
            // while "a" is STORED; the status is kept per token.
            Assert.Contains("\"types\":[\"FINGERPRINT\"],\"status\":\"AVAILABLE\"", Do("biometric_getStatus {\"userToken\":\"b\"}"));
            Do("fingerprint passed");
            Assert.Contains("\"pinCode\":\"1234\",\"status\":\"SUCCESS\"", Do("biometric_getPin {\"userToken\":\"a\"}"));
            Do("fingerprint passed");
            // A passed fingerprint answer comes first, yet "b" still gets a null pinCode and
            // BIOMETRIC_NOT_AVAILABLE, because its PIN was never saved.
            Assert.Contains("\"pinCode\":null,\"status\":\"ERROR\",\"errorCode\":\"BIOMETRIC_NOT_AVAILABLE\"", Do("biometric_getPin {\"userToken\":\"b\"}"));
            // No fingerprint answer is sent before clearPin, and it still succeeds; afterwards "a"
            // is back to AVAILABLE.
            Assert.Contains("\"status\":\"SUCCESS\"", Do("biometric_clearPin {\"userToken\":\"a\"}"));
            Assert.Contains("\"status\":\"AVAILABLE\"", Do("biometric_getStatus {\"userToken\":\"a\"}"));
        }

        [Theory]
        [InlineData("cancelled", "\"pinCode\":\"1\"", "\"status\":\"CANCELLED\",\"errorCode\":null")]
        [InlineData("failed\nerror", "\"pinCode\":\"1\"", "\"status\":\"ERROR\",\"errorCode\":\"BIOMETRIC_AUTHENTICATION_FAILED\"")]
        [InlineData("passed", "\"pinCode\":null", "\"status\":\"ERROR\",\"errorCode\":\"BIOMETRIC_SAVE_FAILED\"")]
        public void SaveKeepsNothingUnlessPassedAndStored(string answers, string pin, string expected)
        {
            foreach (var answer in answers.Split('\n'))
                Do("fingerprint " + answer);
            Assert.Contains(expected, Do("biometric_savePin {\"userToken\":\"a\"," + pin + "}"));
            // In every case "a" stays AVAILABLE rather than STORED, so the failed save kept
            // nothing.
            Assert.Contains("\"status\":\"AVAILABLE\"", Do("biometric_getStatus {\"userToken\":\"a\"}"));
        }

        [Theory]
        [InlineData(11, "no biometric or device credential is enrolled")]
        [InlineData(12, "there is no suitable hardware")]
        [InlineData(1, "the hardware is unavailable")]
        [InlineData(-2, "incompatible with the current Android version")]
        public void StatusGivesTheReasonBiometricsCantBeUsed(int code, string reason)
        {
            Phone.BiometricStatus = code;
            var status = Do("biometric_getStatus {\"userToken\":\"a\"}");
            Assert.Contains("\"status\":\"ERROR\",\"errorCode\":\"BIOMETRIC_NOT_AVAILABLE\"", status);
            // The reason text must match the one paired with the code in InlineData, e.g. 12 with
            // "there is no suitable hardware".
            Assert.Contains(reason, status);
        }

        [Fact]
        public void GetPinIsRefusedWhileTheWebViewIsHidden()
        {
            GartetroApplication.Current.ApplicationEvents.ToogleWebview(false);
            Phone.RunUntilIdle();
            Assert.Contains("\"status\":\"ERROR\",\"errorCode\":\"BIOMETRIC_NOT_AVAILABLE\"", Do("biometric_getPin {\"userToken\":\"a\"}"));
            // No "prompt shown" report may appear, so the refusal comes without asking for a
            // fingerprint.
            Assert.False(Reported("prompt shown"));
        }
    }
}
