using System;
using System.Collections.Generic;
using Bentley.Ustn;
using static Module1;

namespace Bentley.DGNECPlugin
{
    /// <summary>
    /// Per design file: the model refs the plugin found for the file's models, by model id, and the connections that
    /// found them.
    /// </summary>
    internal unsafe class MSDgnFileInfo
    {
        static Dictionary<IntPtr, MSDgnFileInfo> s_fileInfos = new Dictionary<IntPtr, MSDgnFileInfo> ();

        MSDgnFile* m_file;
        Dictionary<int, IntPtr> m_modelRefs = new Dictionary<int, IntPtr> ();
        Dictionary<int, DgnRepositoryConnection> m_finders = new Dictionary<int, DgnRepositoryConnection> ();

        MSDgnFileInfo (MSDgnFile* file)
        {
            m_file = file;
        }

        internal static MSDgnFileInfo GetOrCreate (MSDgnFile* file)
        {
            MSDgnFileInfo fileInfo;
            if (!s_fileInfos.TryGetValue ((IntPtr)file, out fileInfo))
                s_fileInfos[(IntPtr)file] = fileInfo = new MSDgnFileInfo (file);
            return fileInfo;
        }

        /// <summary>
        /// The model ref found before for that model of the file; null when none was.
        /// </summary>
        internal DgnModelRef* GetModelRefFromCache (MSDgnFile* file, int modelId)
        {
            IntPtr modelRef;
            return m_modelRefs.TryGetValue (modelId, out modelRef) ? (DgnModelRef*)modelRef : null;
        }

        /// <summary>
        /// The model ref of that model of the file: the one found before, the connection's root model, or the model ref
        /// of the model's cache in the file (remembered for the connection).
        /// </summary>
        internal DgnModelRef* GetModelRef (DgnRepositoryConnection dgnConnection, int modelId)
        {
            DgnModelRef* modelRef = GetModelRefFromCache (m_file, modelId);
            if (null != modelRef)
                return modelRef;

            DgnModelRef* rootModel = dgnConnection.RootModel;
            if (mdlModelRef_getModelID (rootModel) == modelId && (MSDgnFile*)mdlModelRef_getDgnFile (rootModel) == m_file)
                return rootModel;

            DgnFile* dgnFile = (DgnFile*)m_file;
            modelRef = mdlModelRef_findFromCacheInFile (dgnFileObj_getModelCache (dgnFile, modelId, 0), dgnFile);
            if (null != modelRef)
                {
                m_modelRefs[modelId] = (IntPtr)modelRef;
                m_finders[modelId] = dgnConnection;
                }
            return modelRef;
        }

        /// <summary>
        /// Forgets the model refs a closing connection found.
        /// </summary>
        internal static void OnConnectionDisposed (DgnRepositoryConnection dgnConnection)
        {
            foreach (MSDgnFileInfo fileInfo in s_fileInfos.Values)
                foreach (KeyValuePair<int, DgnRepositoryConnection> finder in new List<KeyValuePair<int, DgnRepositoryConnection>> (fileInfo.m_finders))
                    if (finder.Value == dgnConnection)
                        {
                        fileInfo.m_modelRefs.Remove (finder.Key);
                        fileInfo.m_finders.Remove (finder.Key);
                        }
        }

        /// <summary>
        /// Forgets a deleted model.
        /// </summary>
        internal static void OnModelDeleted (DgnModelRef* modelRef)
        {
            foreach (MSDgnFileInfo fileInfo in s_fileInfos.Values)
                foreach (KeyValuePair<int, IntPtr> entry in new List<KeyValuePair<int, IntPtr>> (fileInfo.m_modelRefs))
                    if (entry.Value == (IntPtr)modelRef)
                        {
                        fileInfo.m_modelRefs.Remove (entry.Key);
                        fileInfo.m_finders.Remove (entry.Key);
                        }
        }
    }
}
