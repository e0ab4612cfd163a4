using System.IO;

namespace Peldera.Infra
{
    public static class DirectoryUtils
    {
        /// <summary>
        /// Creates the folder and any missing parents; an existing folder is left as it is.
        /// </summary>
        public static void CreateIfNotExists(string path)
        {
            Directory.CreateDirectory(path);
        }
    }
}
