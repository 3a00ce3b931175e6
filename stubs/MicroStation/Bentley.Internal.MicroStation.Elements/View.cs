// Stand-in for Bentley.Internal.MicroStation.Elements.View (MicroStation host API): a saved view element; its
// non-model (record property nonmodel=NAME) is the model it lives in, if any. Its level mask has one entry, the
// master model's levels, those named in record property levelsoff=NAME;NAME off.
using Bentley.Internal.MicroStation;
using System;
using System.Linq;
using Bentley.Internal.MicroStation.WinForms;
using HostStandIn;

namespace Bentley.Internal.MicroStation.Elements
{
    public class View : Element, ILevelMaskHost
    {
        internal View(ElementRecord record) : base(record) { }

        string[] LevelsOff => Record.Properties.TryGetValue("levelsoff", out var off)
            ? off.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];

        public LevelMaskTreeHandle GetLevelMask() =>
            new LevelMaskTreeHandle(new[] { new LMTreeEntry(0, Settings.LevelNames().Select((name, i) =>
                new LevelNameValueHolder((ulong)i + 1, name, !LevelsOff.Contains(name))), LMReferenceState.ReferenceDisplayCapableBackground) });

        public void SetLevelMask(LevelMaskTreeHandle levelMask) =>
            Record.Properties["levelsoff"] = string.Join(";", levelMask.Entries.Where(e => e.AttachmentID == 0)
                .SelectMany(e => e.GetLevelNameValueList().Cast<LevelNameValueHolder>()).Where(l => !l.State).Select(l => l.Name));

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
