/*
 * Saves and loads one ECInstance as application state, in a file in the user's local application
 * data folder, or in its "prefs" subfolder when that folder already exists. OpenDefaultStream
 * builds the path and opens the file for writing, creating or replacing it, or for reading. The
 * write methods serialize an instance as binary or as XML. The read methods deserialize it against
 * a schema the caller supplies, and return null when the file is missing, empty or cannot be
 * parsed. The binary file is named with the bare application name and the XML file adds ".xml", so
 * a read only finds data from the matching write.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;

using Bentley.ECObjects;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.XML;
using Bentley.General.Switchboard;

namespace Bentley.MicroStation.MaterialControl
{
    public class ApplicationStateIO
    {
        /// <summary>
        /// Returns null when applicationName is null, when reading a file that does not exist, or
        /// when opening throws an IOException. Otherwise the caller owns the open stream and must
        /// close it.
        /// </summary>
        protected static System.IO.Stream OpenDefaultStream
        (
            string              applicationName,
            [System.Runtime.InteropServices.MarshalAs (System.Runtime.InteropServices.UnmanagedType.U1)]
            bool readOnly,
            string              fileExtension
        )
        {
            System.IO.FileMode  fileMode;
            System.IO.FileAccess fileAccess;

            if (null != applicationName)
            {
                string userConfigDir;
                string applicationFileName = applicationName;
                // FileMode.Create truncates any existing state file, so a write replaces the
                // previous contents completely.
                if (!readOnly)
                {
                    fileMode    = FileMode.Create;
                    fileAccess  = FileAccess.Write;
                }
                else
                {
                    fileMode    = FileMode.Open;
                    fileAccess  = FileAccess.Read;
                }

                userConfigDir = StandardFileLocations.LocalUserApplicationDataPath;
                // The "prefs" subfolder is only used when it already exists; it is never created
                // here.
                string potentialPrefsDir = System.IO.Path.Combine (userConfigDir, "prefs");
                if (System.IO.Directory.Exists (potentialPrefsDir))
                    userConfigDir = potentialPrefsDir;

                // With a null extension the file name is the bare application name, e.g.
                // "MaterialControlState"; passing ".xml" gives "MaterialControlState.xml".
                if (null != fileExtension)
                    applicationFileName = applicationName + fileExtension;
                string stateFilePath = System.IO.Path.Combine (userConfigDir, applicationFileName);
                // A write does not need an existing file, but a read checks first, so a missing
                // file returns null instead of throwing. Only IOException and its subclasses are
                // caught here; others, such as UnauthorizedAccessException, reach the caller.
                if (!readOnly || System.IO.File.Exists (stateFilePath))
                    try
                    {
                        return new System.IO.FileStream (stateFilePath, fileMode, fileAccess);
                    }
                    catch (System.IO.IOException)
                    {
                    }
            }
            return null;
        }

        /// <summary>
        /// When the stream cannot be opened, nothing is written and the caller gets no signal of
        /// it.
        /// </summary>
        public static void WriteToBinaryStream
        (
            string                  applicationName,
            IECInstance             instance
        )
        {
            System.IO.Stream writeStream = OpenDefaultStream (applicationName, false, null);
            if (null != writeStream)
            {
                ECInstanceBinaryWriter instanceWriter = new ECInstanceBinaryWriter ();
                instanceWriter.SerializeInstance (writeStream, instance);
                writeStream.Close ();
            }
        }
        /// <summary>
        /// Pairs with WriteToBinaryStream through the same extensionless file name. Any exception
        /// from the binary reader is caught and turned into a null result.
        /// </summary>
        public static IECInstance ReadFromBinaryStream
        (
            string                  applicationName,
            IECSchema               schema
        )
        {
            IECInstance instance = null;
            System.IO.Stream readStream = OpenDefaultStream (applicationName, true, null);
            if (null == readStream)
                return null;

            // Invalid IECInstances may have been written to the stream on dispose, so we explicitly
            // check for a 0 length file and do not atempt to deserialize in that case.
            if (0 == readStream.Length)
            {
                readStream.Close ();
                return null;
            }

            try
            {
                ECInstanceBinaryReader instanceReader = new ECInstanceBinaryReader ();
                instance = instanceReader.DeserializeInstance (readStream, schema);
            }
            catch (System.Exception)
            {
                instance = null;
            }
            // The stream is closed whether deserialization succeeded or failed, since both paths
            // reach here.
            readStream.Close ();

            return instance;
        }

        public static void WriteToXMLStream
        (
            string                  applicationName,
            IECInstance             instance
        )
        {
            // Writes to "<applicationName>.xml", a separate file from the binary form.
            System.IO.Stream writeStream = OpenDefaultStream (applicationName, false, ".xml");
            if (null != writeStream)
            {
                XmlTextWriter xmlWriter = new XmlTextWriter (writeStream, System.Text.UTF8Encoding.UTF8);
                if (null != xmlWriter)
                {
                    xmlWriter.Formatting = Formatting.Indented;
                    xmlWriter.Indentation = 2;
                    // WriteStartDocument(true) writes an XML declaration marked standalone. The
                    // two comments follow, and then the serialized instance is written raw, so
                    // xmlWriter neither escapes nor re-indents it.
                    xmlWriter.WriteStartDocument (true);
                    xmlWriter.WriteComment (String.Format ("Examplesoft {0} Configuration File.", applicationName));
                    xmlWriter.WriteComment ("Modifying this file may render it invalid.");
                    xmlWriter.WriteRaw ("\n");

                    ECInstanceXmlStringWriter xmlStringWriter = new ECInstanceXmlStringWriter ();
                    xmlWriter.WriteRaw (xmlStringWriter.Serialize (instance));
                    // Flushing before Close makes sure the buffered text reaches writeStream
                    // before the file is closed.
                    xmlWriter.Flush ();
                    xmlWriter.Close ();
                }
                writeStream.Close ();
            }
        }
        /// <summary>
        /// Unlike the binary reader, this catches only XmlException; any other exception from
        /// deserialization reaches the caller.
        /// </summary>
        public static IECInstance ReadFromXMLStream
        (
            string                  applicationName,
            IECSchema               schema
        )
        {
            IECInstance instance = null;
            System.IO.Stream readStream = OpenDefaultStream (applicationName, true, ".xml");
            if (null == readStream)
                return null;

            // Invalid IECInstances may have been written to the stream on dispose, so we explicitly
            // check for a 0 length file and do not atempt to deserialize in that case.
            if (0 == readStream.Length)
            {
                readStream.Close ();
                return null;
            }

            try
            {
                ECInstanceXmlStreamReader    instanceReader = new ECInstanceXmlStreamReader (schema, readStream);
                instance = instanceReader.Deserialize ();
            }
            catch (System.Xml.XmlException)
            {
                instance = null;
            }
            readStream.Close ();

            return instance;
        }
    }
}
