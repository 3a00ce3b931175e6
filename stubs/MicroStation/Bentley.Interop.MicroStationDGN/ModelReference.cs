// Stand-in for Bentley.Interop.MicroStationDGN.ModelReference (MicroStation COM automation): a model of the host
// stand-in's design file: its elements, its reference attachments and its native model pointer.
using System.Runtime.CompilerServices;
using HostStandIn;

namespace Bentley.Interop.MicroStationDGN
{
    public class ModelReference
    {
        static readonly ConditionalWeakTable<ModelRecord, Attachments> attachments = new ConditionalWeakTable<ModelRecord, Attachments>();

        public ModelReference(ModelRecord model) { Model = model; }

        public ModelRecord Model { get; }
        public virtual DesignFile DesignFile => new DesignFile(Model.File);
        public Attachments Attachments => attachments.GetValue(Model, m => new Attachments());

        /// <summary>Adds the element (a new one) to the model.</summary>
        public void AddElement(Element element) => Model.Add(element.Record);

        /// <summary>The model's native pointer (the host's model ref of the model), 64 bits wide as on a 64-bit host.</summary>
        public unsafe long MdlModelRefP() => (long)global::Mdl.ModelRefOf(Model);
    }
}
