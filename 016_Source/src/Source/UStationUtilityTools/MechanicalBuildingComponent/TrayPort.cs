/*
 * A Port whose width, height and end preparation are stored as named properties of the port's
 * underlying instance.
 */
using System;

namespace Bentley.Building.Mechanical.Components
    {
    public class TrayPort : Port
        {
        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="tPort">existing instance of a TrayPort</param>
        public TrayPort (TrayPort tPort)
            : base (tPort)
            {
            }

        /// <summary>
        /// Default Constructor
        /// </summary>
        public TrayPort ()
            : base ("TRAY_PORT")
            {
            }

        /// <summary>
        /// Width maps to OUTSIDE_WIDTH; the getter reads through the base class helper, while the
        /// setter writes straight into _instance through its indexer.
        /// </summary>
        public double Width
            {
            get
                {
                return getDoubleValue ("OUTSIDE_WIDTH");
                }
            set
                {
                _instance["OUTSIDE_WIDTH"].DoubleValue = value;
                }
            }

        /// <summary>
        /// Height uses NOMINAL_HEIGHT, read and written the same way as Width.
        /// </summary>
        public double Height
            {
            get
                {
                return getDoubleValue ("NOMINAL_HEIGHT");
                }
            set
                {
                _instance["NOMINAL_HEIGHT"].DoubleValue = value;
                }
            }

        /// <summary>
        /// END_PREPARATION is held as a string and uses the same read and write paths.
        /// </summary>
        public String EndPreparation
            {
            get
                {
                return getStringValue ("END_PREPARATION");
                }
            set
                {
                _instance["END_PREPARATION"].StringValue = value;
                }
            }
        }
    }
