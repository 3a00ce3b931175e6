// Joins 002_DGNCommonGeometryApp to the host: other applications hand MicroStation elements to its converters. These
// key-ins do it for an element of the active model:
//   host cg ID                   converts the element to common geometry (Out.ElemHandleToCG) and prints it
//   host cg copy ID [dx,dy,dz]   converts it and adds the geometry back, moved by dx,dy,dz (AddGeometryToCurrentModel)
//   host cg cache ID MODEL       converts it and adds the geometry to the cache of model MODEL (AddGeometryToDgnCache)
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using Bentley.DGNCommonGeometry;
using Bentley.Geometry;
using Bentley.Geometry.Common;
using Bentley.Ustn.Element;
using HostStandIn;

namespace Host.Joins
{
    public static class CommonGeometryJoin
    {
        static unsafe IGeometry ToCG(string id)
        {
            var element = Session.ActiveModel.Find(long.Parse(id, CultureInfo.InvariantCulture));
            if (element == null) throw new ArgumentException("no element " + id);
            var eh = NativeMethods.ElemHandleOf(element);
            // The descriptor is freed in finally, so it is released whether the conversion returns
            // or throws.
            try { return Out.ElemHandleToCG(&eh, null); }
            finally { NativeMethods.mdlElmdscr_freeAll(&eh.descr); }
        }

        static string Describe(object value)
        {
            if (value == null) return "none";
            if (value is DPoint3d p) return p.ToString();
            // Takes the most specific geometry interface, meaning the one that extends the most
            // interfaces. First throws when the value implements none from that namespace.
            var kind = value.GetType().GetInterfaces().Where(i => i.Namespace == "Bentley.Geometry.Common" && i.Name != "IExtendable")
                .OrderByDescending(i => i.GetInterfaces().Length).First().Name;
            var parts = value.GetType().GetInterfaces().Where(i => i.Name == kind).SelectMany(i => i.GetProperties().Select(pi => pi.Name + "=" + DescribeMember(pi.GetValue(value)))
                .Concat(i.GetMethods().Where(m => m.GetParameters().Length == 0 && !m.IsSpecialName).Select(m => m.Name + "=" + DescribeMember(m.Invoke(value, null)))));
            return kind + "(" + string.Join(" ", parts) + ")";
        }

        static string DescribeMember(object value) => value is IEnumerable list && !(value is string)
            ? "[" + string.Join(" ", list.Cast<object>().Select(Describe)) + "]"
            : value is double d ? d.ToString("0.####", CultureInfo.InvariantCulture) : value is IGeometry || value is DPoint3d ? Describe(value) : Convert.ToString(value, CultureInfo.InvariantCulture);

        [HostKeyin("host cg")]
        public static void Show(string unparsed) => Session.Out.WriteLine(Describe(ToCG(unparsed.Trim())));

        [HostKeyin("host cg copy")]
        public static unsafe void Copy(string unparsed)
        {
            var words = unparsed.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Missing components count as zero and extra ones are dropped, so "5,2" gives a move
            // of 5,2,0.
            var move = (words.Length > 1 ? words[1] : "0,0,0").Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).Concat(new double[3]).ToArray();
            var transform = DTransform3d.Identity;
            transform.Translation = new DVector3d(move[0], move[1], move[2]);
            var g = ToCG(words[0]);
            if (g == null || !GeometryToMicroStation.AddGeometryToCurrentModel(g, &transform, null))
                Session.Out.WriteLine("element " + words[0] + " has no common geometry");
        }

        [HostKeyin("host cg cache")]
        public static unsafe void AddToCache(string unparsed)
        {
            var words = unparsed.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            var model = Session.ActiveFile.Models.FirstOrDefault(m => words.Length > 1 && m.Name == words[1]);
            if (model == null) { Session.Out.WriteLine("no model " + (words.Length > 1 ? words[1] : "")); return; }
            var g = ToCG(words[0]);
            if (g == null || !GeometryToMicroStation.AddGeometryToDgnCache(g, Mdl.mdlModelRef_getCache(Mdl.ModelRefOf(model))))
                Session.Out.WriteLine("element " + words[0] + " has no common geometry");
        }
    }
}
