// The device's biometric sensor and prompt (AndroidX.Biometric): the host sets whether the person
// can authenticate (BiometricStatus, a BiometricManager code) and answers the prompts the app shows
// (AnswerBiometricPrompt), as the person would.
using System.Collections.Generic;
using AndroidX.Biometric;

namespace Android.Host
{
    /// <summary>What the person does at a biometric prompt.</summary>
    public enum BiometricAnswer
    {
        /// <summary>A matching fingerprint or face: the prompt closes with success.</summary>
        Passed,
        /// <summary>Not recognised: the prompt says so and stays open for another try.</summary>
        Failed,
        /// <summary>The person taps the prompt's negative button: it closes with ErrorNegativeButton.</summary>
        Cancelled,
        /// <summary>The prompt closes with an error (a BiometricPrompt error code, e.g. ErrorLockout).</summary>
        Error
    }

    public static partial class Phone
    {
        private sealed class BiometricPromptShown
        {
            public string NegativeButtonText;
            public BiometricPrompt.AuthenticationCallback Callback;
        }

        private static readonly object _biometricLock = new object();
        private static BiometricPromptShown _biometricPrompt;
        private static readonly Queue<(BiometricAnswer Answer, int ErrorCode, string ErrorMessage)> _biometricAnswers = new Queue<(BiometricAnswer, int, string)>();

        /// <summary>
        /// What BiometricManager.CanAuthenticate answers: BiometricManager.BiometricSuccess (0) when
        /// a biometric is enrolled, else one of its error codes (e.g. 11 none enrolled, 12 no hardware).
        /// </summary>
        public static int BiometricStatus { get; set; } = BiometricManager.BiometricSuccess;

        /// <summary>
        /// The person's answer to the biometric prompt on screen. When no prompt is shown yet, it is
        /// the answer to the next one the app shows (answers are used in the order given). errorCode
        /// and errorMessage are for BiometricAnswer.Error (default: ErrorLockout, "Too many attempts.
        /// Try again later.").
        /// </summary>
        public static void AnswerBiometricPrompt(BiometricAnswer answer, int errorCode = BiometricPrompt.ErrorLockout, string errorMessage = "Too many attempts. Try again later.")
        {
            lock (_biometricLock)
            {
                if (_biometricPrompt == null)
                {
                    _biometricAnswers.Enqueue((answer, errorCode, errorMessage));
                    Report("biometric", $"next prompt will be answered: {answer}");
                    return;
                }
            }
            RunOnMain(() => AnswerShownBiometricPrompt(answer, errorCode, errorMessage));
        }

        /// <summary>A new phone: a biometric enrolled, no prompt shown, no answer given ahead.</summary>
        internal static void ResetBiometric()
        {
            lock (_biometricLock)
            {
                _biometricPrompt = null;
                _biometricAnswers.Clear();
            }
            BiometricStatus = BiometricManager.BiometricSuccess;
        }

        /// <summary>BiometricPrompt.Authenticate: the prompt is on screen until answered.</summary>
        internal static void ShowBiometricPrompt(string title, string negativeButtonText, BiometricPrompt.AuthenticationCallback callback)
        {
            (BiometricAnswer Answer, int ErrorCode, string ErrorMessage)? answer = null;
            lock (_biometricLock)
            {
                _biometricPrompt = new BiometricPromptShown { NegativeButtonText = negativeButtonText, Callback = callback };
                if (_biometricAnswers.Count > 0)
                    answer = _biometricAnswers.Dequeue();
            }
            Report("biometric", $"prompt shown: \"{title}\" [{negativeButtonText}]");
            if (answer != null)
                Android.OS.Looper.MainLooper.Post(() => AnswerShownBiometricPrompt(answer.Value.Answer, answer.Value.ErrorCode, answer.Value.ErrorMessage));
        }

        // Runs on the main thread, where the prompt calls back.
        private static void AnswerShownBiometricPrompt(BiometricAnswer answer, int errorCode, string errorMessage)
        {
            BiometricPromptShown prompt;
            lock (_biometricLock)
            {
                prompt = _biometricPrompt;
                if (prompt == null)
                    return;
                if (answer != BiometricAnswer.Failed)
                    _biometricPrompt = null;
            }
            switch (answer)
            {
                case BiometricAnswer.Passed:
                    Report("biometric", "authentication succeeded, prompt closed");
                    prompt.Callback.OnAuthenticationSucceeded(new BiometricPrompt.AuthenticationResult(BiometricPrompt.AuthenticationResult.AuthenticationResultTypeBiometric));
                    break;
                case BiometricAnswer.Failed:
                    Report("biometric", "not recognised, prompt still shown");
                    prompt.Callback.OnAuthenticationFailed();
                    lock (_biometricLock)
                    {
                        if (_biometricPrompt == prompt && _biometricAnswers.Count > 0)
                        {
                            var next = _biometricAnswers.Dequeue();
                            Android.OS.Looper.MainLooper.Post(() => AnswerShownBiometricPrompt(next.Answer, next.ErrorCode, next.ErrorMessage));
                        }
                    }
                    break;
                case BiometricAnswer.Cancelled:
                    Report("biometric", $"negative button \"{prompt.NegativeButtonText}\" tapped, prompt closed");
                    prompt.Callback.OnAuthenticationError(BiometricPrompt.ErrorNegativeButton, prompt.NegativeButtonText);
                    break;
                default:
                    Report("biometric", $"error {errorCode} \"{errorMessage}\", prompt closed");
                    prompt.Callback.OnAuthenticationError(errorCode, errorMessage);
                    break;
            }
        }
    }
}
