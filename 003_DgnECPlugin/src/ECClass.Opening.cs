using System;
using Bentley.Ustn;

namespace Bentley.DGNECPlugin
	{
	// The constructors of DgnModelRefWrapper that open a named model or a work DGN file.
	partial class DgnModelRefWrapper
		{
		/// <summary>
		/// The model of that name in the active file.
		/// </summary>
		internal unsafe DgnModelRefWrapper (string modelName)
			{
			DgnModelRef* modelRef = null;
			// Either a nonzero status or a null model ref is a failure. m_rootModelP is then left
			// unset.
			if (0 != Module1.mdlModelRef_createWorkingByName (&modelRef, Module1.mdlModelRef_getDgnFile (Module1.mdlModelRef_getActive ()), modelName, 1, 1) || null == modelRef)
				throw Bentley.Exceptions.ThrowingPolicy.Apply (new ArgumentException ("The active file has no model " + modelName + ".", "modelName"));
			m_rootModelP = modelRef;
			}

		/// <summary>
		/// The model of that name in a DGN file opened as a work file (read-only unless the options allow editing);
		/// Close closes the file.
		/// </summary>
		internal unsafe DgnModelRefWrapper (string filePath, string modelName, DgnECConnectionOptions options)
			{
			DgnModelRef* modelRef = null;
			// The file is opened read-only (1) unless the options allow editing.
			int readOnly = options.AllowEditing ? 0 : 1;
			if (0 != Module1.mdlWorkDgn_openFile (&modelRef, filePath, modelName, readOnly) || null == modelRef)
				throw Bentley.Exceptions.ThrowingPolicy.Apply (new System.IO.IOException (Resources.GetLocalizedString (LocalizedStrings.CannotOpenDesignFile) + " " + filePath));
			m_rootModelP = modelRef;
			// This marks the wrapper as owning a work file, which Close closes.
			m_isWorkDgnFile = true;
			s_log.info ("Opened work file " + filePath + ", model " + modelName);
			}
		}
	}
