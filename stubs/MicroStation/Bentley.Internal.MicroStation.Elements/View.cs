// Stand-in for Bentley.Internal.MicroStation.Elements.View (MicroStation host API): a saved view element; its
// non-model (record property nonmodel=NAME) is the model it lives in, if any.
using Bentley.Internal.MicroStation;
using HostStandIn;

namespace Bentley.Internal.MicroStation.Elements
{
    public class View : Element
    {
        internal View(ElementRecord record) : base(record) { }

        public ModelReference NonModelRef
        {
            get
            {
                if (!Record.Properties.TryGetValue("nonmodel", out var name) || Record.Model == null) return null;
                var model = Record.Model.File.Models.Find(m => m.Name == name);
                return model == null ? null : new ModelReference(model);
            }
        }
    }
}
