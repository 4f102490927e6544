using System.IO;
using System.Xml.Serialization;

namespace HwShellMenu.Common
{
    public static class SerializerHelper
    {
        public static T DeSerializeXML<T>(string path)
        {
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        public static void SerializeXMLFile<T>(T obj, string path)
        {
            using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, obj);
            }
        }
    }
}
