// Stand-in for Bentley.Internal.MicroStation.MicroStationAPI (MicroStation managed API on element handles given as
// ints and on value model/element references): over the host stand-in's design file, an int element handle is the
// element's id; locks and read-only files do not exist there.
using System;
using System.Linq;
using HostStandIn;

namespace Bentley.Internal.MicroStation
{
    public static unsafe class MicroStationAPI
    {
        static ElementRecord ElementOf(int elementHandle) =>
            HostStandIn.Session.ActiveFile.Models.Select(m => m.Find(elementHandle)).FirstOrDefault(e => e != null);

        public static bool GetElementDescr(int elementHandle) => ElementOf(elementHandle) != null;

        public static bool ElementDescrIsValid(int elementHandle) => ElementOf(elementHandle) != null;

        public static Bentley.IElementRef GetElementDescrElementRef(int elementHandle)
        {
            var element = ElementOf(elementHandle);
            return element == null ? Bentley.IElementRef.Null : new Bentley.IElementRef { ElementId = element.Id, m_value = Bentley.IElementRef.For(element) };
        }

        public static Bentley.Ustn.DgnModelRef GetElementDescrDgnModelRef(int elementHandle)
        {
            var element = ElementOf(elementHandle);
            return element == null ? Bentley.Ustn.DgnModelRef.Null : new Bentley.Ustn.DgnModelRef { m_value = (IntPtr)Mdl.ModelRefOf(element.Model) };
        }

        /// <summary>
        /// Always 0; MicroStation returns nonzero for a locked element.
        /// </summary>
        public static int mdlElementRef_isEffectivelyLocked(Bentley.Ustn.DgnModelRef modelRef, Bentley.IElementRef elementRef, int checkLevel) => 0;

        public static int mdlModelRef_isActiveModel(Bentley.Ustn.DgnModelRef modelRef) =>
            modelRef.m_value != IntPtr.Zero && Mdl.ModelOf((Bentley.Ustn.DgnModelRef*)modelRef.m_value) == HostStandIn.Session.ActiveModel ? 1 : 0;

        /// <summary>
        /// Always 0; MicroStation returns nonzero for read-only models.
        /// </summary>
        public static int mdlModelRef_isReadOnly(Bentley.Ustn.DgnModelRef modelRef) => 0;
    }
}
