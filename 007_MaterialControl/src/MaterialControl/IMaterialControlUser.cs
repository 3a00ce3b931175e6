using System;

namespace Bentley.MicroStation.MaterialControl
{
    /// <summary>
    /// The owner of a MaterialSpecificationControl: told when the user has chosen (or removed) a material.
    /// </summary>
    public interface IMaterialControlUser
    {
        /// <summary>
        /// Takes no arguments, so the chosen or removed material isn't passed here.
        /// </summary>
        void Finished ();
    }
}
