/*
 * Resolves EC schemas from XML files in a list of directories the caller fills through
 * Directories, caching each deserialized schema in memory. LocateSchema checks the cache first
 * and, on a miss, calls locateSchemaByFile. That method turns the match type into a file name
 * pattern and searches each directory's top level in list order, stopping at the first file that
 * deserializes. While Directories is empty, no file lookup can find anything.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.XML;

namespace Bentley.Plant.Utilities
{
  class CustomSchemaFileLocator : IECSchemaLocater
  {
    private List<String> m_directoryList = new List<String>();
    /// <summary>
    /// The cache key is the name, major, minor and match type joined with no separator: "Plant", 1,
    /// 0, Exact gives "Plant10Exact".
    /// </summary>
    private Dictionary<string, IECSchema> m_schemas = new Dictionary<string, IECSchema>();

    public CustomSchemaFileLocator()
    {
    }

    public int GetPriority(object context)
    {
      // The priority is fixed and ignores the context.
      return 110000;
    }

    private IECSchema locateSchemaByFile(
      String schemaName,
      Int32 versionMajor,
      Int32 versionMinor,
      SchemaMatchType matchType,
      IECSchema parentSchema,
      Object context
      )
    {
      IECSchema schema = null;
      ECSchemaXmlStreamReader reader = null;

      {
        string fileNameTemplate = GetFileNameTemplate(
                                    schemaName,
                                    versionMajor,
                                    versionMinor,
                                    matchType
                                    );

        // Directories are tried in list order, so the first directory holding a readable matching
        // file decides the result.
        List<string> dirs = Directories;
        foreach (string dir in dirs)
        {
          string[] fileNames = Directory.GetFiles(
                                 dir,
                                 fileNameTemplate,
                                 SearchOption.TopDirectoryOnly
                                 );
          foreach (string fileName in fileNames)
          {
            // If a file fails to open or deserialize, the exception is swallowed, schema stays
            // null and the next matching file is tried.
            try
            {
              var fileStream = new FileStream(
                                 fileName,
                                 FileMode.Open,
                                 FileAccess.Read,
                                 FileShare.Read
                                 );
              reader = new ECSchemaXmlStreamReader(fileStream);
              schema = reader.Deserialize();
              // If Add throws because the key already exists, the catch swallows it, and schema,
              // already assigned, is still returned.
              m_schemas.Add(schemaName + versionMajor.ToString() + versionMinor.ToString() + matchType.ToString(), schema);
            }
            catch (Exception e)
            {
              string exceptionMessage = e.Message;
              string innerExceptionMessage = string.Empty;
              if (null != e.InnerException)
              {
                innerExceptionMessage = "\r\n" + e.InnerException.Message;
              }
            }
            finally
            {
              if (null != reader)
              {
                reader.Close();
              }
            }
            // A found schema ends both the file loop and the directory loop.
            if (null != schema) break;
          }
          if (null != schema) break;
        }
      }
      return schema;
    }

    public IECSchema LocateSchema(
      String schemaName,
      Int32 versionMajor,
      Int32 versionMinor,
      SchemaMatchType matchType,
      IECSchema parentSchema,
      Object context
      )
    {
      IECSchema schema = null;

      // On a miss, TryGetValue leaves schema null, which sends the lookup to the files.
      m_schemas.TryGetValue(schemaName + versionMajor.ToString() + versionMinor.ToString() + matchType.ToString(), out schema);
      if(null == schema)
      {
          schema = locateSchemaByFile(
                    schemaName,
                    versionMajor,
                    versionMinor,
                    matchType,
                    parentSchema,
                    context
                    );
      }

      return schema;
    }

    /// <summary>
    /// Exact uses the full formatted schema name. LatestReadCompatible pads the major version to
    /// two digits, so "Plant", 1 gives "Plant.01.*.ecschema.xml". Latest gives
    /// "Plant.*.*.ecschema.xml". Any other match type leaves the template null.
    /// </summary>
    private string GetFileNameTemplate(
      string schemaName,
      Int32 versionMajor,
      Int32 versionMinor,
      SchemaMatchType matchType
      )
    {
      string fileNameTemplate = null;
      if (SchemaMatchType.Exact == matchType)
      {
        fileNameTemplate = string.Format(
          "{0}.ecschema.xml",
          ECObjects.ECObjects.FormatFullSchemaName(schemaName, versionMajor, versionMinor)
          );
      }
      else if (SchemaMatchType.LatestReadCompatible == matchType)
      {
        fileNameTemplate = string.Format(
          "{0}.{1:00}.*.ecschema.xml",
          schemaName,
          versionMajor
          );
      }
      else if (SchemaMatchType.Latest == matchType)
      {
        fileNameTemplate = string.Format(
          "{0}.*.*.ecschema.xml",
          schemaName
          );
      }

      return fileNameTemplate;
    }

    public List<String> Directories
    {
      get
      {
        // The list is recreated if it was set to null, so callers always get a list they can add
        // to.
        if (null == m_directoryList)
        {
          m_directoryList = new List<String>();
        }
        return m_directoryList;
      }
    }

    /// <summary>
    /// Always returns a one-element array. It holds the path of the last match found across all
    /// directories, or an empty string if none matched. If two directories both contain the file,
    /// the second directory's path wins, because each match overwrites the same slot.
    /// </summary>
    protected String[] GetFiles(IECSchema schema)
    {
      String[] theFiles = new String[1];
      theFiles[0] = string.Empty;
      String[] dirFiles;
      String filename;

      filename = schema.FullName + ".ecschema.xml";
      List<String> dirs = Directories;
      foreach (String dir in dirs)
      {
        dirFiles = Directory.GetFiles(dir, filename, SearchOption.TopDirectoryOnly);
        if (0 < dirFiles.Length)
        {
          for (int i = 0; i < dirFiles.Length; i++)
          {
            theFiles[theFiles.Length - 1] = dirFiles[i];
          }
        }
      }
      return theFiles;
    }
  }
}
