/*
 * Saves one object as XML to the file named by the static PathFile and loads it back. PathFile
 * must be set before either call and is shared by every caller.
 */
using System.IO;
using System.Xml.Serialization;

namespace Wpf_VideoWall.Model
{
    /// <summary>
    /// 读写 PathFile 指向的 xml 文件
    /// </summary>
    public static class SerializeModel
    {
        public static string PathFile;

        public static void XMLSerialize<T>(T obj)
        {
            string folder = Path.GetDirectoryName(PathFile);
            // A bare file name has no folder part, and Directory.CreateDirectory throws on an
            // empty string, hence the check.
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            // StreamWriter replaces whatever the file held before.
            using (StreamWriter writer = new StreamWriter(PathFile))
            {
                new XmlSerializer(typeof(T)).Serialize(writer, obj);
            }
        }

        /// <summary>
        /// Returns default(T) when the file does not exist.
        /// </summary>
        public static T DeXMLSerialize<T>()
        {
            // A null PathFile also ends here, since File.Exists gives false for null.
            if (!File.Exists(PathFile))
            {
                return default(T);
            }
            using (StreamReader reader = new StreamReader(PathFile))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
