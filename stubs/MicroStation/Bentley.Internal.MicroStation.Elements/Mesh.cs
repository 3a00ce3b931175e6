// Stand-in for Bentley.Internal.MicroStation.Elements.Mesh (MicroStation host API): a polyface mesh: its vertices are the record's points, its faces record property
// faces=1,2,3;1,3,4 (1-based vertex indices); per-vertex colours vertexcolors=I;I;..., normals normals=x,y,z;...,
// parameters params=u,v;...; the face and vertex the pane looks at are kept in currentface/currentvertex.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Bentley.Geometry;
using HostStandIn;

namespace Bentley.Internal.MicroStation.Elements
{
    public class Mesh : Element, IElementVolume
    {
        internal Mesh(ElementRecord record) : base(record) { }

        List<int[]> Faces => Record.Get("faces", string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(f => f.Split(',').Select(i => int.Parse(i, CultureInfo.InvariantCulture) - 1).ToArray()).ToList();
        string[] List(string key) => Record.Get(key, string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        static double[] Numbers(string text) => text.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
        int[] CurrentFace => Faces.Count == 0 ? new int[0] : Faces[System.Math.Min(FaceIndex, Faces.Count - 1)];

        public int FaceCount => Faces.Count;
        public int VertexCount => Record.Points.Count;
        public int FaceIndex { get { return Record.GetInt("currentface"); } set { if (value < 0 || value >= FaceCount) throw new ArgumentOutOfRangeException(nameof(value)); Record.SetInt("currentface", value); } }
        public int VertexIndex { get { return Record.GetInt("currentvertex"); } set { if (value < 0 || value >= VertexCount) throw new ArgumentOutOfRangeException(nameof(value)); Record.SetInt("currentvertex", value); } }
        public DPoint3d CurrentVertex { get { return Record.PointAt(VertexIndex); } set { Record.SetPointAt(VertexIndex, value); } }
        public int CurrentFaceSize => CurrentFace.Length;
        public int GetVertexIndexInCurrentFace(int index) => CurrentFace[index];
        public DPoint3d GetVertexInCurrentFace(int index) => Record.PointAt(CurrentFace[index]);
        public void SetVertexInCurrentFace(DPoint3d point, int index) => Record.SetPointAt(CurrentFace[index], point);

        public bool HasColors => Record.Properties.ContainsKey("vertexcolors");
        public bool HasNormals => Record.Properties.ContainsKey("normals");
        public bool HasParameters => Record.Properties.ContainsKey("params");
        /// <summary>The colour index of vertex N of the face; -1 when the mesh has no colours.</summary>
        public int GetColorIndexInCurrentFace(int index) => HasColors ? int.Parse(List("vertexcolors")[CurrentFace[index]], CultureInfo.InvariantCulture) : -1;
        public int GetNormalIndexInCurrentFace(int index) => CurrentFace[index];
        public int GetParameterIndexInCurrentFace(int index) => CurrentFace[index];
        public bool AreFaceColorIndicesConstant => !HasColors || Enumerable.Range(0, CurrentFaceSize).Select(GetColorIndexInCurrentFace).Distinct().Count() <= 1;
        public bool AreFaceNormalIndicesConstant => !HasNormals || CurrentFace.Select(i => List("normals")[i]).Distinct().Count() <= 1;
        public bool AreFaceParameterIndicesConstant => !HasParameters || CurrentFace.Select(i => List("params")[i]).Distinct().Count() <= 1;

        public ElementColor GetColorInCurrentFace(int index)
        {
            var color = new ElementColor();
            color.SetIndex(GetColorIndexInCurrentFace(index), GetModelReference());
            return color;
        }

        public DPoint3d GetNormalInCurrentFace(int index) { var n = Numbers(List("normals")[CurrentFace[index]]); return new DPoint3d(n[0], n[1], n[2]); }
        public DPoint2d GetParameterInCurrentFace(int index) { var p = Numbers(List("params")[CurrentFace[index]]); return new DPoint2d(p[0], p[1]); }

        // Edges: an edge used by one face is a boundary edge, by two an interior one; hidden edges: record property hiddenedges.
        Dictionary<(int, int), int> EdgeUses()
        {
            var uses = new Dictionary<(int, int), int>();
            foreach (var face in Faces)
                for (int i = 0; i < face.Length; i++)
                {
                    int a = face[i], b = face[(i + 1) % face.Length];
                    var key = a < b ? (a, b) : (b, a);
                    uses[key] = uses.TryGetValue(key, out var n) ? n + 1 : 1;
                }
            return uses;
        }

        public int BoundaryEdgeCount => EdgeUses().Count(e => e.Value == 1);
        public int InteriorEdgeCount => EdgeUses().Count(e => e.Value > 1);
        public int HiddenEdgeCount => Record.GetInt("hiddenedges");
        public int VisibleEdgeCount => EdgeUses().Count - HiddenEdgeCount;
        public bool EnclosesVolume => FaceCount > 0 && BoundaryEdgeCount == 0;
        public bool HasEstimatedVolume => Record.GetBool("estimatedvolume");
        public bool IsPlanar => Planarity.IsPlanar(Enumerable.Range(0, VertexCount).Select(Record.PointAt).ToList(), 1e-9);
        public double SurfaceArea => Faces.Sum(f => Planarity.Area(f.Select(Record.PointAt).ToList()));

        /// <summary>The volume a closed mesh encloses (sum of signed tetrahedra); 0 when open.</summary>
        public double Volume
        {
            get
            {
                if (!EnclosesVolume) return 0.0;
                double volume = 0;
                foreach (var face in Faces)
                    for (int i = 1; i + 1 < face.Length; i++)
                    {
                        var a = Record.PointAt(face[0]); var b = Record.PointAt(face[i]); var c = Record.PointAt(face[i + 1]);
                        volume += (a.X * (b.Y * c.Z - b.Z * c.Y) - a.Y * (b.X * c.Z - b.Z * c.X) + a.Z * (b.X * c.Y - b.Y * c.X)) / 6.0;
                    }
                return System.Math.Abs(volume);
            }
        }

        // DWG forms: a single 3- or 4-sided face is a 3D face (edge visibility record properties edge1..edge4); a mesh with
        // record property gridrows=N is a polygon mesh of N rows.
        public bool IsPossibleDwg3dFace => FaceCount == 1 && (CurrentFaceSize == 3 || CurrentFaceSize == 4);
        public bool Dwg3dFaceVisibilityEdge1 => Record.GetBool("edge1", true);
        public bool Dwg3dFaceVisibilityEdge2 => Record.GetBool("edge2", true);
        public bool Dwg3dFaceVisibilityEdge3 => Record.GetBool("edge3", true);
        public bool Dwg3dFaceVisibilityEdge4 => Record.GetBool("edge4", true);
        public bool IsPossibleDwgPolygonMesh => Record.Properties.ContainsKey("gridrows");
        public int DwgPolygonMeshRowCount => Record.GetInt("gridrows");
        public int DwgPolygonMeshColumnCount => Record.GetInt("gridrows") == 0 ? 0 : VertexCount / Record.GetInt("gridrows");
        public bool DwgPolygonMeshRowsClosed => Record.GetBool("gridrowsclosed");
        public bool DwgPolygonMeshColumnsClosed => Record.GetBool("gridcolumnsclosed");

    }
}
