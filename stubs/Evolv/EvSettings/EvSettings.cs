// Stand-in for the Evolv engine's settings base class: saves and loads a settings object as XML.
using System;
using System.IO;
using System.Xml.Serialization;

namespace Evolv.EvSettings
{
    /// <summary>
    /// Base of the settings saved to a file. The public fields of the derived type are written;
    /// statics are not.
    /// </summary>
    public class EvSettings
    {
        public EvSettings()
        {
        }

        /// <summary>
        /// Writes this object to a_filename as XML, serialised as a_type.
        /// </summary>
        public void Save(string a_filename, Type a_type)
        {
            XmlSerializer l_serializer = new XmlSerializer(a_type);
            using (FileStream l_stream = File.Create(a_filename))
            {
                l_serializer.Serialize(l_stream, this);
            }
        }

        /// <summary>
        /// Reads an object of a_type from the XML file a_filename.
        /// </summary>
        public static object Load(string a_filename, Type a_type)
        {
            XmlSerializer l_serializer = new XmlSerializer(a_type);
            using (FileStream l_stream = File.OpenRead(a_filename))
            {
                return l_serializer.Deserialize(l_stream);
            }
        }
    }
}
