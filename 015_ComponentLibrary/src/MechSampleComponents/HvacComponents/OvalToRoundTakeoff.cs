/*
 * Builds an HVAC branch fitting that joins an oval main duct to a round run duct, and produces its
 * solid, insulation, end preparations and centerline. Setup reads the dimensions and tap settings
 * from the component's EC instance. ValidateProperties clamps them and writes any corrections
 * back. For inch units, a spec-based lookup then picks the tap length, tap type, device code and
 * description. Setup places the oval main port at the origin and the round run port along +Y.
 * Create3DElements calls Setup, extrudes and cuts the tap body, then appends end preps, centerline
 * and insulation; CreateInsulation reruns it with a larger run diameter while a flag skips Setup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Schema;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical;
using Bentley.ECObjects.Instance;


namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Dimensions live in private fields that Setup refills from the EC instance on every build.
    /// The helpers below read and change those fields instead of taking arguments, so they depend
    /// on being called from Setup in its order.
    /// </summary>
    public class OvalToRoundTakeoff : HvacComponent
    {
        #region Constructors
        // All component subclasses require a constructor to add the ports to the internal ports list.
        public OvalToRoundTakeoff()
        {
            _discipline = (ushort)BMdDiscipline.BMDSCIPLINE_HVAC;

            // Construct Ports
            mainPort = new OvalGasPort();
            // The main port is the oval end with ID 1. Its plain end preparation is fixed here
            // with zero length and size; SetEndprepValues may later give it a nonzero length.
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            mainPort.EndPreparation = "HVAC_PLAIN_END";
            mainPort.isFixedEndprep = true;
            mainPort.EndPreparationLength = 0;
            mainPort.EndPreparationSize =0;

            // The run port is the round end with ID 2. Its end preparation stays unset until
            // SetEndprepValues runs.
            runPort = new RoundGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";

            // Add order matters: Setup reads _ports[0] back as the oval main port and _ports[1] as
            // the round run port.
            _ports.Add(mainPort);
            _ports.Add(runPort);
        }
        #endregion

        #region Properties
        // Start Variables
        bool _initialized;

        // Dimensions
        double ductheight;
        double ductwidth;
        double rundiameter;
        /// <summary>
        /// Distance from the main duct's outer face to the run port along +Y. It is read from
        /// LENGTH and may be replaced by the spec lookup.
        /// </summary>
        double inlinelength;
        /// <summary>
        /// Tap angle in degrees until Setup converts it to radians near its end.
        /// </summary>
        double angle;
        /// <summary>
        /// Extra width along X added to the main end for an angled tap: (inlinelength +
        /// mainPortOffset) * tan(angle), or 0 at exactly 0 and 90 degrees.
        /// </summary>
        double angleExtension;
        /// <summary>
        /// True only while CreateInsulation runs Create3DElements. That pass then skips Setup and
        /// the end-prep, centerline and insulation steps.
        /// </summary>
        bool creatingInsulation;

        // Other Temp Variables
        double mainPortOffset;
        /// <summary>
        /// True when WIDTH_OFFSET is 1, meaning the run leaves the side of the main. In that case
        /// the duct width, not its height, sets how far the run starts from the duct center.
        /// </summary>
        bool m_connectOnSide;
        double centerOffset;
        /// <summary>
        /// Half the flat length of the oval on the side facing the run. It shifts the start of the
        /// tap body along Y and shortens the body by the same amount.
        /// </summary>
        double m_ductHalfFlat;
        /// <summary>
        /// Tap style name taken from TAPTYPE. It decides which device code and length the spec
        /// lookup picks for 90 degree taps.
        /// </summary>
        string m_takeofftap_Type;
        /// <summary>
        /// Extra width added to the rectangular tap end for conical taps. It is 0 unless the spec
        /// lookup sets it to 2.
        /// </summary>
        double conicalOffset;

        // Ports
        protected OvalGasPort mainPort;
        protected RoundGasPort runPort;

        #endregion

        #region Custom Methods

        /// <summary>
        /// Clamps the dimensions read by Setup into usable ranges, writes each corrected value back
        /// to the EC instance, then derives mainPortOffset and m_ductHalfFlat. Negative sizes have
        /// their sign flipped before the 1.0 minimum is applied, so -0.5 becomes 0.5 and then 1.0.
        /// </summary>
        public void ValidateProperties()
        {
            // Check that parameters are valid
            double minvalbig = 1.000;
            if (ductheight < 0)
            {
                ductheight = -ductheight;
                this._bmECObject.SetDoubleValue("DUCT_HEIGHT",  ductheight);
            }
            if (ductheight < minvalbig)
            {
                ductheight = minvalbig;
                this._bmECObject.SetDoubleValue("DUCT_HEIGHT", ductheight);
            }
            if (ductwidth < 0)
            {
                ductwidth = -ductwidth;
                this._bmECObject.SetDoubleValue("DUCT_WIDTH", ductwidth);
            }
            if (ductwidth < minvalbig)
            {
                ductwidth = minvalbig;
                this._bmECObject.SetDoubleValue("DUCT_WIDTH", ductwidth);
            }
            // Keeps the oval from turning into a circle. If height and width differ by less than
            // 0.010, height becomes width minus 0.010; for example, width 12 and height 12.005
            // give height 11.99.
            if(Math.Abs(ductheight - ductwidth) < 0.010) // bug 801351
            {
                ductheight = ductwidth - 0.010;
                this._bmECObject.SetDoubleValue("DUCT_HEIGHT", ductheight);
            }
            if (rundiameter < 0)
            {
                rundiameter = -rundiameter;
                this._bmECObject.SetDoubleValue("RUN_DIAMETER", rundiameter);
            }
            if (rundiameter < minvalbig)
            {
                rundiameter = minvalbig;
                this._bmECObject.SetDoubleValue("RUN_DIAMETER", rundiameter);
            }
            if (inlinelength < minvalbig)
            {
                inlinelength = minvalbig;
                this._bmECObject.SetDoubleValue("LENGTH", inlinelength);
            }
            // Negative angles become 0. Anything above 75 snaps to 90, so angles between 75 and
            // 90, or above 90, are never kept as entered.
            if (angle < 0)
            {
                angle = 0;
                this._bmECObject.SetDoubleValue("ANGLE", angle);
            }
            else if (angle > 75)
            {
                angle = 90;
                this._bmECObject.SetDoubleValue("ANGLE", angle);
            }
            // mainPortOffset becomes half the duct dimension the run crosses. m_ductHalfFlat is
            // set only when the flat sides face the run: a side tap on a 20 by 12 duct gives
            // offset 10 and half flat (20 - 12) / 2 = 4. Otherwise it keeps the 0 that Setup gave
            // it.
            if (m_connectOnSide == true)
            {
                mainPortOffset = ductwidth/2;
                if (ductwidth> ductheight)
                {
                    m_ductHalfFlat = (ductwidth - ductheight) / 2;

                }
            }
            else
            {
                mainPortOffset = ductheight/2;
                if (ductwidth < ductheight)
                {
                    m_ductHalfFlat = (ductheight - ductwidth) / 2;
                    
                }
            }

            // Check that parameters are valid
            double computedOffset;
            double duct_max = 0;
            if (ductheight > ductwidth)
            {
                duct_max = ductheight;
            }
            else
            {
                duct_max = ductwidth;
            }
            // computedOffset is how far the run may move from the duct center before its edge
            // passes the larger duct dimension. For example, duct_max 20 and run diameter 8 allow
            // plus or minus 6.
            computedOffset = (duct_max - rundiameter)/2.0 ;
	
            // In that example a CENTER_OFFSET of 9 is cut to 6 and written back, and -9 becomes
            // -6.
            if (centerOffset < -computedOffset)
            {
                centerOffset = -computedOffset;
                _bmECObject.SetDoubleValue("CENTER_OFFSET", centerOffset);
            }
            else if (centerOffset > computedOffset)
            {
                centerOffset = computedOffset;
                _bmECObject.SetDoubleValue("CENTER_OFFSET", centerOffset);
            }
            // The run may be no wider than the larger of the two duct dimensions.
            if (rundiameter > duct_max)
            {
                rundiameter = duct_max;
                _bmECObject.SetDoubleValue("RUN_DIAMETER", rundiameter);
            }
        }
       
        /// <summary>
        /// if User specifies ECInstance value for DOUBLEWALL or SINGLEWALL config , then it should match to the construction configuration specified in spec file.
        /// If not match, change the value of ECInstance value for config type to Construction config specified in Spec file
        /// </summary>
        private void checkContructionConfiguration()
        {
            // The spec name comes from the API, not from the SPECIFICATION property, so the caller
            // pushes the instance's spec into the API before calling this.
            BMECApi api = Bentley.Building.Mechanical.Api.BMECApi.Instance;
            String specname = api.CurrentSpecName;

            // Only spec names containing this substring are checked. All comparisons use lowercase
            // text, so letter case in the spec name makes no difference.
            if (specname.ToLower().Contains("lindab")) //if it is Lindab Spec file
            {
                if (specname.ToLower().Contains("doublewall")) //doublewall construction config
                {
                    String CONFIG_Val = GetPropertyAsString("COMPONENT_TYPE", false);
                    // A COMPONENT_TYPE that doesn't mention double is replaced by DOUBLEWALL_ONE.
                    // A value that already mentions it, in any case, is left as it is.
                    if (!CONFIG_Val.ToLower().Contains("double"))
                    {
                        _bmECObject.SetStringValue("COMPONENT_TYPE", "DOUBLEWALL_ONE");
                    }
                }
                else if (specname.ToLower().Contains("singlewall")) //singlewall construction config
                {
                    String CONFIG_Val = GetPropertyAsString("COMPONENT_TYPE", false);
                    // The single-wall check mirrors the one above, and SINGLEWALL is the fallback
                    // value.
                    if (!CONFIG_Val.ToLower().Contains("single"))
                    {
                        _bmECObject.SetStringValue("COMPONENT_TYPE", "SINGLEWALL");
                    }
                }
            }
        }

        /// <summary>
        /// method to set endprep settings in _bmECObject based on the type of connection
        /// </summary>
        private void SetEndprepValues()
        {
            //Inlet Endprep Values
            mainPort.EndPreparation = "HVAC_PLAIN_END";
            // The plain main end gets a fixed length of 2.0 (0.5 + 1.5) in drawing units.
            mainPort.EndPreparationLength = 0.5 + 1.5;

            //Run End prep values
            runPort.EndPreparation = "HVAC_MALE_END"; //male enprep value
            // The male run end length comes from Get_ConnectionLength for the current run
            // diameter. This must therefore run after ValidateProperties has settled rundiameter.
            double connectionlenght = Get_ConnectionLength(rundiameter);
            runPort.EndPreparationLength = (connectionlenght);
        }

        /// <summary>
        /// Method to retrieve dimensions from lindab spoec files
        /// </summary>
        private void GetLindabValues()
        {
            BMECApi api = Bentley.Building.Mechanical.Api.BMECApi.Instance;
            String currentspecname = "";            
            // SPECIFICATION on the instance takes priority over the API's current spec. A null
            // value ends the lookup before anything is written, and an empty value falls back to
            // the API's spec name.
            currentspecname = GetPropertyAsString("SPECIFICATION", false);
            if (currentspecname == null) 
            {
                return;
            }
            // The spec is pushed into the API first because checkContructionConfiguration reads
            // the API's spec name, not this local copy.
            if (currentspecname!="")
            {
                //Sets the next SpecName here before creating a new kind of component, otherwise will use the last component's SpecName
                api.CurrentSpecName = currentspecname;
            }
            else
            {
                currentspecname = api.CurrentSpecName;
            }

            //check for construction config
            checkContructionConfiguration();

            // Only spec names containing one of these two substrings get a device code. Any other
            // spec falls to the else branch, which blanks the spec, manufacturer, device code and
            // description.
            if (currentspecname.ToLower().Contains("lindab-singlewall") || currentspecname.ToLower().Contains("lindab-doublewall")) //on Lindab Spec File
            {
                double insRadialThickness = 0.000;
                insRadialThickness = GetWallThickness();//double wall
                // Specs with and without safe follow the same decision tree. The safe branch only
                // inserts U into each code prefix; for example, TBSR becomes TBSRU and TBSRI
                // becomes TBSRUI.
                if (!currentspecname.ToLower().Contains("safe"))
                {
                    //set values set endprep values for this spec   
                    SetEndprepValues();
                    // Written back because an empty SPECIFICATION was replaced by the API's spec
                    // name above.
                    _bmECObject.SetStringValue("SPECIFICATION", currentspecname); //update the spec value since changed here

                    if (m_connectOnSide == true)    //RUN connect at the side of MAIN 
                    {                        
                        if (insRadialThickness != 0)
                        {
                            // The stored ANGLE is compared exactly, after ValidateProperties
                            // snapped values above 75 to 90. At 45 the tap is forced to a boot
                            // saddle tap with length from Get_TapLength, while at 90 the user's
                            // tap type is kept. Any other angle or tap type leaves code and
                            // description unchanged.
                            if (_bmECObject.GetDoubleValue("ANGLE") == 45) ///TBSR-Width-Height-diameter-insradialthickness
                            {
                                m_takeofftap_Type = "BOOT_SADDLE_TAP";
                                _bmECObject.SetStringValue("TAPTYPE", m_takeofftap_Type);
                                inlinelength = Get_TapLength(rundiameter);
                                // Codes are built from the raw doubles with default ToString. For
                                // example, width 20, height 12, diameter 8 and thickness 1 give
                                // TBSRI-20-12-8-1.
                                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "TBSRI-" + ductwidth.ToString() + "-" + ductheight.ToString() + "-" + rundiameter.ToString() + "-" + insRadialThickness.ToString());
                                _bmECObject.SetStringValue("DESCRIPTION", "Double wall 45° combination boot saddle tap");
                            }
                            else if (_bmECObject.GetDoubleValue("ANGLE") == 90)
                            {
                                if (m_takeofftap_Type == "SADDLE_TAP")
                                {
                                    // A 90 degree saddle tap is as long as Get_XLength for the
                                    // diameter plus half the duct height.
                                    inlinelength = Get_XLength(rundiameter) + 0.5 * ductheight ;
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "PSI-" + ductwidth.ToString() + "-" + ductheight.ToString() + "-" + rundiameter.ToString() + "-" + insRadialThickness.ToString()); //Saddle tap
                                    _bmECObject.SetStringValue("DESCRIPTION", "Double wall Saddle tap");
                                }
                                else if (m_takeofftap_Type == "CONICAL_SADDLE_TAP")
                                {
                                    // A 90 degree conical tap gets a fixed length of 6. Through
                                    // conicalOffset it also widens the tap's start end by 2 in
                                    // Create3DElements.
                                    inlinelength = 6.000; //align to the Top of duct
                                    conicalOffset = 2.000 ;//this value is used to extend the Cone to some extra length in order to make a cut from x-edge points
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "PSCI-" + ductwidth.ToString() + "-" + ductheight.ToString() + "-" + rundiameter.ToString() + "-" + insRadialThickness.ToString()); //Conical Saddle tap
                                    _bmECObject.SetStringValue("DESCRIPTION", "Double wall Conical Saddle tap");
                                }
                            }
                        }
                        else
                        {
                            if (_bmECObject.GetDoubleValue("ANGLE") == 45) ///TBSR-Width-Height-diameter-insradialthickness
                            {
                                m_takeofftap_Type = "BOOT_SADDLE_TAP";
                                _bmECObject.SetStringValue("TAPTYPE", m_takeofftap_Type);
                                inlinelength = Get_TapLength(rundiameter);
                                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "TBSR-" + ductwidth.ToString() + "-" + ductheight.ToString() + "-" + rundiameter.ToString());
                                _bmECObject.SetStringValue("DESCRIPTION", "45° combination boot saddle tap");
                            }
                            else if (_bmECObject.GetDoubleValue("ANGLE") == 90)
                            {
                                if (m_takeofftap_Type == "SADDLE_TAP")
                                {
                                    inlinelength = Get_XLength(rundiameter) + 0.5 * ductheight ;
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "PS-" + ductwidth.ToString() + "-" + ductheight.ToString() + "-" + rundiameter.ToString());
                                    _bmECObject.SetStringValue("DESCRIPTION", "Saddle tap");
                                }
                                else if (m_takeofftap_Type == "CONICAL_SADDLE_TAP")
                                {
                                    inlinelength = 6.000; //align to the Top of duct
                                    conicalOffset = 2.000 ;//this value is used to extend the Cone to some extra length in order to make a cut from x-edge points
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "PSC-" + ductwidth.ToString() + "-" + ductheight.ToString() + "-" + rundiameter.ToString());
                                    _bmECObject.SetStringValue("DESCRIPTION", "Conical Saddle tap");
                                }
                            }
                        }
                    }
                    else
                    {
                        //Run connect at top of the MAIN
                        if (insRadialThickness != 0)
                        {
                            if (_bmECObject.GetDoubleValue("ANGLE") == 45)
                            {
                                // On top of the main, the 45 degree case is a boot tap rather than
                                // a boot saddle tap, and its codes carry only the run diameter and
                                // thickness.
                                m_takeofftap_Type = "BOOT_TAP";
                                _bmECObject.SetStringValue("TAPTYPE", m_takeofftap_Type);
                                inlinelength = Get_TapLength(rundiameter);
                                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "TBSI-" + rundiameter.ToString() + "-" + insRadialThickness.ToString());
                                _bmECObject.SetStringValue("DESCRIPTION", "Double wall 45° boot style tap ");
                            }
                            else if (_bmECObject.GetDoubleValue("ANGLE") == 90)
                            {
                                if (m_takeofftap_Type == "CONICAL_TAP")
                                {
                                    inlinelength = 6.000; //align to the Top of duct
                                    conicalOffset = 2.000;//this value is used to extend the Cone to some extra length in order to make a cut from x-edge points                                    
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "CTFI-" + rundiameter.ToString() + "-" + insRadialThickness.ToString());
                                    _bmECObject.SetStringValue("DESCRIPTION", "Double wall Conical tap on flat");
                                }
                                else if (m_takeofftap_Type == "STRAIGHT_TAP")
                                {
                                    // Straight and bellmouth taps keep the LENGTH the user
                                    // entered; only their code and description change.
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "ILI-" + rundiameter.ToString() + "-" + insRadialThickness.ToString());
                                    _bmECObject.SetStringValue("DESCRIPTION", "Double wall Take-off or Starting Collar");
                                }
                                else if (m_takeofftap_Type == "RADIUSSED_BELLMOUTH_TAP")
                                {
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "ILRI-" + rundiameter.ToString() + "-" + insRadialThickness.ToString());
                                    _bmECObject.SetStringValue("DESCRIPTION", "Double wall Stamped radiused bellmouth take-off");
                                }
                            }
                        }
                        else
                        {
                            if (_bmECObject.GetDoubleValue("ANGLE") == 45)
                            {
                                m_takeofftap_Type = "BOOT_TAP";
                                _bmECObject.SetStringValue("TAPTYPE", m_takeofftap_Type);
                                inlinelength = Get_TapLength(rundiameter);
                                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "TBS-" + rundiameter.ToString());
                                _bmECObject.SetStringValue("DESCRIPTION", "45° boot style tap ");
                            }
                            else if (_bmECObject.GetDoubleValue("ANGLE") == 90)
                            {
                                if (m_takeofftap_Type == "CONICAL_TAP")
                                {
                                    inlinelength = 6.000; //align to the Top of duct
                                    conicalOffset = 2.000 ;//this value is used to extend the Cone to some extra length in order to make a cut from x-edge points
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "CTF-" + rundiameter.ToString());
                                    _bmECObject.SetStringValue("DESCRIPTION", "Conical tap on flat");
                                }
                                else if (m_takeofftap_Type == "STRAIGHT_TAP")
                                {
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "IL-" + rundiameter.ToString());
                                    _bmECObject.SetStringValue("DESCRIPTION", "Take-off or Starting Collar");
                                }
                                else if (m_takeofftap_Type == "RADIUSSED_BELLMOUTH_TAP")
                                {
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "ILR-" + rundiameter.ToString());
                                    _bmECObject.SetStringValue("DESCRIPTION", "Stamped radiused bellmouth take-off");
                                }
                            }

                        }
                    }
                }
                else if (currentspecname.ToLower().Contains("safe"))
                {
                    //set values set endprep values for this spec   
                    SetEndprepValues();
                    _bmECObject.SetStringValue("SPECIFICATION", currentspecname); //update the spec value since changed here

                    if (m_connectOnSide == true)
                    {
                        if (insRadialThickness != 0)
                        {
                            if (_bmECObject.GetDoubleValue("ANGLE") == 45) ///TBSRUI-Width-Height-diameter-insradialthickness
                            {
                                m_takeofftap_Type = "BOOT_SADDLE_TAP";
                                _bmECObject.SetStringValue("TAPTYPE", m_takeofftap_Type);
                                inlinelength = Get_TapLength(rundiameter);
                                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "TBSRUI-" + ductwidth.ToString() + "-" + ductheight.ToString() + "-" + rundiameter.ToString() + "-" + insRadialThickness.ToString());
                                _bmECObject.SetStringValue("DESCRIPTION", "Double wall 45° combination boot saddle tap");
                            }
                            else if (_bmECObject.GetDoubleValue("ANGLE") == 90)
                            {
                                if (m_takeofftap_Type == "SADDLE_TAP")
                                {
                                    inlinelength = Get_XLength(rundiameter) + 0.5 * ductheight ;
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "PSUI-" + ductwidth.ToString() + "-" + ductheight.ToString() + "-" + rundiameter.ToString() + "-" + insRadialThickness.ToString()); //Saddle tap
                                    _bmECObject.SetStringValue("DESCRIPTION", "Double wall Saddle tap");
                                }
                                else if (m_takeofftap_Type == "CONICAL_SADDLE_TAP")
                                {
                                    inlinelength = 6.000; //align to the Top of duct
                                    conicalOffset = 2.000; //this value is used to extend the Cone to some extra length in order to make a cut from x-edge points
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "PSCUI-" + ductwidth.ToString() + "-" + ductheight.ToString() + "-" + rundiameter.ToString() + "-" + insRadialThickness.ToString()); //Conical Saddle tap
                                    _bmECObject.SetStringValue("DESCRIPTION", "Double wall Conical Saddle tap");
                                }
                            }
                        }
                        else
                        {
                            if (_bmECObject.GetDoubleValue("ANGLE") == 45) ///TBSRU-Width-Height-diameter-insradialthickness
                            {
                                m_takeofftap_Type = "BOOT_SADDLE_TAP";
                                _bmECObject.SetStringValue("TAPTYPE", m_takeofftap_Type);
                                inlinelength = Get_TapLength(rundiameter);
                                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "TBSRU-" + ductwidth.ToString() + "-" + ductheight.ToString() + "-" + rundiameter.ToString());
                                _bmECObject.SetStringValue("DESCRIPTION", "45° combination boot saddle tap");
                            }
                            else if (_bmECObject.GetDoubleValue("ANGLE") == 90)
                            {
                                if (m_takeofftap_Type == "SADDLE_TAP")
                                {
                                    inlinelength = Get_XLength(rundiameter) + 0.5 * ductheight ;
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "PSU-" + ductwidth.ToString() + "-" + ductheight.ToString() + "-" + rundiameter.ToString());
                                    _bmECObject.SetStringValue("DESCRIPTION", "Saddle tap");
                                }
                                else if (m_takeofftap_Type == "CONICAL_SADDLE_TAP")
                                {
                                    inlinelength = 6.000; //align to the Top of duct
                                    conicalOffset = 2.000 ;//this value is used to extend the Cone to some extra length in order to make a cut from x-edge points
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "PSCU-" + ductwidth.ToString() + "-" + ductheight.ToString() + "-" + rundiameter.ToString());
                                    _bmECObject.SetStringValue("DESCRIPTION", "Conical Saddle tap");
                                }
                            }
                        }
                    }
                    else
                    {
                        //Run connect at top of the MAIN
                        if (insRadialThickness != 0)
                        {
                            // Top taps in the safe branch use the same tap types as the non-safe
                            // top branch, with U added to each prefix.
                            if (_bmECObject.GetDoubleValue("ANGLE") == 45)
                            {
                                m_takeofftap_Type = "BOOT_TAP";
                                _bmECObject.SetStringValue("TAPTYPE", m_takeofftap_Type);
                                inlinelength = Get_TapLength(rundiameter);
                                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "TBSUI-" + rundiameter.ToString() + "-" + insRadialThickness.ToString());
                                _bmECObject.SetStringValue("DESCRIPTION", "Double wall 45° boot style tap ");
                            }
                            else if (_bmECObject.GetDoubleValue("ANGLE") == 90)
                            {
                                if (m_takeofftap_Type == "CONICAL_TAP")
                                {
                                    inlinelength = 6.000; //align to the Top of duct
                                    conicalOffset = 2.000; //this value is used to extend the Cone to some extra length in order to make a cut from x-edge points
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "CTFUI-" + rundiameter.ToString() + "-" + insRadialThickness.ToString());
                                    _bmECObject.SetStringValue("DESCRIPTION", "Double wall Conical tap on flat");
                                }
                                else if (m_takeofftap_Type == "STRAIGHT_TAP")
                                {
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "ILUI-" + rundiameter.ToString() + "-" + insRadialThickness.ToString());
                                    _bmECObject.SetStringValue("DESCRIPTION", "Double wall Take-off or Starting Collar");
                                }
                                else if (m_takeofftap_Type == "RADIUSSED_BELLMOUTH_TAP")
                                {
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "ILRUI-" + rundiameter.ToString() + "-" + insRadialThickness.ToString());
                                    _bmECObject.SetStringValue("DESCRIPTION", "Double wall Stamped radiused bellmouth take-off");
                                }
                            }
                        }
                        else
                        {
                            if (_bmECObject.GetDoubleValue("ANGLE") == 45)
                            {
                                m_takeofftap_Type = "BOOT_TAP";
                                _bmECObject.SetStringValue("TAPTYPE", m_takeofftap_Type);
                                inlinelength = Get_TapLength(rundiameter);
                                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "TBSU-" + rundiameter.ToString());
                                _bmECObject.SetStringValue("DESCRIPTION", "45° boot style tap ");
                            }
                            else if (_bmECObject.GetDoubleValue("ANGLE") == 90)
                            {
                                if (m_takeofftap_Type == "CONICAL_TAP")
                                {
                                    inlinelength = 6.000; //align to the Top of duct
                                    conicalOffset = 2.000 ;//this value is used to extend the Cone to some extra length in order to make a cut from x-edge points
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "CTFU-" + rundiameter.ToString());
                                    _bmECObject.SetStringValue("DESCRIPTION", "Conical tap on flat");
                                }
                                else if (m_takeofftap_Type == "STRAIGHT_TAP")
                                {
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "ILU-" + rundiameter.ToString());
                                    _bmECObject.SetStringValue("DESCRIPTION", "Take-off or Starting Collar");
                                }
                                else if (m_takeofftap_Type == "RADIUSSED_BELLMOUTH_TAP")
                                {
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "ILRU-" + rundiameter.ToString());
                                    _bmECObject.SetStringValue("DESCRIPTION", "Stamped radiused bellmouth take-off");
                                }
                            }

                        }
                    }
                }
                // The manufacturer is set whenever the spec matched, even if no branch above wrote
                // a device code.
                this._bmECObject.SetStringValue("MANUFACTURER", "Lindab");
            }
            else
            {
                // Any other spec clears all four properties, so no code or description stays from
                // a previous build.
                _bmECObject.SetStringValue("SPECIFICATION", "");
                _bmECObject.SetStringValue("MANUFACTURER", ""); 
                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "");
                _bmECObject.SetStringValue("DESCRIPTION", "");
            }
            
        }
        #endregion

        #region Standard methods to override

        // Setup is called so that the geometry can be modified via C# code.
        public override void Setup()
        {
            if (!_initialized)
            {
                _initialized = true;
            }

            // The base Setup runs before the ports are read back. A cast leaves mainPort or
            // runPort null if the port has another type, and the port blocks below check for null.
            base.Setup();

            // Check that the ports are of the correct type!
            mainPort = _ports[0] as OvalGasPort;
            if (_ports.Count > 1)
            {
                runPort = _ports[1] as RoundGasPort;
            }

            // Read variables
            ductheight = this._bmECObject.GetDoubleValue("DUCT_HEIGHT");
            ductwidth = this._bmECObject.GetDoubleValue("DUCT_WIDTH");
            rundiameter = this._bmECObject.GetDoubleValue("RUN_DIAMETER");
            inlinelength = this._bmECObject.GetDoubleValue("LENGTH");
            angle = this._bmECObject.GetDoubleValue("ANGLE");

            // A WIDTH_OFFSET of exactly 1 means a side tap; any other value means a tap on top.
            m_connectOnSide = (this._bmECObject.GetIntValue("WIDTH_OFFSET") == 1);
            centerOffset = this._bmECObject.GetDoubleValue("CENTER_OFFSET");
            // A missing, null or empty TAPTYPE becomes String.Empty, so the Contains and equality
            // checks later never see null.
            IECPropertyValue tapTypeValue = _bmECObject.Instance["TAPTYPE"];
            if (tapTypeValue != null && !tapTypeValue.IsNull
                && tapTypeValue.StringValue != "")
            {
                m_takeofftap_Type = _bmECObject.GetStringValue("TAPTYPE");
            }
            else
            {
                m_takeofftap_Type = String.Empty;
            }
            // Take care of custom file parsing if user enters angle in Taptype
            if (m_takeofftap_Type.Contains(";"))
            { 
                string[] valList = m_takeofftap_Type.Split(';');
                if (valList.GetUpperBound(0) == 3)
                {
                    if (m_connectOnSide)
                    {
                        m_takeofftap_Type = valList[0];
                        angle = double.Parse(valList[1]);
                    }
                    else
                    {
                        m_takeofftap_Type = valList[2];
                        angle = double.Parse(valList[3]);
                    }
                    _bmECObject.SetDoubleValue("ANGLE", angle);
                    _bmECObject.SetStringValue("TAPTYPE", m_takeofftap_Type);
                }
            }

            if (m_connectOnSide == true) //Ending at the Side of Main
            {
                mainPortOffset=(ductwidth + 2 * _insulationThickness)/2;
            }
            else
            {
                mainPortOffset=(ductheight + 2 * _insulationThickness) / 2;
            }
            // Reset before ValidateProperties, which sets the half flat only when the flat side
            // faces the run.
            m_ductHalfFlat=0;
            ValidateProperties();
            // conicalOffset starts at 0 on every build, and only the spec lookup can raise it.
            conicalOffset = 0.000;
            // Specific to lindab.
            if (imperialFlag) //To be executed only if unit is inches
            {
                // Runs only for inch units. It may replace inlinelength, the tap type and
                // conicalOffset before they are written back and used for the ports.
                GetLindabValues();                
            }            
            // Stores the final tap length and main duct size on the instance after all clamping
            // and lookups.
            _bmECObject.SetDoubleValue("LENGTH", inlinelength);
            _bmECObject.SetDoubleValue("MAIN_HEIGHT", ductheight);   
            _bmECObject.SetDoubleValue("MAIN_WIDTH", ductwidth);
            // From here on, angle is in radians.
            angle *= Math.PI / 180.0;

            if (angle == 0 || angle == Math.PI / 2.0)
            {
                angleExtension = 0;
            }
            else
            {
                // For example, 45 degrees with inlinelength 4 and mainPortOffset 10 gives about (4
                // + 10) * 1 = 14 of extra width.
                angleExtension = (inlinelength + mainPortOffset) * Math.Tan(angle);
            }
            creatingInsulation = false;
            // Update Ports
            DVector3d UpVec = DVector3d.FromXYZ(0.0, 0.0, 1.0);
            PlacementPoint pt = null;
            if (mainPort != null)
            {
                // The main port sits at the origin, raised by centerOffset on Z and facing -Y. Its
                // width includes angleExtension, so an angled tap's opening is wider than the run.
                mainPort.Location = DPoint3d.FromXYZ(0, 0, centerOffset);
                mainPort.Orientation = UpVec;
                mainPort.Direction = DVector3d.FromXYZ(0, -1, 0);
                mainPort.Width = rundiameter + angleExtension;
                mainPort.Height = rundiameter;
                mainPort.isFixedEndprep = true;
                // Each port also becomes a placement point flagged as a port.
                pt = new PlacementPoint(mainPort);
                pt.IsPort = true;
                _placementPoints.Add(pt);
            }
            if (runPort != null)
            {
                // The run port lies mainPortOffset + inlinelength along +Y and faces +Y. For
                // example, a side tap on a 20 wide duct with length 4 puts it at Y 10 + 4 = 14.
                runPort.Location = DPoint3d.FromXYZ(0, mainPortOffset + inlinelength, centerOffset);
                runPort.Orientation = UpVec;
                runPort.Direction = DVector3d.FromXYZ(0, 1, 0);
                runPort.Diameter = rundiameter;
                pt = new PlacementPoint(runPort);
                pt.IsPort = true;
                _placementPoints.Add(pt);
            }
        }

        /// <summary>
        /// Draws one line between the current port locations, so Setup must have placed both ports
        /// first. The line is tagged as centerline graphics.
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {
            // Create Center Line
            List<ElementHolder> fitting = new List<ElementHolder>();
            fitting.Add(_app.CreateLineElement(mainPort.Location, runPort.Location));
            if (fitting != null)
            {
                SetTypeAndSymbology(ref fitting, BMdGraphicsType.BMdGraphicsType_CenterLines);
            }

            return fitting;
        }

        // Override to change insulation geometry.
        public override List<ElementHolder> CreateInsulation()
        {
            // Create Insulation
            List<ElementHolder> holder = new List<ElementHolder>();
            // The run diameter grows by twice the insulation thickness, so 8 with 1 of insulation
            // becomes 10. The larger value survives the inner call only because creatingInsulation
            // stops that call from running Setup.
            rundiameter += 2 * _insulationThickness;

            creatingInsulation = true;
            holder.AddRange(this.Create3DElements());
            // Cleared right away so the next normal build runs Setup and rereads the real
            // diameter.
            creatingInsulation = false;
            if (holder != null)
            {
                SetTypeAndSymbology(ref holder, BMdGraphicsType.BMdGraphicsType_Insulation);
            }

            // With the thickness at 0, the insulation test at the end of Create3DElements is false
            // until the value is set again.
            _insulationThickness = 0.0;
            return holder;
        }

        // Override to change geometry.
        public override List<ElementHolder> Create3DElements()
        {
            // surfaceArea starts at 0 on each build, before the gathered element's area is passed
            // to CalculateOutsideSurfaceArea.
            surfaceArea = 0.0;

            List<ElementHolder> element = new List<ElementHolder>();
            if (!creatingInsulation) // These are recomputed before insulation is created!
            {
                Setup();
            }

            // useDia is the run diameter after Setup, or the enlarged one during the insulation
            // pass.
            double useDia = rundiameter;

            BMechEndData EndData = new BMechEndData();
            EndData.Depth = useDia;
            // An angled tap gets an oval start end widened by angleExtension. Otherwise the start
            // end is rectangular and widened only by conicalOffset, which is 0 except for conical
            // taps. The far end, EndData2, is a useDia by useDia rectangle.
            if (angleExtension > 0.01)
            {
                EndData.Width = useDia + angleExtension;
                EndData.Shape = BMdEndShape.BMdEndShape_Oval;
            }
            else
            {
                EndData.Width = useDia + conicalOffset; //extend the main oval by the conical offset
                EndData.Shape = BMdEndShape.BMdEndShape_Rectangular;
            }

            BMechEndData EndData2 = new BMechEndData();
            EndData2.Width = useDia;
            EndData2.Depth = useDia;
            EndData2.Shape = BMdEndShape.BMdEndShape_Rectangular;

            BMGatheredElement Gath = _app.CreateGatheredElement();
            Gath.isHVAC = true;
            Gath.Cursor.Initialize();
            // The body starts at the base offset moved half the angle extension along X, the half
            // flat along Y and the run's center offset along Z. The cursor is turned 90 degrees
            // about Y before the extrusion.
            Gath.Cursor.Location = DPoint3d.FromXYZ(_centerOffset.X + angleExtension / 2.0 , _centerOffset.Y + m_ductHalfFlat, _centerOffset.Z + centerOffset);
            Gath.Cursor.Rotate(BMdCursorDirection.BMdCursorDirection_Y, Angle.DegreesToRadians(90));
            // The extrusion length mainPortOffset + inlinelength - m_ductHalfFlat makes up for the
            // start being moved by the half flat. For example, 10 + 4 - 4 = 10 from a start at Y 4
            // ends at Y 14, the run port.
            Gath.AddSurface(EndData, EndData2, DPoint3d.FromXYZ(0, angleExtension / 2.0, 0), BMdGraphicsType.BMdGraphicsType_Geom, BMdComponentType.BMdComponentType_Component, mainPortOffset + inlinelength - m_ductHalfFlat);

            // Cutting Plane
            BMechEndData planeEndData = new BMechEndData();
            planeEndData.Shape = BMdEndShape.BMdEndShape_Oval;
            DPoint3d portslocation = DPoint3d.Zero;
            // The keep point uses the run port's X and Y, and half the run diameter on Z.
            portslocation = DPoint3d.FromXYZ(runPort.Location.x, runPort.Location.y, (rundiameter)/2.0);
            double offsetLength = 0; //should be 0;
            // The cutting body has the main duct's oval section. For side taps its width and depth
            // follow the duct width and height; for top taps they are swapped.
            if (m_connectOnSide) //ONSIDE
            {
                planeEndData.Width = ductwidth + offsetLength;
                planeEndData.Depth = ductheight + offsetLength;
            }
            else //ONTOP
            {
               
                planeEndData.Width = ductheight + offsetLength;
                planeEndData.Depth = ductwidth + offsetLength;
            }
            Gath.SaveBodySet(portslocation, 0); //save set for cutting purpose
           
            ////Create TAP CUTTING PLANE
            Gath.Cursor.Initialize();
            // The cutting body starts 8 run diameters back from the reset cursor along X and is
            // extruded 20 duct heights long.
            Gath.Cursor.Location = DPoint3d.FromXYZ(-8 * useDia, 0, 0);
            Gath.AddSurface(planeEndData, planeEndData, DPoint3d.Zero, BMdGraphicsType.BMdGraphicsType_Geom, BMdComponentType.BMdComponentType_CuttingPlane, 20 * ductheight);

            // The same run-port point saved with the body set is passed as the cutting tool's keep
            // point.
            Gath.SetCuttingToolSubsetKeepPoint(portslocation, 0);
            Gath.SaveCuttingToolSet(Gath.Cursor.Location, 0); //save set for possible cutting purpose
            element.Add(Gath.Create());

            CalculateOutsideSurfaceArea(Gath.SurfaceArea);

            // NegateOffset and symbology are applied to the gathered solid before end preps,
            // centerline and insulation are appended.
            NegateOffset(element);
            SetTypeAndSymbology(ref element, BMdGraphicsType.BMdGraphicsType_Geom);
            // The insulation pass returns only the enlarged solid. End preps, the centerline and a
            // nested insulation pass are skipped, which also keeps CreateInsulation from calling
            // itself again.
            if (!creatingInsulation)
            {
                element.AddRange(CreateHvacEndPreps());
            }
            if (!creatingInsulation && this._addcenterline)
            {
                element.AddRange(CreateCenterLine());
            }

            // Insulation is built last, after the main solid has been made with the real diameter.
            if (!creatingInsulation && this._insulationThickness != 0.0)
            {
                element.AddRange(CreateInsulation());
            }
            return element;
            
        }
        #endregion
    }
}
