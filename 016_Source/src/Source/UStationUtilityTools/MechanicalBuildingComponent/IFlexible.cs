using Bentley.Geometry;

 namespace Bentley.Building.Mechanical.Components {
    /// <summary>
    /// This is an interface implemented by a class that has a path.
    /// This path will be used to create single or double lines.
    /// </summary>
    public interface IFlexible {        
        /// <summary>
        /// Settable, so the path that drives the single or double lines can be replaced later.
        /// </summary>
        ElementHolder PathElement {
            get; set;
        }

  }
}
