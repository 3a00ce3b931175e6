/*
 * Holds the filter settings for an auto area search: a mode, which models to search, fixed-size
 * flag arrays for colors, weights, line styles and element types, and lists of level, reference,
 * cell and named view names. Callers fill the arrays and lists in place through getter-only
 * properties, since none of them can be replaced. Clear restores the defaults, and Clone produces
 * a copy that shares no array or list with the source.
 */
using System; 
using System.Collections.Generic;
 
namespace Bentley.MicroStation.Print
{
    /// <summary>
    /// Class to define AutoArea settings.
    /// </summary>
    public sealed class SettingsAutoArea : System.ICloneable
    {
        /// <summary>
        /// These sizes fix the index range of each flag array. For example, Colors accepts indices
        /// 0 to 255, and any index beyond that throws IndexOutOfRangeException.
        /// </summary>
        const int ColorsArraySize = 256;
        const int WeightsArraySize = 32;
        const int StylesArraySize = 8;
        const int TypesArraySize = 128;

        /// <summary>
        /// These arrays are allocated once in the constructor and never replaced, so references
        /// handed out by the getters stay valid for the life of the object.
        /// </summary>
        private bool[] m_colors;
        private bool[] m_weights;
        private bool[] m_styles;
        private bool[] m_types;

        private List<string> m_levels;
        private List<string> m_references;
        private List<string> m_cellNames;
        private List<string> m_namedViews;

        public AutoAreaMode Mode;

        public bool SearchMasterModel;
        public bool SearchReferences;

        /// <summary>
        /// Each defined flag is stored apart from its array. Nothing here derives it from the array
        /// contents, so callers must set it themselves.
        /// </summary>
        public bool IsColorsDefined;
        public bool IsWeightsDefined;
        public bool IsStylesDefined;
        public bool IsTypesDefined;

        /// <summary>
        /// The defaults are Fit mode with both the master model and the references searched. All
        /// flag arrays start false and all lists start empty.
        /// </summary>
        public SettingsAutoArea()
        {
            Mode = AutoAreaMode.Fit;
            SearchMasterModel = true;
            SearchReferences = true;

            m_colors = new bool[ColorsArraySize];
            m_weights = new bool[WeightsArraySize];
            m_styles = new bool[StylesArraySize];
            m_types = new bool[TypesArraySize];

            m_levels = new List<string>();
            m_references = new List<string>();
            m_cellNames = new List<string>();
            m_namedViews = new List<string>();
        }

        /// <summary>
        /// Color array.
        /// </summary>
        public bool[] Colors
        {
            // Returns the live array, not a copy, so writes through it change this object.
            get
            {
                return m_colors;
            }
        }

        /// <summary>
        /// Weights array.
        /// </summary>
        public bool[] Weights
        {
            get
            {
                return m_weights;
            }
        }

        /// <summary>
        /// Line style array.
        /// </summary>
        public bool[] Styles
        {
            get
            {
                return m_styles;
            }
        }

        /// <summary>
        /// Element type array.
        /// </summary>
        public bool[] Types
        {
            get
            {
                return m_types;
            }
        }


        /// <summary>
        /// Returns the live list, so adding names here changes this object's settings.
        /// </summary>
        public IList<string> Levels
        {
            get
            {
                return m_levels;
            }
        }

        public IList<string> References
        {
            get
            {
                return m_references;
            }
        }

        /// <summary>
        /// List of cell names.
        /// </summary>
        public IList<string> CellNames
        {
            get
            {
                return m_cellNames;
            }
        }

        public IList<string> NamedViews
        {
            get
            {
                return m_namedViews;
            }
        }

        /// <summary>
        /// Clears the object.
        /// </summary>
        public void Clear()
        {
            // Restores the same mode and search defaults the constructor sets and clears the four
            // defined flags. It empties the name lists in place, so list references obtained
            // earlier see the empty lists.
            Mode = AutoAreaMode.Fit;
            SearchMasterModel = true;
            SearchReferences = true;

            IsColorsDefined = false;
            IsWeightsDefined = false;
            IsStylesDefined = false;
            IsTypesDefined = false;

            m_levels.Clear();
            m_references.Clear();
            m_cellNames.Clear();
            m_namedViews.Clear();
        }

        /// <summary>
        /// Creates a clone of this object.
        /// </summary>
        /// <returns>Clone of this object.</returns>
        public object Clone()
        {
            // The new object gets its own arrays and lists from its constructor. The steps below
            // overwrite its defaults with this object's values.
            SettingsAutoArea result = new SettingsAutoArea();

            result.Mode = this.Mode;

            result.SearchMasterModel = this.SearchMasterModel;
            result.SearchReferences = this.SearchReferences;

            result.IsColorsDefined = this.IsColorsDefined;
            // Array.Copy fills the clone's separate array, so later flag changes on either object
            // do not affect the other.
            Array.Copy(m_colors, result.Colors, ColorsArraySize);

            result.IsWeightsDefined = this.IsWeightsDefined;
            Array.Copy(m_weights, result.Weights, WeightsArraySize);

            result.IsStylesDefined = this.IsStylesDefined;
            // Copies all 8 entries, which is the full StylesArraySize length.
            Array.Copy(m_styles, result.Styles, 8);

            result.IsTypesDefined = this.IsTypesDefined;
            Array.Copy(m_types, result.Types, TypesArraySize);

            // Names are added one at a time into the clone's own lists. The strings are shared,
            // but strings are immutable, so the two objects still change independently.
            for (int i = 0; i < m_levels.Count; i++)
                result.Levels.Add(m_levels[i]);

            for (int i = 0; i < m_references.Count; i++)
                result.References.Add(m_references[i]);

            for (int i = 0; i < m_cellNames.Count; i++)
                result.CellNames.Add(m_cellNames[i]);

            for (int i = 0; i < m_namedViews.Count; i++)
                result.NamedViews.Add(m_namedViews[i]);

            return result;
        }
    }
}
