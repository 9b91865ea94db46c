/*
 * Contract to open an external file for a download task and to get the cookies for a URL as a
 * string map.
 */
using System.Collections.Generic;

namespace Gartetro.Utils
{
    public interface IFileUtility
    {
        void OpenExternalFile(DownloadPopupPage downloadPopupPage, FileUtilityDownloadTask task);

        Dictionary<string, string> GetCookiesForUrl(string url);
    }
}
