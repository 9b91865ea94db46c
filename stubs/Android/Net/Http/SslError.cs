// Stand-in for android.net.http.SslError and SslCertificate: a certificate error of a page, with
// the certificate that was refused.
using System;

namespace Android.Net.Http
{
    public class SslError : Java.Lang.Object
    {
        public SslError(SslErrorType error, SslCertificate certificate, string url)
        {
            PrimaryError = error;
            Certificate = certificate;
            Url = url;
        }

        public SslErrorType PrimaryError { get; }

        public SslCertificate Certificate { get; }

        public string Url { get; }

        public override string ToString() => $"primary error: {(int)PrimaryError} certificate: {Certificate} on URL: {Url}";
    }

    /// <summary>
    /// Only not-yet-valid and untrusted are defined here; Android also has expired, ID mismatch,
    /// date-invalid and invalid errors.
    /// </summary>
    public enum SslErrorType
    {
        Notyetvalid = 0,
        Untrusted = 3
    }

    public class SslCertificate : Java.Lang.Object
    {
        public SslCertificate(string issuedTo, string issuedBy, DateTime validNotBefore, DateTime validNotAfter)
        {
            IssuedTo = new DName(issuedTo);
            IssuedBy = new DName(issuedBy);
            ValidNotBeforeDate = validNotBefore;
            ValidNotAfterDate = validNotAfter;
        }

        public DName IssuedTo { get; }

        public DName IssuedBy { get; }

        public DateTime ValidNotBeforeDate { get; }

        public DateTime ValidNotAfterDate { get; }

        public override string ToString() => $"Issued to: {IssuedTo};\nIssued by: {IssuedBy};\n";

        /// <summary>A distinguished name ("CN=...").</summary>
        public class DName : Java.Lang.Object
        {
            public DName(string commonName)
            {
                CName = commonName;
            }

            public string CName { get; }

            public string DNameString => "CN=" + CName;

            public override string ToString() => DNameString;
        }
    }
}
