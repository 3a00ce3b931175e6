using System;

using Bentley.ECObjects.Instance;
using Bentley.Ustn.Element;
using USTN.Interop.UstnDotNetInterop;

namespace Bentley.Building.Mechanical.Api
{
    public partial class BMAgendaManager
    {
        /// <summary>
        /// A component copied out of a reference file becomes a component of the active model: its symbology is the
        /// one its named expression gives there.
        /// </summary>
        private unsafe void UpdateSymbologyForRefComponents(AgendaModify modify, EditElemHandle* eehp, IECInstance instance)
        {
            if (AgendaModify.Copy != modify || null == eehp || null == eehp->descr)
                return;

            BMECApi api = BMECApi.Instance;
            BMECObject component = api.CreateBMECObjectForInstance(instance);
            if (ComponentStatus.InReferenceFile != api.GetComponentStatus(component))
                return;

            Bentley.Building.Mechanical.Components.ElementHolder holder = new Bentley.Building.Mechanical.Components.ElementHolder(eehp->descr);
            BMECApi.SetElementSymbology(holder, SymbologyTypeLookup.GetModelSymbology(BMSymbolBasisType.PipingSymbology), component);
        }
    }
}
