/*
 * Schema locater bound to one design file: the constructor keeps that file's first model reference
 * in m_modelRef, and GetPriority returns 0 whatever context it is given.
 */
using global::System;

namespace Bentley.MicroStation.Templates.Support
{
    internal partial class ElementTemplateStoredSchemaLocator : Bentley.ECObjects.Schema.IECSchemaLocater
    {
        private unsafe Bentley.Ustn.DgnModelRef* m_modelRef;

        private bool m_locating;

        public unsafe ElementTemplateStoredSchemaLocator(Bentley.DgnFile* dgnFileP)
        {
            m_modelRef = global::Module1.msDgnFile_getFirstModelRef(dgnFileP);
        }

        public virtual int GetPriority(object context)
        {
            return 0;
        }
    }
}
