namespace Gartetro.Droid.Utils.Extensions
{
    public static class FileExtensions
    {
        /// <summary>
        /// True when the file exists and is not empty, as a capture file is once the camera has
        /// written to it.
        /// </summary>
        public static bool HasData(this Java.IO.File file)
        {
            return file.Exists() && file.Length() > 0;
        }
    }
}
