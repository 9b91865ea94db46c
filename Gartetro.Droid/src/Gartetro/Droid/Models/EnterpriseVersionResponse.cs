/*
 * Carries an enterprise version check: version, download link, direct-link and required-update
 * flags.
 */
using System;

namespace Gartetro.Droid.Models
{
    public class EnterpriseVersionResponse
    {
        public string Version { get; set; }
        public Uri DownloadUrl { get; set; }
        public Boolean IsDirectDownloadUrl { get; set; }
        public bool IsRequiredUpdate { get; set; }
    }
}
