using System;
using System.IO;
using System.Xml;
using System.Text;

using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.XML;
using Bentley.ECObjects;
using Bentley.General.Switchboard;

namespace Bentley.MicroStation.Templates.Support
{
    /// <summary>
    /// Manages the persistence of application state to file. 
    /// </summary>
    public class ApplicationState
    {
        /// <summary>
        /// Get a file stream on the default application state file
        /// </summary>
        /// <param name="applicationName">Determines the name of the application file</param>
        /// <param name="readOnly">True to open the file for read else read/write</param>
        /// <param name="fileExtension">Optional file extension</param>
        /// <returns></returns>
        protected static Stream OpenDefaultStream(string applicationName, bool readOnly, string fileExtension)
        {
            // A null name means there is no file to open, so callers get null, the same result as
            // a missing or unopenable file.
            string fileName = applicationName;

            if (null == applicationName)
                return null;

            // Read-only mode uses Open so a missing file is never created. Write mode uses
            // OpenOrCreate so the first save creates the file.
            FileMode mode = readOnly ? FileMode.Open : FileMode.OpenOrCreate;
            FileAccess access = readOnly ? FileAccess.Read : FileAccess.ReadWrite;

            string dataPath = StandardFileLocations.LocalUserApplicationDataPath;
            string subDirPath = Path.Combine(dataPath, "prefs");
            // The "prefs" subfolder is used only if it already exists. It is never created here,
            // so otherwise the file goes straight into the data path.
            if (Directory.Exists(subDirPath))
                dataPath = subDirPath;

            if (null != fileExtension)
                fileName = applicationName + fileExtension;

            string fullPath = Path.Combine(dataPath, fileName);
            if (!readOnly || File.Exists(fullPath)) // No sense opening if we aren't able to read anyway
            {
                // Open failures such as a locked file, denied access or a bad path become null
                // instead of an exception. Exceptions of any other type still propagate.
                try
                {
                    return new FileStream(fullPath, mode, access);
                }
                catch (IOException) { }
                catch (System.UnauthorizedAccessException) { }
                catch (System.Security.SecurityException) { }
                catch (ArgumentException) { }
            }
            return null;
        }

        /// <summary>
        /// Write an ECInstance to a default binary stream at an application state location
        /// </summary>
        /// <param name="applicationName">Determines the state resource file name</param>
        /// <param name="instance">The instance to write/persist</param>
        public static void WriteToBinaryStream(string applicationName, IECInstance instance)
        {
            using (Stream stream = OpenDefaultStream(applicationName, false, null))
            {
                if (null != stream)
                {
                    // OpenOrCreate keeps the old contents, so truncate first. Otherwise a shorter
                    // new payload would leave stale trailing bytes after it.
                    stream.SetLength(0);
                    ECInstanceBinaryWriter writer = new ECInstanceBinaryWriter();
                    writer.SerializeInstance(stream, instance);
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// Read a new ECInstance from a default binary stream at an application state location
        /// </summary>
        /// <param name="applicationName">Determines the state resource file name</param>
        /// <param name="schema">The schema associated with the instance to read/retrieve</param>
        /// <returns></returns>
        public static IECInstance ReadFromBinaryStream(string applicationName, IECSchema schema)
        {
            Stream stream = OpenDefaultStream(applicationName, true, null);
            if (null == stream)
                return null;

            // An empty file counts as "no saved state" and is not handed to the deserializer.
            if (0 == stream.Length)
            {
                stream.Close();
                return null;
            }

            IECInstance instance= null;
            // Any deserialization failure yields null, and the stream is closed on both paths.
            try
            {
                ECInstanceBinaryReader reader = new ECInstanceBinaryReader();
                instance = reader.DeserializeInstance(stream, schema);
            }
            catch
            {
                instance = null;
            }
            stream.Close();
            return instance;
        }

        /// <summary>
        /// Write an ECInstance to a default XML stream at an application state location
        /// </summary>
        /// <param name="applicationName">Determines the state resource file name</param>
        /// <param name="instance">The instance to write/persist</param>
        public static void WriteToXMLStream(string applicationName, IECInstance instance)
        {
            Stream bstream = OpenDefaultStream(applicationName, false, ".xml");
            if (null != bstream)
            {
                // Truncate for the same reason as the binary writer, because OpenOrCreate keeps
                // old bytes.
                bstream.SetLength(0);
                XmlTextWriter writer = new XmlTextWriter(bstream, Encoding.UTF8);
                if (null != writer)
                {
                    writer.Formatting = Formatting.Indented;
                    writer.Indentation = 2;
                    // Passing true writes standalone="yes" in the XML declaration.
                    writer.WriteStartDocument(true);

                    String comment = String.Format("Example {0} Configuration File.", applicationName);
                    writer.WriteComment(comment);
                    writer.WriteComment("Modifying this file may render it invalid.");
                    // WriteRaw bypasses the writer's indentation, so the instance XML is inserted
                    // exactly as the serializer produced it.
                    writer.WriteRaw("\n");
                    ECInstanceXmlStringWriter xmlWriter = new ECInstanceXmlStringWriter();

                    writer.WriteRaw(xmlWriter.Serialize(instance));
                    writer.Flush();
                    writer.Close();
                }
                bstream.Close();
            }
        }

        /// <summary>
        /// Read a new ECInstance from a default XML stream at an application state location
        /// </summary>
        /// <param name="applicationName">Determines the state resource file name</param>
        /// <param name="schema">The schema associated with the instance to read/retrieve</param>
        /// <returns></returns>
        public static IECInstance ReadFromXMLStream(string applicationName, IECSchema schema)
        {
            Stream stream = OpenDefaultStream(applicationName, true, ".xml");
            if (null == stream)
                return null;

            if (0 == stream.Length)
            {
                stream.Close();
                return null;
            }
            IECInstance instance = null;
            try
            {
                ECInstanceXmlStreamReader reader = new ECInstanceXmlStreamReader(schema, stream);
                instance = reader.Deserialize();
            }
            catch (XmlException)
            {
                instance = null;
            }
            stream.Close();
            return instance;
        }
    }
}
