/*
 * Contract to download a URL into a folder, raise an event when a file is downloaded, open a file
 * by its path and expose a storage directory.
 */
using System;
using Gartetro.Models.Events;

namespace Gartetro.Utils.Interface {
    /// <summary>
    /// Download file from a link.
    /// </summary>
    public interface IFileService {

        string StorageDirectory { get; }

        void DownloadFile(string url, string folder);

        event EventHandler<DownloadEventArgs> OnFileDownloaded;

        void OpenFile(string path);
    }
}
