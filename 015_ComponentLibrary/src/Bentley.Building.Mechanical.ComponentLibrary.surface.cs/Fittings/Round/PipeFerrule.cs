/*
 * Declares a ferrule that adds nothing of its own and takes all its setup and drawing from
 * NipplePipe.
 */
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
    public class PipeFerrule : NipplePipe
    {
        public PipeFerrule() : base() { }
    }
}
