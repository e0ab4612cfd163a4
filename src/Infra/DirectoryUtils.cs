using System.IO;

namespace Peldera.Infra
{
    public static class DirectoryUtils
    {
        public static void CreateIfNotExists(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }
    }
}
