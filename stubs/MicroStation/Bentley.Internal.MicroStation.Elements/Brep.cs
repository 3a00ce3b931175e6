// Stand-in for Bentley.Internal.MicroStation.Elements.Brep (MicroStation host API): a smart solid/surface (Parasolid body) element, a cell-typed element here; its faces'
// material attachments in record property faceattachments=PALETTE:MATERIAL;... .
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Bentley.Geometry;
using HostStandIn;

namespace Bentley.Internal.MicroStation.Elements
{
    public class Brep : Cell, IElementVolume
    {
        internal Brep(ElementRecord record) : base(record) { }

        string[] FaceAttachments => Record.Get("faceattachments", string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

        public int GetFaceAttachmentCount() => FaceAttachments.Length;
        /// <summary>The number of faces the attachment is on (record property facecount_N, 1).</summary>
        public int GetFaceAttachmentCountAtIndex(int index) => Record.GetInt("facecount_" + index, 1);
        public string GetFaceAttachment(int index) => index >= 0 && index < FaceAttachments.Length ? FaceAttachments[index] : null;

        // IElementVolume
        public double Volume => Record.GetDouble("volume");
        public double SurfaceArea => Record.GetDouble("surfacearea");

    }
}
