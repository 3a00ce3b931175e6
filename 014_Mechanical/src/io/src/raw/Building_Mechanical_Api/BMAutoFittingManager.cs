using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.Building.Mechanical.Components;
using Bentley.Plant.Utilities;
using Bentley.ApplicationFramework.Interfaces;
using MDPort = Bentley.Building.Mechanical.Components.Port;
using OPMCommon;

namespace Bentley.Building.Mechanical.Api
    {
    public  partial class AutoFittingManager : IDisposable
        {
        /// <summary>
        /// Codes compared with the AUTOFIT_CORNER_OPTION tool-state value. Of the three, only
        /// CORNR_OPT_PIPE_BEND is read in this code: it sends InsertBend to the pipe-bend path, and
        /// it is the value written into that tool state while a pipe bend or a bend above 90
        /// degrees is created.
        /// </summary>
        private static string                           CORNR_OPT_STND_ELBOW       = "0";
        private static string                           CORNR_OPT_PIPE_BEND        = "1";
        private static string                           CORNR_OPT_MITERED_BEND     = "2";

        /// <summary>
        /// Maps the name attribute of each Discipline element to its
        /// List&lt;AutoFittingCondition&gt;. Lookups compare that key case-sensitively with the
        /// discipline string, and a second Discipline element with the same name makes
        /// Hashtable.Add throw while the file is read.
        /// </summary>
        Hashtable                                       _conditionRules;
        /// <summary>
        /// Set by Initialize only after both the rule file and the joint library have loaded. A
        /// failure in either step leaves it false, so later calls do not skip loading.
        /// </summary>
        bool                                            _initialized;
        /// <summary>
        /// Keyed by IECClass. Each value is a List&lt;QueryCacheEntry&gt; holding a where-clause
        /// string, a lower-cased spec name and a query result; only the six-argument QuerySpec
        /// fills and reads it.
        /// </summary>
        Hashtable                                       _queryCache;
        /// <summary>
        /// Compared in lower case with "hvac" and "piping" throughout, but used unchanged as the
        /// key into _conditionRules. CreateFitting fails with BSIERROR while it is null.
        /// </summary>
        string                                          _currentDiscipline;
        /// <summary>
        /// Set from the chosen fitting's COMPONENT_SHAPE in GetFittingInsertionData, for HVAC only.
        /// QuerySpec(diameter), FilterInstanceListBySize and SetHVACElbowProperties read it, so
        /// they see the shape of the most recently prepared HVAC fitting.
        /// </summary>
        string                                          _currentHvacShape;
        /// <summary>
        /// The constructor does not create this library. CreateJointLibrary assigns it during
        /// Initialize, and the end-prep lookups dereference it.
        /// </summary>
        JointLibrary                                    _jointLibrary;
        /// <summary>
        /// Filled by ReadFlanges from every Flanges element in the file, whichever Discipline
        /// contains it.
        /// </summary>
        FlangeLibrary                                   _flangeLibrary;
        /// <summary>
        /// Filled by ReadHVACClassMappings with component, shape, class name and display name
        /// entries. These entries translate tool-state choices into class names and back.
        /// </summary>
        ClassNameLibrary                                _classNameLibrary;
        /// <summary>
        /// True only while DisplayResult or CalculateResult is building a result list.
        /// </summary>
        bool                                            _dynamicsMode;
        bool                                            _suppressSpecGrid;
        /// <summary>
        /// True only while ValidateResult runs.
        /// </summary>
        bool                                            _validationMode;
        bool                                            _recursive;
        bool                                            _referencedOutMode;
        bool                                            _disabled;
        double                                          _preferredSizeForFlange;
        string                                          _preferredSpecForFlange;

        // cached fitting instances
        IECInstance                                     _cachedComponent;
        /// <summary>
        /// ClearCachedSettings resets this field, _cachedFlange and _bAutoElbowSelected, but leaves
        /// _cachedComponent alone.
        /// </summary>
        IECInstance                                     _cachedElbow;
        IECInstance                                     _cachedFlange;
        bool                                            _placeGenericCompoent;
        bool                                            _bAutoElbowSelected;
        bool                                            _insertPipeBendForElbow;
        /// <summary>
        /// Set at the start of CreateFitting from the ISO sheet related to the first component.
        /// </summary>
        IECInstance                                     _instISOSheet;

        /// <summary>
        /// Create instance of pipe bend
        /// </summary>
        /// <param name="angle"></param>
        /// <returns></returns>
        IECInstance    SetupBendInstance (double angle)
            {
            // Builds a PIPE_BEND instance whose radius, lead-in and lead-out lengths come from
            // optional tool states and whose ANGLE is the given value. InsertPipeBend passes 180
            // minus the angle between the two end directions.
            BMECApi                     api                 = BMECApi.Instance;
            IECInstance                 pipeBendInstance    = BMECInstanceManager.Instance.CreateECInstance ("PIPE_BEND");
            IToolStateInstance          toolStateInstance;
            double                      doubleValue;

            IToolStateInstanceContainer toolStateInstanceContainer  = api.ToolStateInstanceContainer;

            // doubleValue is reused for all three settings. Each one is written only when its tool
            // state exists, is non-empty and parses in the current culture; otherwise the
            // PIPE_BEND default stays. For example, "1.5" in AUTOFIT_BEND_RADIUS_FACTOR sets
            // BEND_POINT_RADIUS to 1.5.
            doubleValue                                             = 0;
            toolStateInstance                                       = toolStateInstanceContainer["AUTOFIT_BEND_RADIUS_FACTOR"];
            if ((toolStateInstance != null) && (toolStateInstance.Value != "") && Double.TryParse (toolStateInstance.Value, out doubleValue))
                pipeBendInstance["BEND_POINT_RADIUS"].NativeValue = doubleValue;

            toolStateInstance                                       = toolStateInstanceContainer["AUTOFIT_BEND_LENGTH_TO"];
            if ((toolStateInstance != null) && (toolStateInstance.Value != "") && Double.TryParse (toolStateInstance.Value, out doubleValue))
                pipeBendInstance["LENGTH_TO_BEND"].DoubleValue = doubleValue;

            toolStateInstance                                       = toolStateInstanceContainer["AUTOFIT_BEND_LENGTH_AFTER"];
            if ((toolStateInstance != null) && (toolStateInstance.Value != "") && Double.TryParse (toolStateInstance.Value, out doubleValue))
                pipeBendInstance["LENGTH_AFTER_BEND"].DoubleValue = doubleValue;

            // The angle is set unconditionally, so the instance carries the caller's angle even
            // when none of the tool states is present.
            pipeBendInstance["ANGLE"].DoubleValue    = angle;

            return pipeBendInstance;
            }

        /// <summary>
        /// Writes one END_PREPARATION per port. For each fitting info in order, it looks up the end
        /// preps that joints allow opposite the info's end prep and gives the first of them to the
        /// next port. The port index advances only for infos with at least one valid end prep: with
        /// infos A (no joint) and B (two joints), port 0 receives B's first prep. portList must
        /// hold at least as many ports as there are such infos.
        /// </summary>
        void            SetEndPreps (List<AutoFittingInfo> autoFittingInfoList, List<MDPort> portList)
            {
            List<string>            endPrepList;
            int                     index                   = 0;

            foreach (AutoFittingInfo afInfo in autoFittingInfoList)
                {
                endPrepList = GetValidEndPreps (afInfo.EndPrep);
                if ((endPrepList == null) || (endPrepList.Count == 0))
                    continue;

                MDPort                  port                = portList[index++];
                port.Instance["END_PREPARATION"].StringValue = endPrepList[0];
                }
            }

        /// <summary>
        /// Disposes every non-null result and empties the list; a null list is ignored. The results
        /// must not be used afterwards, which is why CreateFitting reads resultList.Count before
        /// calling this.
        /// </summary>
        void            FreeResultList (List<AutoFittingResult> resultList)
            {
            if (null == resultList)
                return;

            foreach (AutoFittingResult item in resultList)
                {
                if (null != item)
                    item.Dispose();
                }

            resultList.Clear();

            IDisposable disposableList   = resultList as IDisposable;
            if (disposableList != null)
                disposableList.Dispose();
            }

        /// <summary>
        /// Streams the rule file with XmlTextReader, skipping whitespace and with no XmlResolver,
        /// so external resources are not fetched. Each Discipline element is handed to
        /// ReadConditions, which consumes the reader up to the matching end tag, and the conditions
        /// are stored under the element's name attribute. Reading stops at
        /// &lt;/AutoFittingOptions&gt; or at the end of input, and a missing or malformed file
        /// throws out of this method.
        /// </summary>
        void            ReadConditionRules (string fileName)
            {
            XmlTextReader                                   xmlReader = new XmlTextReader (fileName);
            xmlReader.WhitespaceHandling                    = WhitespaceHandling.None;
            xmlReader.XmlResolver                           = null;

            // The expected layout is AutoFittingOptions > Discipline(name) > Condition(name) >
            // Rule. Flanges > Flange > EndPrep and ClassMappings > Branch or Bend > Map >
            // ClassName may also appear inside a Discipline.
            if (xmlReader.Read())
                {
                do
                    {
                    switch (xmlReader.NodeType)
                        {
                        case XmlNodeType.Element:
                            {
                            switch (xmlReader.Name)
                                {
                            case "Discipline":
                                {
                                string                      discipline      = xmlReader.GetAttribute ("name");
                                List<AutoFittingCondition>  conditions      = new List<AutoFittingCondition>();

                                ReadConditions (conditions, xmlReader);
                                // Hashtable.Add throws ArgumentException if two Discipline
                                // elements share a name.
                                _conditionRules.Add (discipline, conditions);
                                break;
                                }
                                }
                            break;
                            }
                        case XmlNodeType.EndElement:
                            {
                            switch (xmlReader.Name)
                                {
                            case "AutoFittingOptions":
                                xmlReader.Close();
                                return;
                                }
                            break;
                            }
                        }
                    }
                while (xmlReader.Read());
                }

            xmlReader.Close();
            }

        /// <summary>
        /// Reads the Rule elements of one Condition and appends an AutoFittingRule for each to
        /// condition.Rules, returning at &lt;/Condition&gt;. The shared reader must be positioned
        /// on the Condition start tag when this is called.
        /// </summary>
        void            ReadRule (AutoFittingCondition condition, XmlTextReader xmlReader)
            {
            List<AutoFittingRule>               ruleList = condition.Rules;

            if (xmlReader.Read())
                {
                do
                    {
                    switch (xmlReader.NodeType)
                        {
                        case XmlNodeType.Element:
                            {
                            switch (xmlReader.Name)
                                {
                            case "Rule":
                                {
                                string                      allowedShapeList;
                                string                      allowedTypeList;
                                bool                        coincident;
                                double                      angle;
                                string                      className;
                                bool                        equalSizes;
                                string                      elbowType;
                                string                      branchType;


                                // allowedTypes and allowedShapes are required. A missing attribute
                                // gives null, and the Length loops below then throw.
                                allowedTypeList     = xmlReader.GetAttribute ("allowedTypes");
                                allowedShapeList    = xmlReader.GetAttribute ("allowedShapes");
                                // Only the exact lower-case text "true" counts; "True" or a
                                // missing attribute gives false.
                                coincident          = ("true" == xmlReader.GetAttribute ("coincident")) ? true : false;
                                angle               = Convert.ToDouble (xmlReader.GetAttribute ("angle"), NumberFormatInfo.InvariantInfo);
                                className           = xmlReader.GetAttribute ("className");
                                equalSizes          = ("true" == xmlReader.GetAttribute ("equalSizes")) ? true : false;
                                elbowType           = "";
                                branchType          = "";

                                // Left as empty strings rather than null, because FindMatchingRule
                                // tests Length and calls ToUpper on these values.
                                if (null != xmlReader.GetAttribute ("elbowType"))
                                    elbowType       = xmlReader.GetAttribute ("elbowType");

                                if (null != xmlReader.GetAttribute ("branchType"))
                                    branchType      = xmlReader.GetAttribute ("branchType");

                                List<BMdEndShape>           validShapeList  = new List<BMdEndShape>();

                                // Each character is one end and is parsed on its own by
                                // Enum.Parse, which accepts a member name or a number. A
                                // two-character string such as "00" yields two ends with enum
                                // value 0, and a character that is neither a member name nor a
                                // digit throws.
                                for (int i = 0; i < allowedShapeList.Length; i++)
                                    {
                                    char                c       = allowedShapeList[i];
                                    validShapeList.Add ((BMdEndShape) Enum.Parse (typeof (Bentley.Building.Mechanical.Components.BMdEndShape), c.ToString()));
                                    }

                                List<BMdAllowedTypes>       validTypeList   = new List<BMdAllowedTypes>();
                                // Connection types use the same per-character parsing; a digit
                                // maps to the BMdAllowedTypes value with that number.
                                for (int i = 0; i < allowedTypeList.Length; i++)
                                    {
                                    char                c       = allowedTypeList[i];
                                    validTypeList.Add ((BMdAllowedTypes) Enum.Parse (typeof (BMdAllowedTypes), c.ToString()));
                                    }

                                // The rule keeps its condition's name, which FindMatchingRule and
                                // the Get...RuleClass methods compare with "Bend" and "Branch".
                                AutoFittingRule             rule    = new AutoFittingRule (condition.Name, className, validShapeList, validTypeList, angle, elbowType, branchType, coincident, equalSizes);
                                ruleList.Add (rule);

                                break;
                                }
                                }

                            break;
                            }
                        case XmlNodeType.EndElement:
                            {
                            switch (xmlReader.Name)
                                {
                            case "Condition":
                                return;
                                }

                            break;
                            }
                        }
                    }
                while (xmlReader.Read());
                }
            }

        /// <summary>
        /// Reads the children of one Discipline until &lt;/Discipline&gt;. Condition elements
        /// become AutoFittingCondition entries in the given list. Flanges and ClassMappings go into
        /// the shared _flangeLibrary and _classNameLibrary, so they are not kept apart by
        /// discipline.
        /// </summary>
        void            ReadConditions (List<AutoFittingCondition> conditions, XmlTextReader xmlReader)
            {
            if (xmlReader.Read())
                {
                do
                    {
                    switch (xmlReader.NodeType)
                        {
                        case XmlNodeType.Element:
                            {
                            switch (xmlReader.Name)
                                {
                            case "Condition":
                                {
                                // ReadRule runs before the condition is added and advances the
                                // shared reader past </Condition>, so this loop resumes after that
                                // end tag.
                                AutoFittingCondition    condition   = new AutoFittingCondition (xmlReader.GetAttribute ("name"));
                                ReadRule (condition, xmlReader);

                                conditions.Add (condition);
                                break;
                                }

                            case "Flanges":
                                ReadFlanges (xmlReader);
                                break;

                            case "ClassMappings":
                                ReadHVACClassMappings (xmlReader);
                                break;
                                }

                            break;
                            }
                        case XmlNodeType.EndElement:
                            {
                            switch (xmlReader.Name)
                                {
                            case "Discipline":
                                return;
                                }

                            break;
                            }
                        }
                    }
                while (xmlReader.Read());
                }
            }

        /// <summary>
        /// Adds the name of each EndPrep element to the flange entry until &lt;/Flange&gt;. An
        /// EndPrep without a name attribute adds null.
        /// </summary>
        void            ReadEndPreps (FlangeEntry flangeEntry, XmlTextReader xmlReader)
            {
            if (xmlReader.Read())
                {
                do
                    {
                    switch (xmlReader.NodeType)
                        {
                        case XmlNodeType.Element:
                            {
                            switch (xmlReader.Name)
                                {
                            case "EndPrep":
                                {
                                flangeEntry.EndPreps.Add (xmlReader.GetAttribute ("name"));
                                break;
                                }
                                }

                            break;
                            }
                        case XmlNodeType.EndElement:
                            {
                            switch (xmlReader.Name)
                                {
                            case "Flange":
                                return;
                                }

                            break;
                            }
                        }
                    }
                while (xmlReader.Read());
                }
            }

        /// <summary>
        /// Reads Flange elements until &lt;/Flanges&gt;. Each entry is added to _flangeLibrary
        /// after ReadEndPreps has consumed its children.
        /// </summary>
        void            ReadFlanges (XmlTextReader xmlReader)
            {
            if (xmlReader.Read())
                {
                do
                    {
                    switch (xmlReader.NodeType)
                        {
                        case XmlNodeType.Element:
                            {
                            switch (xmlReader.Name)
                                {
                            case "Flange":
                                {
                                FlangeEntry             flangeEntry = new FlangeEntry (xmlReader.GetAttribute ("name"));

                                ReadEndPreps (flangeEntry, xmlReader);
                                _flangeLibrary.Add (flangeEntry);
                                break;
                                }
                                }

                            break;
                            }
                        case XmlNodeType.EndElement:
                            {
                            switch (xmlReader.Name)
                                {
                            case "Flanges":
                                return;
                                }

                            break;
                            }
                        }
                    }
                while (xmlReader.Read());
                }
            }

        /// <summary>
        /// component and shape carry over between elements: each ClassName uses the latest Branch
        /// or Bend start tag and the latest Map Shape attribute. For example, &lt;Bend&gt;&lt;Map
        /// Shape="OVAL"&gt;&lt;ClassName Name="HVAC_OVAL_ELBOW" .../&gt; adds an entry for "Bend",
        /// "OVAL", "HVAC_OVAL_ELBOW" and its display name. A ClassName that comes before any
        /// Branch, Bend or Map gets empty strings for those parts.
        /// </summary>
        void            ReadHVACClassMappings (XmlTextReader xmlReader)
            {
            string                      component = "";
            string                      shape = "";

            if (xmlReader.Read())
                {
                do
                    {
                    switch (xmlReader.NodeType)
                        {
                        case XmlNodeType.Element:
                            {
                            switch (xmlReader.Name)
                                {
                            case "Branch":
                                {
                                component = "Branch";
                                break;
                                }

                            case "Bend":
                                {
                                component = "Bend";
                                break;
                                }

                            case "Map":
                                {
                                shape = xmlReader.GetAttribute ("Shape");
                                break;
                                }

                            case "ClassName":
                                {
                                ClassEntry              classEntry = new ClassEntry (component, shape, xmlReader.GetAttribute ("Name"), xmlReader.GetAttribute ("DisplayName"));
                                _classNameLibrary.Add (classEntry);
                                break;
                                }
                                }

                            break;
                            }
                        case XmlNodeType.EndElement:
                            {
                            switch (xmlReader.Name)
                                {
                            case "ClassMappings":
                                return;
                                }

                            break;
                            }
                        }
                    }
                while (xmlReader.Read());
                }
            }

        /// <summary>
        /// Finds the discipline's conditions by exact key and returns the first rule that
        /// FindMatchingRule accepts. Conditions are searched in file order, whatever their names.
        /// Returns null when the discipline is absent or nothing matches.
        /// </summary>
        AutoFittingRule GetRule (string discipline, List<BMdEndShape> shapes, List<BMdAllowedTypes> types, bool coincident, double angle, string elbowType, string branchType, bool matchingSizes, double misalignmentAllowance)
            {
            foreach (DictionaryEntry entry in _conditionRules)
                {
                string                      curDiscipline = (string) entry.Key;
                if (discipline != curDiscipline)
                    continue;

                List<AutoFittingCondition>  conditions      = (List<AutoFittingCondition>) entry.Value;
                return FindMatchingRule (conditions, shapes, types, coincident, angle, elbowType, branchType, matchingSizes, misalignmentAllowance);
                }

            return null;
            }


        /// <summary>
        /// Maps the fitting type to a condition name and returns the Rules of the first condition
        /// with that name under the discipline. Any other fitting type, such as AutoFitting, gives
        /// null, and so does a discipline or condition that is not in the file.
        /// </summary>
        List<AutoFittingRule> GetRules (string discipline, BMdAutoFittingType fittingType)
            {
            string                          condition = "";
            switch (fittingType)
                {
                case BMdAutoFittingType.Transition:
                    condition = "Transition";
                    break;

                case BMdAutoFittingType.Bend:
                    condition = "Bend";
                    break;

                case BMdAutoFittingType.Branch:
                    condition = "Branch";
                    break;

                case BMdAutoFittingType.Cross:
                    condition = "Cross";
                    break;
                }
            if (condition == "")
                return null;

            foreach (DictionaryEntry entry in _conditionRules)
                {
                string                      curDiscipline = (string) entry.Key;
                if (discipline != curDiscipline)
                    continue;

                foreach (AutoFittingCondition curCondition in (List<AutoFittingCondition>) entry.Value)
                    {
                    if (condition != curCondition.Name)
                        continue;

                    return curCondition.Rules;
                    }
                }

            return null;
            }

        /// <summary>
        /// Tries each condition's rules in turn with the same inputs and returns the first match. A
        /// null conditions list, or one with no match, gives null.
        /// </summary>
        AutoFittingRule FindMatchingRule (List<AutoFittingCondition> conditions, List<BMdEndShape> shapes, List<BMdAllowedTypes> types, bool coincident, double angle, string elbowType, string branchType, bool matchingSizes, double misalignmentAllowance)
            {
            if (null == conditions)
                return null;

            foreach (AutoFittingCondition condition in conditions)
                {
                RuleMatchingArgs            args        = new RuleMatchingArgs();
                args.RuleList                                       = condition.Rules;
                args.ShapeList                                      = shapes;
                args.TypeList                                       = types;
                args.Coincident                                     = coincident;
                args.Angle                                          = angle;
                args.ElbowType                                      = elbowType;
                args.BranchType                                     = branchType;
                args.EqualSizes                                     = matchingSizes;
                args.MisalignmentAllowance                          = misalignmentAllowance;

                AutoFittingRule             rule                    = FindMatchingRule (args);
                if (null != args as IDisposable)
                    ((IDisposable) args).Dispose();

                if (null != rule)
                    return rule;
                }

            return null;
            }

        /// <summary>
        /// Chooses a rule from args.RuleList by angle, coincidence, connection types, end shapes,
        /// size equality and elbow or branch type. Normally the first rule in list order that
        /// passes every test wins. In default-turning mode, every passing rule above 15 degrees is
        /// collected and FindClosestRule picks the one nearest the measured angle. Shapes and types
        /// must be non-empty, and a rule must list at least two of each when its counts differ from
        /// the input's.
        /// </summary>
        AutoFittingRule  FindMatchingRule (RuleMatchingArgs args)
            {
            // isBend stays true, so each comparison isBend == esiScheme below reduces to esiScheme
            // itself.
            bool                        isBend          = true;
            bool                        coincident      = args.Coincident;
            double                      angle           = args.Angle;
            List<BMdEndShape>           shapes          = args.ShapeList;
            List<BMdAllowedTypes>       types           = args.TypeList;
            string                      elbowType       = args.ElbowType;
            string                      branchType      = args.BranchType;
            bool                        allOvalOrRound  = false;
            bool                        equalSizes      = args.EqualSizes;
            BMECApi                     bmecApi;

            // extended fitting options
            IToolStateInstance          flag;
            bool                        esiScheme       ;

            List<AutoFittingRule>       ruleList        = args.RuleList;
            if (null == ruleList || 0 == ruleList.Count)
                return null;

            // Handle HVAC Oval & Round turning rule issue
            if ("hvac" == _currentDiscipline.ToLower () && coincident && (angle > 15.0) && (angle < 90.0))
                allOvalOrRound                                  = true;
            else
                allOvalOrRound                                  = false;

            // For HVAC coincident turns strictly between 15 and 90 degrees, allOvalOrRound is set
            // above. Default-turning mode then applies only when every end shape is Round, which
            // is checked below. Outside that case, the mode is chosen per rule inside the loop.
            bool                        useDefaultTurningRule   = false;

            bmecApi                                             = BMECApi.Instance;
            // Misaligned fittings are allowed for piping when either the API flag or this tool
            // state (with "true" in any case) says so; that decides esiScheme.
            flag                                                = bmecApi.ToolStateInstanceContainer["AUTOFIT_ALLOW_MISALIGNED_FITTINGS"];

            if (("piping" == _currentDiscipline.ToLower ()) && 
                ((bmecApi.AllowPlacedMisalignedFittings == true) || ((null != flag) && ("true" == flag.Value.ToLower ()))))
                esiScheme                                       = true;
            else
                esiScheme                                       = false;

            IToolStateInstance          preferenceLastPlacedTurningRule;

            // Setting AUTOFIT_ELBOW_PLACE_TRIM to "true" turns off default-turning mode for Bend
            // rules. GetFittingInsertionData reads the same tool state to force a mitered bend.
            preferenceLastPlacedTurningRule                     = bmecApi.ToolStateInstanceContainer["AUTOFIT_ELBOW_PLACE_TRIM"];

            bool                        useLastPlacedTurningRule;

            if ((null != preferenceLastPlacedTurningRule) && ("true" == preferenceLastPlacedTurningRule.Value.ToLower ()))
                useLastPlacedTurningRule                        = true;
            else
                useLastPlacedTurningRule                        = false;

            // A single non-Round end, for example shapes [Round, Oval], keeps default-turning mode
            // off.
            if (allOvalOrRound)
                {
                useDefaultTurningRule                           = true;
                foreach (BMdEndShape shape in shapes)
                    {
                    if (BMdEndShape.BMdEndShape_Round == shape)
                        continue;

                    useDefaultTurningRule                       = false;
                    break;
                    }
                }

            AutoFittingRule             bestRule        = null;
            List<AutoFittingRule>       validRuleList           = new List<AutoFittingRule>();

            foreach (AutoFittingRule curRule in ruleList)
                {
                // Exact angle test within NativeHelpers.fc_epsilon: a 45-degree turn matches only
                // rules with angle 45.
                bool                        angleMatched        = (Math.Abs (angle - curRule.Angle) < NativeHelpers.fc_epsilon);

                // Outside the HVAC case, the mode is reset for each rule. It is on for Bend rules
                // when esiScheme holds and the last-placed preference is off, and on for Branch
                // rules when esiScheme holds; rules of other conditions keep the previous value.
                // The value left by the last rule examined is what the check after the loop sees.
                if (!allOvalOrRound)
                    {
                    if (curRule.Condition == "Bend")
                        useDefaultTurningRule                   = (isBend == esiScheme) && !useLastPlacedTurningRule;
                    else if (curRule.Condition == "Branch")
                        useDefaultTurningRule                   = (isBend == esiScheme);
                    }

                // In default-turning mode the measured angle is ignored at this step. Every rule
                // above 15 degrees becomes a candidate, and FindClosestRule later chooses among
                // them by angle distance.
                if (useDefaultTurningRule)
                    angleMatched                                = (curRule.Angle > 15.0);

                if (!angleMatched)
                    continue;

                // Coincidence must match exactly; GetFittingInsertionData passes false for
                // branches.
                if (curRule.Coincident != coincident)
                    continue;

                // possible matching rule found
                //
                bool                        coincidentMatched   = true; 
                bool                        connTypesMatched    = true;
                bool                        matchingSize        = true;

                // When the input has a different number of ends than the rule, only the first
                // input end is compared with rule entry 0 and the last with rule entry 1. Here
                // BMdAllowedTypes.Any on the input side acts as the wildcard. For a three-end
                // branch against a two-type rule, types[0] and types[2] are the ones compared.
                if (types.Count != curRule.AllowedTypes.Count)
                    {
                    if (((BMdAllowedTypes.Any != types[0]) && (types[0] != curRule.AllowedTypes[0]))
                        || (((BMdAllowedTypes.Any != types[types.Count - 1]) && (types[types.Count - 1] != curRule.AllowedTypes[1]))))
                        connTypesMatched= false;
                    }
                else
                    {
                    // With equal counts, each position is compared, and here Any on the rule side
                    // acts as the wildcard.
                    for (int index = 0; index < types.Count; ++index)
                        {
                        if ((BMdAllowedTypes.Any != curRule.AllowedTypes[index]) && (types[index] != curRule.AllowedTypes[index]))
                            connTypesMatched    = false;
                        }
                    }

                // coincidentMatched holds the end-shape result. It uses the same first/last or
                // position-by-position comparison as the types, but with no wildcard.
                if (shapes.Count != curRule.AllowedShapes.Count)
                    {
                    if ((shapes[0] != curRule.AllowedShapes[0]) || (shapes[shapes.Count - 1] != curRule.AllowedShapes[1]))
                        coincidentMatched               = false;
                    }
                else
                    {
                    for (int index = 0; index < shapes.Count; ++index)
                        {
                        if (shapes[index] != curRule.AllowedShapes[index])
                            coincidentMatched               = false;
                        }
                    }

                // A rule that requires equal sizes rejects unequal input; a rule without that flag
                // accepts either.
                if (curRule.EqualSizes && !equalSizes)
                    matchingSize                    = false;
                else
                    matchingSize                    = true;


                if (coincidentMatched && connTypesMatched && matchingSize)
                    {
                    // A rule with an elbow type must match the requested one, ignoring case.
                    // Otherwise, a rule with a branch type must match the branch option. A rule
                    // with neither matches on the earlier tests alone. The elbow type is checked
                    // first, so a rule carrying both never has its branch type checked.
                    if (0 != curRule.ElbowType.Length)
                        {
                        if (curRule.ElbowType.ToUpper () == elbowType.ToUpper ())
                            {
                            if (useDefaultTurningRule)
                                validRuleList.Add (curRule);
                            else
                                {
                                // The first passing rule wins, so rule order in the XML file sets
                                // priority.
                                bestRule            = curRule;
                                break;
                                }
                            }
                        }
                    else if (0 != curRule.BranchType.Length)
                        {
                        if (curRule.BranchType.ToUpper () == branchType.ToUpper ())
                            {
                            if (useDefaultTurningRule)
                                validRuleList.Add (curRule);
                            else
                                {
                                bestRule            = curRule;
                                break;
                                }
                            }
                        }
                    else
                        {
                        if (useDefaultTurningRule)
                            validRuleList.Add (curRule);
                        else
                            {
                            bestRule                = curRule;
                            break;
                            }
                        }
                    }
                }

            // Example: a measured 40 degrees, candidates at 45 and 90 with matching shapes, and an
            // allowance of 5 give the 45 rule, since a difference of 5 is not over 5. With an
            // allowance of 3 the result is null. The HVAC all-round case skips the allowance
            // check.
            if ((null == bestRule) && useDefaultTurningRule)
                {
                bestRule                = FindClosestRule (validRuleList, shapes, elbowType, angle);

                if ((bestRule != null) && !allOvalOrRound && (Math.Abs(angle - bestRule.Angle) > args.MisalignmentAllowance))
                    bestRule = null;
                }

            if (null != validRuleList as IDisposable)
                ((IDisposable)validRuleList).Dispose();

            return bestRule;
            }

        /// <summary>
        /// Considers only rules whose end shapes match (first and last against entries 0 and 1 when
        /// counts differ, otherwise every position) and whose elbow type is empty or equal ignoring
        /// case. Among those, it returns the one with the smallest absolute angle difference, and
        /// ties keep the earlier rule because the comparison is strict. Types, coincidence and
        /// sizes are not checked, and an empty list gives null.
        /// </summary>
        AutoFittingRule FindClosestRule (List<AutoFittingRule> rules, List<BMdEndShape> shapes, string elbowType, double angle)
            {
            AutoFittingRule     closestRule = null;
            // -1 marks that no rule has been accepted yet; real differences are never negative.
            double              closestValue = -1.0;
            
            foreach (AutoFittingRule rule in rules)
                {
                bool                    differentRule = false;

                if (shapes.Count != rule.AllowedShapes.Count)
                    {
                    if (shapes[0] != rule.AllowedShapes[0])
                        differentRule                   = true;
                    if (shapes[shapes.Count - 1] != rule.AllowedShapes[1])
                        differentRule                   = true;

                    if (rule.ElbowType != "" && rule.ElbowType.ToUpper () != elbowType.ToUpper ())
                        differentRule                   = true;
                    } 
                else
                    {
                    for (int index = 0; index < shapes.Count; ++index)
                        {
                        if (shapes[index] != rule.AllowedShapes[index])
                            {
                            differentRule               = true;
                            break;
                            }
                        }

                    if (rule.ElbowType != "" && rule.ElbowType.ToUpper () != elbowType.ToUpper ())
                        differentRule                   = true;
                    }

                if (true == differentRule)
                    continue;

                // Example: a measured 60 degrees with candidate rules at 45 and 90 gives
                // differences of 15 and 30, so the 45 rule is returned.
                double              angleDiff       = Math.Abs (angle - rule.Angle);

                if (-1.0 == closestValue || (closestValue > angleDiff))
                    {
                    closestRule     = rule;
                    closestValue    = angleDiff;
                    }
                }

            return closestRule;
            }

        /// <summary>
        /// Pairs the i-th fitting info with trimLength[i]; the array must have at least as many
        /// entries as the list.
        /// </summary>
        void            TrimEnds (List<AutoFittingInfo> autoFittingInfoList, double[] trimLength)
            {
            int                                     index   = 0;
            foreach (AutoFittingInfo afInfo in autoFittingInfoList)
                {
                double      trimLen     = trimLength[index];
                TrimEnd (afInfo, trimLen);
                index++;
                }
            }

        /// <summary>
        /// Applies the same trim length to every info.
        /// </summary>
        void            TrimEnds (List<AutoFittingInfo> autoFittingInfoList, double trimLength)
            {
            foreach (AutoFittingInfo afInfo in autoFittingInfoList)
                TrimEnd (afInfo, trimLength);
            }

        /// <summary>
        /// Runs a spec query, caching by class, where-clause values and spec name when useCaching
        /// is set. A cache hit returns clones with a cleared InstanceId, so callers get unsaved
        /// copies and the cached instances stay untouched; a hit also skips the property-mapping
        /// step and the dialog. A miss adds the class's plant property mappings for non-HVAC
        /// disciplines, runs RunSpecQuery and stores the result.
        /// </summary>
        ECInstanceList     QuerySpec (IECClass ecClass, Hashtable whereClauseList, string specName, bool showDialog, string dialogTitle, bool useCaching)
            {
            // The cache key joins only the clause values, without their names, in Hashtable
            // enumeration order; a single clause NOMINAL_DIAMETER = 4 gives the key "4". The key
            // is built before the plant mappings are added, so it reflects only the caller's
            // clauses.
            string                      whereClause             = "";
            foreach (DictionaryEntry entry in whereClauseList)
                whereClause                                     += entry.Value.ToString();

            // Lower-casing makes the cache lookup ignore case in the spec name; a null specName
            // throws here.
            string                      preferredKeyValue       = specName.ToLower();

            List<QueryCacheEntry>       cacheEntries;
            if (useCaching)
                {
                if (_queryCache.Contains (ecClass))
                    {
                    cacheEntries        = (List<QueryCacheEntry>) _queryCache[ecClass];
                    foreach (QueryCacheEntry curEntry in cacheEntries)
                        {
                        if ((curEntry.Key == whereClause) && (curEntry.SpecName == preferredKeyValue))
                            {
                            ECInstanceList      cachedInstanceList = new ECInstanceList();
                            foreach (IECInstance curInstance in curEntry.InstanceList)
                                {
                                IECInstance   newComponent   = curInstance.Clone () as IECInstance;
                                newComponent.InstanceId     = "";
                                cachedInstanceList.Add (newComponent);
                                }
                            return cachedInstanceList;
                            }
                        }
                    }
                }

            if ("hvac" != _currentDiscipline.ToLower ())
                {
                // Mappings are added to the caller's Hashtable without overwriting any key the
                // caller already set, so the caller's table holds more entries after the call.
                foreach (DictionaryEntry entry in NativeHelpers.GetPlantPropertyMappings (ecClass))
                    {
                    if (!whereClauseList.ContainsKey (entry.Key as string))
                        whereClauseList.Add (entry.Key as string, entry.Value as string);
                    }
                }

            ECInstanceList                                      instanceList            = BMECApi.Instance.RunSpecQuery (ecClass, whereClauseList, specName, showDialog, dialogTitle);

            if (useCaching)
                {
                // A miss stores a new entry even when the class already has entries, so one class
                // can hold entries for many clause and spec pairs.
                QueryCacheEntry         cacheEntry  = new QueryCacheEntry (whereClause, preferredKeyValue, instanceList);

                if (_queryCache.Contains (ecClass))
                    cacheEntries        = (List<QueryCacheEntry>)_queryCache [ecClass];
                else
                    cacheEntries        = new  List<QueryCacheEntry>();

                cacheEntries.Add (cacheEntry);

                if (!_queryCache.Contains (ecClass))
                    _queryCache.Add (ecClass, cacheEntries);
                }

            return instanceList;
            }

        /// <summary>
        /// Cached form of the full QuerySpec.
        /// </summary>
        ECInstanceList     QuerySpec (IECClass ecClass, Hashtable whereClauseList, string specName, bool showDialog, string dialogTitle)
            {
            return QuerySpec (ecClass, whereClauseList, specName, showDialog, dialogTitle, true);
            }

        /// <summary>
        /// Uncached query with no dialog and an empty title. Like the full overload, it adds plant
        /// property mappings to the caller's table for non-HVAC disciplines.
        /// </summary>
        ECInstanceList     QuerySpec (IECClass ecClass, Hashtable whereClauseList, string specName)
            {
            BMECApi     bmecApi = BMECApi.Instance;

            if ("hvac" != _currentDiscipline.ToLower ())
                {
                foreach (DictionaryEntry entry in NativeHelpers.GetPlantPropertyMappings (ecClass))
                    {
                    if (!whereClauseList.ContainsKey (entry.Key as string))
                        whereClauseList.Add (entry.Key as string, entry.Value as string);
                    }
                }

            return bmecApi.RunSpecQuery (ecClass, whereClauseList, specName, false, "");
            }

        /// <summary>
        /// Queries by a single size property whose name depends on the discipline. It is
        /// MAIN_DIAMETER for round HVAC (judged by _currentHvacShape), MAIN_WIDTH for other HVAC
        /// shapes, and NOMINAL_DIAMETER otherwise. The diameter is stored boxed as a double.
        /// </summary>
        ECInstanceList     QuerySpec (IECClass ecClass, double diameter, string specName)
            {
            Hashtable       whereClauseList = new Hashtable();

            string          diameterPropertyName;
            if ("hvac" == _currentDiscipline.ToLower ())
                {
                if (_currentHvacShape == "ROUND")
                    diameterPropertyName = "MAIN_DIAMETER";
                else
                    diameterPropertyName = "MAIN_WIDTH";
                }
            else
                {
                diameterPropertyName = "NOMINAL_DIAMETER";
                }
            whereClauseList.Add (diameterPropertyName, diameter);

            return QuerySpec (ecClass, whereClauseList, specName);
            }

        /// <summary>
        /// Returns the first instance that survives the size and end-prep filters and, if it has
        /// UPDATE_GRAPHICS, sets that to true. A null or empty list, or no survivor, gives null.
        /// </summary>
        IECInstance     GetInstance (ECInstanceList instanceList, FilterArgs args)
            {
            IECInstance           instance          = null;
            if (instanceList != null && instanceList.Count != 0)
                {
                ECInstanceList                      filteredInstanceList    = GetInstanceList (instanceList, args, false);
                instance                                                    = filteredInstanceList.Count != 0 ? filteredInstanceList[0] : null;

                if (instance != null)
                    {
                    IECPropertyValue        updateGraphicsFlag  = instance.GetPropertyValue ("UPDATE_GRAPHICS");
                    if (updateGraphicsFlag != null)
                        updateGraphicsFlag.NativeValue   = true;
                    }
                }

            return instance;
            }

        /// <summary>
        /// Filters by end sizes, then, for non-HVAC, by end preps. If no candidate passes the
        /// end-prep test on the first pass, the fitting info list in filterArgs is reversed in
        /// place and the loop runs once more. This finds a fitting whose ends suit the connections
        /// in the opposite order, and after that retry the list is reversed back, so the caller's
        /// order is restored. A caller passing true gets no retry.
        /// </summary>
        ECInstanceList     GetInstanceList (ECInstanceList instanceList, FilterArgs filterArgs, bool testingReverseOrder)
            {
            while (true)
                {
                ECInstanceList      filteredByDiameterList  = FilterInstanceListBySize (instanceList, filterArgs);
                // An empty size match is returned at once, without trying the end-prep filter.
                if (0 == filteredByDiameterList.Count)
                    return filteredByDiameterList;

                ECInstanceList                  filteredByEndPrepList   = filteredByDiameterList;

                if (BMdDiscipline.BMdDiscipline_Hvac != filterArgs.Discipline)
                    {
                    filteredByEndPrepList   = FilterInstanceListByEndPrep (filteredByDiameterList, filterArgs);
                    if ((0 == filteredByEndPrepList.Count) && !testingReverseOrder)
                        {
                        filterArgs.AutoFittingInfoList.Reverse ();
                        testingReverseOrder = true;
                        continue;
                        }
                    }

                if (testingReverseOrder)
                    filterArgs.AutoFittingInfoList.Reverse ();

                return filteredByEndPrepList;
                }
            }

        /// <summary>
        /// Places a flange between two components when the first, in some order, is a flange and
        /// the second is not. If only components[1] is a flange, a reversed copy of the list is
        /// tried once more. Two flanges, no flange, or a second failure return null. The caller's
        /// components list is not changed, and at least two components are required.
        /// </summary>
        unsafe AutoFittingResult      InsertFlange (List<BMECObject> components, _dPoint3d* pPoint, bool testingReverseOrder)
            {
            List<AutoFittingInfo> autoFittingInfoList = null;

            while (true)
                {
                autoFittingInfoList                             = new List<AutoFittingInfo>();
                foreach (BMECObject bmecObject in components)
                    autoFittingInfoList.Add (new AutoFittingInfo (bmecObject, pPoint));

                bool                isFlange0               = NativeHelpers.IsFlange (autoFittingInfoList[0]);
                bool                isFlange1               = NativeHelpers.IsFlange (autoFittingInfoList[1]);

                if (isFlange0 && !isFlange1)
                    break;

                foreach (AutoFittingInfo afInfo in autoFittingInfoList)
                    {
                    afInfo.Clear();
                    if (null != afInfo as IDisposable)
                        ((IDisposable) afInfo).Dispose();
                    }

                autoFittingInfoList.Clear();
                if (null != autoFittingInfoList as IDisposable)
                    ((IDisposable) autoFittingInfoList).Dispose();

                if (!(isFlange1 && !testingReverseOrder))
                    return null;

                List<BMECObject>                    reversedList    = new List<BMECObject>();
                reversedList.AddRange (components);
                reversedList.Reverse ();

                testingReverseOrder                 = true;
                components                          = reversedList;
                }

            // The non-flange component is moved to index 0 before CreateFlange, so it is treated
            // as the main object when the pipeline is chosen.
            autoFittingInfoList.Reverse ();
            BMECObject                  flangeObject                   = CreateFlange (autoFittingInfoList);
            AutoFittingResult           result  = null;

            if (null != flangeObject)
                {
                SelectPipelineForFitting (autoFittingInfoList[0].Object, autoFittingInfoList[1].Object, flangeObject);

                // The result is a Write of the new flange, marked as an autofitting of type
                // Flange.
                result                                              = new AutoFittingResult();
                result.Object                                       = flangeObject;
                result.PersistChange                                = BMdPersistChange.Write;
                result.IsAutoFitting                                = true;
                result.AutoFittingResultType                        = BMdAutoFittingResult.Flange;
                }

            // The infos are disposed whether or not a flange was created.
            foreach (AutoFittingInfo afInfo in autoFittingInfoList)
                {
                afInfo.Clear ();
                if (null != afInfo as IDisposable)
                    ((IDisposable) afInfo).Dispose();
                }

            autoFittingInfoList.Clear();
            if (null != autoFittingInfoList as IDisposable)
                ((IDisposable) autoFittingInfoList).Dispose();

            return result;
            }

         /// <summary>
         /// Replaces _jointLibrary with entries read from the JOINT class's joint-type custom
         /// attribute. Each JOINT_TYPE struct gives a joint name, two end-prep lists and the
         /// MATCH_PROPERTY list. If the schema has no JOINT class, or it has no custom attributes,
         /// the library stays empty.
         /// </summary>
         void            CreateJointLibrary()
            {
            _jointLibrary           = new JointLibrary();

            BMECApi                                 api                 = BMECApi.Instance;

            IECClass                                jointClass          = BMECInstanceManager.Instance.Schema.GetClass("JOINT");

            if (null != jointClass)
                {
                IList<IECInstance>                  customAttributes    = jointClass.GetCustomAttributeList();
                if (null != customAttributes)
                    {
                    foreach (IECInstance attribute in customAttributes)
                        {
                        if ("OpenPlant_3D_JointTypeProperties_Map" != attribute.ClassDefinition.Name)
                            continue;

                        IECArrayValue                   jointTypeProperties = attribute["JOINT_TYPE"] as IECArrayValue;
                        foreach (IECStructValue jointType in jointTypeProperties)
                            {
                            IECPropertyValue            jointName           = jointType["JOINT_NAME"];
                            IECArrayValue               firstEndPreps       = jointType["END_PREPARATION_1"] as IECArrayValue;
                            IECArrayValue               secondEndPreps      = jointType["END_PREPARATION_2"] as IECArrayValue;
                            IECArrayValue               matchProperties     = jointType["MATCH_PROPERTY"] as IECArrayValue;
                            JointEntry                  entry               = new JointEntry (jointName.StringValue);
                            int                         index;

                            // Null entries are skipped in both end-prep arrays. They are not
                            // skipped in MATCH_PROPERTY below, where StringValue is read for every
                            // entry.
                            for (index = 0; index < firstEndPreps.Count; index++)
                                {
                                if (firstEndPreps[index].IsNull)
                                    continue;

                                entry.FirstEndPreps.Add (firstEndPreps[index].StringValue);
                                }

                            for (index = 0; index < secondEndPreps.Count; index++)
                                {
                                if (secondEndPreps[index].IsNull)
                                    continue;

                                entry.SecondEndPreps.Add (secondEndPreps[index].StringValue);
                                }

                            for (index = 0; index < matchProperties.Count; index++)
                                {
                                entry.MatchingProperties.Add (matchProperties[index].StringValue);
                                }

                            _jointLibrary.Add (entry);
                            }
                        }
                    }
                }
            }
        
        /// <summary>
        /// Creates a pipe bend between the first two infos when the AUTOFIT_CORNER_OPTION tool
        /// state exists, and returns null otherwise.
        /// </summary>
        unsafe BMECObject     InsertPipeBend (List<AutoFittingInfo> autoFittingInfoList)
            {
            IToolStateInstanceContainer container       = BMECApi.Instance.ToolStateInstanceContainer;
            IToolStateInstance          cornerOption    = container["AUTOFIT_CORNER_OPTION"];

            if (null != cornerOption)
                {
                // The bend angle is 180 minus the angle between the two end directions in degrees.
                // Directions 90 degrees apart give 90, directions 135 degrees apart give 45, and
                // opposite directions give 0.
                IECInstance         pipeBendInstance    = this.SetupBendInstance (180.0 - Math.Abs (NativeHelpers.mdlVec_angleBetweenVectors (autoFittingInfoList[0].Direction, autoFittingInfoList[1].Direction) * NativeHelpers.fc_180overpi));
                if (null == pipeBendInstance)
                    return null;

                // The corner option is switched to pipe bend only around the CreatePipeBend call
                // and then set back, so the user's setting is the same after a normal return.
                string              oldCornerOption     = cornerOption.Value;
                cornerOption.Value           = CORNR_OPT_PIPE_BEND;
                // The last argument is true for piping only.
                BMECObject      bendObject          = CreatePipeBend (autoFittingInfoList, pipeBendInstance, "piping" == _currentDiscipline.ToLower ());
                cornerOption.Value           = oldCornerOption;

                return bendObject;
                }

            return null;
            }

        /// <summary>
        /// Places a bend between exactly two infos. A pipe-bend corner option in piping goes
        /// straight to InsertPipeBend. Otherwise the matched rule's elbow is used, unless the
        /// measured angle exceeds the rule angle by more than the OPM_TRIMMED_ELBOW_ANGLE_TOL
        /// tolerance; then a pipe bend replaces it and a warning is sent to the message center.
        /// </summary>
        BMECObject     InsertBend (List<AutoFittingInfo> autoFittingInfoList)
            {
            if (2 != autoFittingInfoList.Count)
                return null;

            BMECApi             bmecApi     = BMECApi.Instance;
            IToolStateInstanceContainer container       = bmecApi.ToolStateInstanceContainer;
            IToolStateInstance          stateInstance   = container["AUTOFIT_CORNER_OPTION"];

            if ((null != stateInstance) && (CORNR_OPT_PIPE_BEND == stateInstance.Value) && ("piping" == _currentDiscipline.ToLower ()))
                return InsertPipeBend (autoFittingInfoList);

            BMECInstanceManager         biMgr       = BMECInstanceManager.Instance;

            FittingInsertionData                insertionData       = GetFittingInsertionData (autoFittingInfoList, BMdAutoFittingType.Bend);
            if (null == insertionData)
                return null;

            BMECObject      bendObject          = null;
            string          strCornerOption     = "";

            if ((null != insertionData.Rule) && (null != insertionData.Instance))
                {
                // ANGLE holds the measured angle written by GetFittingInsertionData, so dDiffAngle
                // is the measured angle minus the rule angle.
                double              dAngle              = insertionData.Instance.GetPropertyValue ("ANGLE").DoubleValue;
                double              dDiffAngle          = dAngle - insertionData.Rule.Angle;
                double              dElbowTol           = 0.0;
                string              strTolValue         = BMECInstanceManager.FindConfigVariableName ("OPM_TRIMMED_ELBOW_ANGLE_TOL");
                // An unset or unparsable tolerance counts as 0, and then any measured angle above
                // the rule angle switches to a pipe bend.
                if (strTolValue != "" && strTolValue != null)
                {
                    if (!Double.TryParse (strTolValue, out dElbowTol))
                        dElbowTol       = 0.0;
                }

                // Example: a measured 60 with a 45-degree rule gives 15. A tolerance of 10
                // replaces the elbow with a pipe bend, while a tolerance of 20 keeps the elbow. A
                // measured angle below the rule angle gives a negative difference and never
                // switches.
                if ((dDiffAngle > 0.0) && (dDiffAngle > dElbowTol))
                    {
                    insertionData.Dispose ();

                    BMECObject          pipeBend            = InsertPipeBend (autoFittingInfoList);
                    if (null == pipeBend)
                        return null;

                    // Send warning to the message center for TR# 184815
                    String  strShort;
                    String  strLong;
                    strShort = String.Format(CentralLocalized.Elbow_replaced_with_bend_SHORT, pipeBend.Instance.ClassDefinition.Name, insertionData.Instance.ClassDefinition.Name);
                    strLong = String.Format(CentralLocalized.Elbow_replaced_with_bend_LONG, insertionData.Instance.ClassDefinition.Name, pipeBend.Instance.ClassDefinition.Name);
                    bmecApi.SendToMessageCenter(MessageCenterAction.Message_Warning,
                                                strShort,
                                                strLong);
                    return pipeBend;
                    }

                // The elbow instance is set up from the rule's class and angle together with the
                // measured angle. A null result means no bend is created and null is returned.
                IECInstance         instance        = NativeHelpers.SetupElbowInstance (insertionData.Instance, insertionData.Rule.ClassName, insertionData.Rule.Angle, dAngle);

                if (null != instance)
                    {
                    bool                        cornerRestoreFlag   = false;
                    string                      strUsePipeBend;

                    // For turns above 90 degrees, the corner option is set to pipe bend for the
                    // CreateBend call, unless USE_BEND_TABLE_FOR_AUTOFITTING is "TRUE" in any case
                    // or the option already says pipe bend. stateInstance is reassigned to the
                    // corner option whenever the flag is set, so the restore below writes back to
                    // that same tool state.
                    if (dAngle > 90.0)
                        {
                        strUsePipeBend                  = "false";
                        stateInstance                   = container["USE_BEND_TABLE_FOR_AUTOFITTING"];
                        if (null != stateInstance)
                            strUsePipeBend              = stateInstance.Value;

                        stateInstance                   = container["AUTOFIT_CORNER_OPTION"];
                        if ((null != stateInstance) && (strUsePipeBend.ToUpper() != "TRUE") && stateInstance.Value != CORNR_OPT_PIPE_BEND)
                            {
                            cornerRestoreFlag               = true;
                            strCornerOption                 = stateInstance.Value;
                            stateInstance.Value             = CORNR_OPT_PIPE_BEND;
                            }
                        }

                    // The context carries the infos, the rule, the prepared elbow instance and the
                    // discipline into CreateBend, and is disposed right after.
                    AutoFittingContext context = new AutoFittingContext(autoFittingInfoList, insertionData.Rule, instance, _currentDiscipline);
                    bendObject = CreateBend (context);
                    if (context != null)
                        ((IDisposable)context).Dispose();

                    if (cornerRestoreFlag)
                        stateInstance.Value              = strCornerOption;
                    }
                }

            // Reached after the elbow path or when no elbow could be set up; the insertion data is
            // disposed in both cases.
            insertionData.Dispose();
            return bendObject;
            }

        /// <summary>
        /// Places a branch between exactly three infos using the matched rule and instance. A wrong
        /// count, or no matching rule, gives null.
        /// </summary>
        BMECObject     InsertBranch (List<AutoFittingInfo> autoFittingInfoList)
            {
            if (3 != autoFittingInfoList.Count)
                return null;

            BMECApi                     bmecApi     = BMECApi.Instance;
            BMECInstanceManager         biMgr       = BMECInstanceManager.Instance;

            FittingInsertionData        insertionData   = GetFittingInsertionData (autoFittingInfoList, BMdAutoFittingType.Branch);
            if (null == insertionData)
                return null;

            // create fitting object
            //
            AutoFittingContext          context     = new AutoFittingContext (autoFittingInfoList, insertionData.Rule, insertionData.Instance, _currentDiscipline);
            // CreateBranch receives the rule and instance through the context; the insertion data
            // is disposed afterwards.
            BMECObject                  branchObject    = CreateBranch (context);

            insertionData.Dispose ();

            return branchObject;
            }

        /// <summary>
        /// Places a transition between exactly two infos; the context and the insertion data are
        /// disposed after CreateTransition.
        /// </summary>
        BMECObject     InsertTransition (List<AutoFittingInfo> autoFittingInfoList)
            {
            if (2 != autoFittingInfoList.Count)
                return null;

            BMECApi                                 bmecApi                 = BMECApi.Instance;
            BMECInstanceManager                     biMgr                   = BMECInstanceManager.Instance;

            FittingInsertionData insertionData              = GetFittingInsertionData (autoFittingInfoList, BMdAutoFittingType.Transition);
            if (null == insertionData)
                return null;

            // create fitting object
                {
                AutoFittingContext                              context         = new AutoFittingContext (autoFittingInfoList, insertionData.Rule, insertionData.Instance, _currentDiscipline);
                BMECObject                                      transition      = CreateTransition (context);
                if (context != null)
                    ((IDisposable)context).Dispose();

                insertionData.Dispose ();
                return transition;
                }
            }

        /// <summary>
        /// Creates one AutoFittingInfo per component, in order. A component with no ports stops the
        /// loop: the infos already made are disposed, an empty list is returned, and later
        /// components are not examined. The port list is created only to count ports.
        /// </summary>
        unsafe List<AutoFittingInfo> CreateAutoFittingInfoList (List<BMECObject> components, _dPoint3d* pPoint)
            {
            List<AutoFittingInfo> autoFittingInfoList = new List<AutoFittingInfo>();

            foreach (BMECObject component in components)
                {
                List<MDPort>                    portList        = component.CreatePortList ();
                int                             portCount       = portList.Count;

                portList.Clear();
                if (null != portList as IDisposable)
                    ((IDisposable) portList).Dispose();

                if (0 == portCount)
                    {
                    foreach (AutoFittingInfo afInfo in autoFittingInfoList)
                        {
                        afInfo.Clear();
                        if (null != afInfo as IDisposable)
                            ((IDisposable)afInfo).Dispose();
                        }

                    autoFittingInfoList.Clear();
                    break;
                    }
                else
                    autoFittingInfoList.Add (new AutoFittingInfo (component, pPoint));
                }

            return autoFittingInfoList;
            }

        /// <summary>
        /// Prepares a fitting: it orders the infos in place (the caller's list), measures the turn
        /// angle, checks sizes, finds a rule, creates an instance of the rule's class and copies
        /// the main component's specification onto it. It returns null when a bend joins unequal
        /// sizes, when the discipline has no condition for the fitting type, when no rule is found,
        /// or when the class cannot be instantiated.
        /// </summary>
        unsafe FittingInsertionData GetFittingInsertionData (List<AutoFittingInfo> autoFittingInfoList, BMdAutoFittingType fittingType)
            {
            NativeHelpers.OrderAutoFittingInfoList (autoFittingInfoList);

            bool                        coincident      = true;
            int                         branchIndex     = 1;

            // Branches are never coincident and measure the angle between info 0 and info 2. Other
            // fittings are coincident only if every info is, and measure the angle between infos 0
            // and 1.
            if (BMdAutoFittingType.Branch == fittingType)
                {
                coincident                              = false;
                branchIndex                             = 2;
                }
            else
                {
                foreach (AutoFittingInfo info in autoFittingInfoList)
                    {
                    coincident                          = coincident && info.IsCoincident;
                    }
                }

            // Same angle formula as InsertPipeBend, so a right-angle turn gives 90 and a straight
            // run gives 0.
            double                      angle           = 180.0 - Math.Abs (NativeHelpers.mdlVec_angleBetweenVectors (autoFittingInfoList[0].Direction, autoFittingInfoList[branchIndex].Direction) * NativeHelpers.fc_180overpi);
            bool                        equalSizes      = true;
            double                      width           = (double) -1;
            double                      depth           = (double) -1;
            string                      elbowRadius;
            string                      branchOption;

            // Sizes are equal only if every info has exactly the first info's Width and Depth,
            // with -1 marking the first pass. For example, widths 4, 4 and 2 give false at the
            // third info.
            foreach (AutoFittingInfo afInfo in autoFittingInfoList)
                {
                if ((width != -1.0) && (depth != -1.0))
                    {
                    if ((afInfo.Width != width) || (afInfo.Depth != depth))
                        {
                        equalSizes                      = false;
                        break;
                        }
                    }
                else
                    {
                    width                                           = afInfo.Width;
                    depth                                           = afInfo.Depth;
                    }
                }

            // A bend between different sizes is not attempted at all.
            if ((BMdAutoFittingType.Bend == fittingType) && (!equalSizes))
                return null;

            List<BMdAllowedTypes>   types   = new  List<BMdAllowedTypes>();
            List<BMdEndShape>       shapes  = new  List<BMdEndShape>();

            // types and shapes follow the order set by OrderAutoFittingInfoList, which the
            // first/last comparisons in FindMatchingRule rely on.
            foreach (AutoFittingInfo afInfo in autoFittingInfoList)
                {
                types.Add ((BMdAllowedTypes)afInfo.ElementType);
                shapes.Add (afInfo.Shape);
                }

            List<AutoFittingRule>   ruleList        = GetRules (_currentDiscipline, fittingType);
            if (null == ruleList)
                {
                types.Clear();
                shapes.Clear();

                if (null != types as IDisposable)
                    ((IDisposable)types).Dispose();

                if (null != shapes as IDisposable)
                    ((IDisposable)shapes).Dispose();

                return null;
                }

            BMECApi                                 bmecApi                  = BMECApi.Instance;
            IToolStateInstanceContainer toolStateInstanceContainer  = bmecApi.ToolStateInstanceContainer;
            elbowRadius                                                         = "";

            // Get radius type combo-box option
            IToolStateInstance          elbowRadiusOption                           = toolStateInstanceContainer["AUTOFIT_ELBOW_RADIUS"];

            // An absent AUTOFIT_ELBOW_RADIUS leaves elbowRadius empty, which only rules without an
            // elbow type can match.
            if (null != elbowRadiusOption)
                elbowRadius                                                         = elbowRadiusOption.Value;

            // Non-HVAC disciplines always use "Tee" as the branch option.
            branchOption                                                        = "Tee";

            if ("hvac" == _currentDiscipline.ToLower ())
                {
                // Get HVAC branch tee option
                elbowRadiusOption                                               = toolStateInstanceContainer["AUTOFIT_HVAC_BRANCH_OPTIONS"];
                if (null != elbowRadiusOption)
                    branchOption                                                    = elbowRadiusOption.Value;
                }

            // For piping turns under 90 degrees, the AUTOFIT_ELBOW_PLACE_TRIM preference changes
            // which fallback is used when no rule matches.
            bool                    forceMiteredBend        = false;

            // For piping, apply preference to force specific Short Radius
            if ("piping" == _currentDiscipline.ToLower () && (angle < 90.0))
                {
                IToolStateInstance      preferenceForceBendType = toolStateInstanceContainer["AUTOFIT_ELBOW_PLACE_TRIM"];

                if ((preferenceForceBendType != null) && "true" == preferenceForceBendType.Value.ToLower ())
                    forceMiteredBend                                                    = true;
                }

            // Query rule
            RuleMatchingArgs        args        = new RuleMatchingArgs();
            args.RuleList                                                               = ruleList;
            args.ShapeList                                                              = shapes;
            args.TypeList                                                               = types;
            args.Coincident                                                             = coincident;
            args.Angle                                                                  = angle;
            args.ElbowType                                                              = elbowRadius;
            args.BranchType                                                             = branchOption;
            args.EqualSizes                                                             = equalSizes;
            // First attempt: matching against the rules of this fitting type's condition only.
            AutoFittingRule         foundRule       = FindMatchingRule (args);

            if (null == foundRule)
                {
                // Without the preference, a bend falls back to the rule nearest in angle among
                // those with matching shapes and elbow type, with no limit on the angle
                // difference. Branches and transitions get no fallback.
                if (false == forceMiteredBend && (BMdAutoFittingType.Bend == fittingType))
                    {
                    foundRule                                                           = FindClosestRule (ruleList, shapes, elbowRadius, angle);
                    }
                else if (forceMiteredBend && (BMdAutoFittingType.Bend == fittingType))
                    {
                    string                  sSpecRadiusType = "";
                    double                  specifiedAngle = 0.0;

                    // Get specified radius type from combo-box option
                    IToolStateInstance          specifiedRadiusOption                          = toolStateInstanceContainer["AUTOFIT_ELBOW_RADIUS"];
                    if (null != specifiedRadiusOption)
                        sSpecRadiusType                                                        = specifiedRadiusOption.Value;

                    // Get specified angle
                    specifiedRadiusOption                                                      = toolStateInstanceContainer["AUTOFIT_ELBOW_ANGLE"];
                    if ((specifiedRadiusOption != null) && (!Double.TryParse (specifiedRadiusOption.Value, out specifiedAngle)))
                        specifiedAngle                                                         = 0.0;

                    // With the preference, rules are looked up at the AUTOFIT_ELBOW_ANGLE value
                    // instead of the measured angle, and only when the measured angle is not
                    // larger. With 45 configured, a 30-degree turn searches for 45-degree rules
                    // and a 60-degree turn gets none. A missing or unparsable setting leaves 0, so
                    // only a 0-degree turn qualifies.
                    if (angle <= specifiedAngle)
                        {
                        double                  misalignmentAllowance           = autoFittingInfoList[0].MisalignmentAllowance;
                        // GetRule searches every condition of the discipline, not just Bend, and
                        // passes the first info's misalignment allowance.
                        foundRule                                               = GetRule (_currentDiscipline, shapes, types, coincident, specifiedAngle, sSpecRadiusType, branchOption, equalSizes, misalignmentAllowance);
                        }
                    }
                }

            if (null != args as IDisposable)
                ((IDisposable) args).Dispose();
            types.Clear();
            shapes.Clear();

            if (null != types as IDisposable)
                ((IDisposable) types).Dispose();

            if (null != shapes as IDisposable)
                ((IDisposable) shapes).Dispose();

            if (null == foundRule)
                return null;

            // Create class instance
            IECInstance         classInstance;

            // The instance manager creates an instance of the rule's ClassName; null is returned
            // if that class cannot be created.
            classInstance                                       = bmecApi.InstanceManager.CreateECInstance (foundRule.ClassName);

            if (null == classInstance)
                return null;

            // ANGLE is set to the measured angle rather than the rule angle, because InsertBend
            // compares the two.
            IECPropertyValue    anglePropertyValue  = classInstance.FindPropertyValue ("ANGLE", true, false, false);

            if (null != anglePropertyValue)
                anglePropertyValue.DoubleValue               = angle;

            // copy specification from component to be governed
            //
            NativeHelpers.CopyPropertyValue (classInstance, autoFittingInfoList[0].Object.Instance, "SPECIFICATION");

            // For HVAC, the fitting's shape is recorded in _currentHvacShape, which the spec
            // queries and size filters read afterwards.
            if ("hvac" == _currentDiscipline.ToLower ())
                {
                _currentHvacShape                                               = NativeHelpers.GetStringValue (classInstance, "COMPONENT_SHAPE");
                }

            return new FittingInsertionData (foundRule, classInstance);
            }

        /// <summary>
        /// Creates the fitting for a transition, bend or branch and builds the result list. The
        /// list holds one entry per info, carrying the info's own persist change and not marked as
        /// an autofitting, followed by the new fitting as a Write autofitting, so a successful list
        /// has one more entry than there are infos. Cross and other types, and a failed insertion,
        /// give an empty list.
        /// </summary>
        List<AutoFittingResult> CreateInsertFittingResultList (List<AutoFittingInfo> autoFittingInfoList, BMdAutoFittingType fittingType)
            {
            List<AutoFittingResult> resultAutoFittingResultList = new List<AutoFittingResult>();

            BMECApi                                 bmecApi                 = BMECApi.Instance;
            BMECObject                              fittingObject           = null;

            switch (fittingType)
                {
                case BMdAutoFittingType.Transition:
                    fittingObject                   = InsertTransition (autoFittingInfoList);
                    break;

                case BMdAutoFittingType.Bend:
                    fittingObject                   = InsertBend (autoFittingInfoList);
                    break;

                case BMdAutoFittingType.Branch:
                    fittingObject                   = InsertBranch (autoFittingInfoList);
                    break;
                }

            if (null == fittingObject)
                return resultAutoFittingResultList;

            // Index 0 is the main component after GetFittingInsertionData has ordered the infos,
            // and the fitting joins its network system and segment.
            BMECObject mainObject = autoFittingInfoList[0].Object;
            fittingObject.NetworkSystem                         = mainObject.NetworkSystem;
            fittingObject.NetworkSegment                        = mainObject.NetworkSegment;

            // Fastener placement references and cache are cleared before the new fitting is
            // registered as the only reference component, with wafered adjustment turned on.
            bmecApi.FastenerPlacementUtil.ClearRefComponents ();
            bmecApi.FastenerPlacementUtil.Cache.Clear ();

            foreach (AutoFittingInfo afInfo in autoFittingInfoList)
                {
                AutoFittingResult       afResult            = new AutoFittingResult();
                afResult.Object                                                             = afInfo.Object;
                afResult.PersistChange                                                      = afInfo.PersistChange;
                afResult.IsAutoFitting                                                      = false;

                resultAutoFittingResultList.Add (afResult);
                }

            AutoFittingResult           result  = new AutoFittingResult();
            result.Object                                                                   = fittingObject;
            result.PersistChange                                                            = BMdPersistChange.Write;
            result.IsAutoFitting                                                            = true;
            bmecApi.FastenerPlacementUtil.AddRefComponent (fittingObject);
            bmecApi.FastenerPlacementUtil.WaferedAdjustment = true;

            resultAutoFittingResultList.Add (result);


            return resultAutoFittingResultList;
            }

        /// <summary>
        /// Registers a new BMECObject for the result's instance as a fastener reference, for bend
        /// and branch results only.
        /// </summary>
        void            SetFastenerPlacementReferenceComponent (AutoFittingResult afResult)
            {
            BMECApi                     bmecApi = BMECApi.Instance;
            if ((afResult.AutoFittingResultType == BMdAutoFittingResult.Bend) ||
                (afResult.AutoFittingResultType == BMdAutoFittingResult.Branch))
                {
                BMECObject      bmecObject  = bmecApi.CreateBMECObjectForInstance (afResult.Object.Instance);
                bmecApi.FastenerPlacementUtil.AddRefComponent (bmecObject);
                bmecApi.FastenerPlacementUtil.WaferedAdjustment = true;
                }
            }

        /// <summary>
        /// Collects the SecondEndPreps of every joint the library matches for the two end preps,
        /// keeping duplicates. An empty list means no joint.
        /// </summary>
        List<string>       GetValidEndPreps (string sourceEndPrep, string targetEndPrep)
            {
            List<JointEntry>                        jointList               = _jointLibrary.GetMatchingJoints (sourceEndPrep, targetEndPrep);
            List<string>                            validEndPreps           = new List<string>();

            foreach (JointEntry joint in jointList)
                validEndPreps.AddRange(joint.SecondEndPreps);

            return validEndPreps;
            }

        /// <summary>
        /// Same lookup with an empty target end prep.
        /// </summary>
        List<string>       GetValidEndPreps (string sourceEndPrep)
            {
            return GetValidEndPreps (sourceEndPrep, "");
            }

        /// <summary>
        /// Same joint lookup, but returns the joints' MATCH_PROPERTY names.
        /// </summary>
        List<string>      GetMatchingProps (string sourceEndPrep, string targetEndPrep)
            {
            List<JointEntry>    jointList               = _jointLibrary.GetMatchingJoints (sourceEndPrep, targetEndPrep);
            List<string>        validMatchingProps      = new List<string>();

            foreach (JointEntry joint in jointList)
                    validMatchingProps.AddRange (joint.MatchingProperties);

            return validMatchingProps;
            }

        /// <summary>
        /// Keeps candidates whose ports, in relationship order, match EndDataList position by
        /// position in size. The size is NOMINAL_DIAMETER, or for oval and rectangular HVAC,
        /// NOMINAL_WIDTH plus NOMINAL_HEIGHT compared against Depth. Comparisons are exact. A
        /// candidate with more ports than EndDataList entries makes the indexer throw.
        /// </summary>
        ECInstanceList     FilterInstanceListBySize (ECInstanceList instanceList, FilterArgs filterArgs)
            {
            ECInstanceList      resultList              = new ECInstanceList();

            string              sizeName                = "NOMINAL_DIAMETER";
            // allOvalOrRound is set for oval and rectangular HVAC, and it adds the height test.
            bool                allOvalOrRound          = false;

            if (filterArgs.Discipline == BMdDiscipline.BMdDiscipline_Hvac)
                {
                if (_currentHvacShape == "OVAL" || _currentHvacShape == "RECTANGULAR")
                    {
                    sizeName                            = "NOMINAL_WIDTH";
                    allOvalOrRound                      = true;
                    }
                }

            foreach (IECInstance instance in instanceList)
                {
                int     foundCount      = 0;
                int     index           = 0;

                foreach (IECRelationshipInstance relation in instance.GetRelationshipInstances ())
                    {
                    if ((relation.ClassDefinition.Name == filterArgs.ComponentToPortRelation) && (relation.Source == instance))
                        {
                        BMechEndData    wantedEndData   = filterArgs.EndDataList[index];
                        // index counts the ports visited and is incremented before the size test,
                        // so a mismatch leaves it one above foundCount and the candidate is
                        // dropped. Example: port widths 4 and 2 against wanted widths 4 and 3 give
                        // index 2 and foundCount 1.
                        index                                       += 1;
                        double          width           = NativeHelpers.GetDoubleValue (relation.Target, sizeName);
                        if (width != wantedEndData.Width)
                            break;

                        if (allOvalOrRound)
                            {
                            double          depth               = NativeHelpers.GetDoubleValue (relation.Target, "NOMINAL_HEIGHT");
                            if (depth != wantedEndData.Depth)
                                break;
                            }

                        foundCount                              += 1;
                        }
                    }

                // A candidate with no such relationships has index and foundCount both at 0, so it
                // is kept.
                if (index != foundCount)
                    continue;

                // match all ends
                if (!resultList.Contains (instance))
                    resultList.Add (instance);
                }

            return resultList;
            }

        /// <summary>
        /// Keeps candidates whose port count equals the number of infos and whose n-th port end
        /// prep forms a valid joint with the n-th info's end prep. GetJointClassName must find a
        /// joint class, and ValidJointExists must accept the candidate and port against the info's
        /// object and closest port. The first failing port rejects the candidate, and a candidate
        /// with no ports never sets matched and is dropped.
        /// </summary>
        ECInstanceList     FilterInstanceListByEndPrep (ECInstanceList instanceList, FilterArgs filterArgs)
            {
            List<AutoFittingInfo>       autoFittingInfoList     = filterArgs.AutoFittingInfoList;

            ECInstanceList              resultList              = new ECInstanceList();

            foreach (IECInstance instance in instanceList)
                {
                bool                        matched                 = false;
                int                         count                   = GetPortInstanceCount (instance, filterArgs.ComponentToPortRelation);
                if (count != autoFittingInfoList.Count)
                    continue;

                for (int index = 0; index < count; index++)
                    {
                    AutoFittingInfo             afInfo              = autoFittingInfoList[index];
                    IECInstance                 classInstance       = GetNthPortInstance (instance, filterArgs.ComponentToPortRelation, index);
                    string                      endPrep             = NativeHelpers.GetStringValue (classInstance, "END_PREPARATION");
                    Hashtable                   hashTable           = new Hashtable();
                    string                      jointClassName      = "";

                    // Only the boolean from GetJointClassName decides whether ValidJointExists is
                    // asked; the hashtable and class name it fills are local to this port.
                    if (JointValidation.GetJointClassName (afInfo.EndPrep, endPrep, ref hashTable, ref jointClassName, false, false))
                        matched = JointValidation.ValidJointExists (instance, classInstance, afInfo.Object.Instance, afInfo.ClosestPort.Instance, default (JointValidation.WarningDialogOptions));
                    else
                        matched = false;
                    if (matched == false)
                        break;
                    }

                if (matched)
                    {
                    if (!resultList.Contains (instance))
                        resultList.Add (instance);
                    }
                }

            return resultList;
            }

        /// <summary>
        /// Returns the zero-based n-th target among relationships of the named class that have the
        /// instance as source, in enumeration order. Returns null when there are fewer.
        /// </summary>
        IECInstance     GetNthPortInstance (IECInstance instance, string hasPortName, int nTh)
            {
            int             index   = 0;
            foreach (IECRelationshipInstance relation in instance.GetRelationshipInstances ())
                {
                if ((relation.ClassDefinition.Name == hasPortName) && (relation.Source == instance))
                    {
                    if (nTh == index)
                        return relation.Target;
                    index++;
                    }
                }

            return null;
            }

        /// <summary>
        /// Counts the same relationships that GetNthPortInstance walks.
        /// </summary>
        int     GetPortInstanceCount (IECInstance instance, string hasPortName)
            {
            int             index   = 0;
            foreach (IECRelationshipInstance relation in instance.GetRelationshipInstances ())
                {
                if ((relation.ClassDefinition.Name == hasPortName) && (relation.Source == instance))
                    index++;
                }

            return index;
            }

        /// <summary>
        /// True when at least one joint links the two end preps.
        /// </summary>
        bool            AreEndPrepsValid (string sourceEndPrep, string targetEndPrep)
            {
            List<string>                endPreps = GetValidEndPreps (sourceEndPrep, targetEndPrep);

            return (0 == endPreps.Count) ? false : true;
            }

        /// <summary>
        /// Makes the same choice as QuerySpec(diameter), but reads the shape from the given
        /// instance's COMPONENT_SHAPE instead of _currentHvacShape.
        /// </summary>
        string      GetDiameterProperty (BMdDiscipline curDiscipline, IECInstance instance)
            {
            string          diameterPropertyname = "NOMINAL_DIAMETER";

            if (BMdDiscipline.BMdDiscipline_Hvac == curDiscipline)
                {
                diameterPropertyname = NativeHelpers.GetStringValue (instance, "COMPONENT_SHAPE") == "ROUND" ? "MAIN_DIAMETER" : "MAIN_WIDTH";
                }

            return diameterPropertyname;
            }

        /// <summary>
        /// Adds relationships to the instance. One comes from the active segment when the
        /// segment-to-component relationship class accepts the instance's class as target. One is
        /// added per entry in AssociatedItems when that relationship accepts the parent as source
        /// and the instance as target. For the segment relationship only the target is checked, and
        /// the same instance is returned with the relationships added.
        /// </summary>
        IECInstance    RelateAssociatedItems (IECInstance Instance)
            {
            BMECApi                     bmecApi             = BMECApi.Instance;

            IECInstance     activeSegment           = bmecApi.GetActiveSegment();
            if (null != activeSegment)
                {
                IECRelationshipInstance     newInstance     = Instance.ClassDefinition.Schema[bmecApi.NetworkSysInfo.NetworkSegmentToComponentRelation].CreateInstance() as IECRelationshipInstance;
                IECRelationshipClass        relationship    = newInstance.ClassDefinition as IECRelationshipClass;

                // Each new relationship gets the fixed id "new relationship".
                newInstance.InstanceId                      = "new relationship";
                if (relationship.Target.SupportsClass (Instance.ClassDefinition))
                    {
                    newInstance.Source                      = activeSegment;
                    newInstance.Target                      = Instance;
                    Instance.GetRelationshipInstances ().Add (newInstance);
                    }
                }

            for (int i = 0; i < bmecApi.AssociatedItems.Count; i++)
                {
                AssociatedItem          item            = (AssociatedItem)bmecApi.AssociatedItems[i];
                IECRelationshipInstance relInstance = (IECRelationshipInstance)item.Relationship.CreateInstance();
                IECRelationshipClass    relationship        = relInstance.ClassDefinition as IECRelationshipClass;

                relInstance.InstanceId = "new relationship";
                if (relationship.Source.SupportsClass(item.ParentInstance.ClassDefinition) && relationship.Target.SupportsClass(Instance.ClassDefinition))
                    {
                    relInstance.Source = item.ParentInstance;
                    relInstance.Target = Instance;
                    Instance.GetRelationshipInstances().Add(relInstance);
                    }
                }

            return Instance;
            }    

    /// <summary>
    /// Copies HVAC elbow settings from tool states onto the instance. RADIUS_TO_DIAMETER is always
    /// written: an unparsable factor writes 1 and resets the tool state to "1", while a missing
    /// tool state writes 0. Oval and rectangular shapes add the settings below; round gets only the
    /// factor.
    /// </summary>
    void            SetHVACElbowProperties (IECInstance instance)
            {
            bool                        isNumeric               = true;
            double                      numericValue            = 0.0;
            string                      strComponent            = "";

            BMECApi                     bmecApi                 = BMECApi.Instance;
            IToolStateInstanceContainer toolStateInstanceContainer  = bmecApi.ToolStateInstanceContainer;
            IToolStateInstance          toolStateInstance;

            numericValue                                            = 0;
            toolStateInstance                                       = toolStateInstanceContainer["AUTOFIT_ELBOW_RADIUD_TO_DIA_FACTOR"];
            if ((null != toolStateInstance) && !Double.TryParse (toolStateInstance.Value, out numericValue))
                {
                numericValue                                            = 1.0;
                toolStateInstance.Value                                 = "1";
                }

            NativeHelpers.SetDoubleValue (instance, "RADIUS_TO_DIAMETER", numericValue);

            if (_currentHvacShape == "OVAL")
                {
                toolStateInstance                                       = toolStateInstanceContainer["AUTOFIT_OVAL_ELBOW_TYPE"];
                if (null != toolStateInstance)
                    strComponent                                            = _classNameLibrary.GetClassName ("Bend", _currentHvacShape, toolStateInstance.Value);

                if (strComponent == "HVAC_OVAL_ELBOW")
                    {
                    numericValue                                            = 0;
                    toolStateInstance                                       = toolStateInstanceContainer["NUMBER_OF_SEGMENTS"];

                    // isNumeric is always true, so this condition only means the value parsed.
                    if (null != toolStateInstance && Double.TryParse (toolStateInstance.Value, out numericValue) == isNumeric)
                        NativeHelpers.SetDoubleValue (instance, "NUMBER_OF_SEGMENTS", numericValue);
                    }
                }
            else if (_currentHvacShape == "RECTANGULAR")
                {
                toolStateInstance                                       = toolStateInstanceContainer["ENABLE_HVACAUTOFITTING"];
                // Rectangular settings apply only when ENABLE_HVACAUTOFITTING is exactly "true".
                if ((null != toolStateInstance) && "true" == toolStateInstance.Value)
                    {
                    string                      strUseVanesForAutoFitting = "";
                    string                      strVaneSizes = "";

                    toolStateInstance                                       = toolStateInstanceContainer["USE_VANES_FOR_AUTOFITTING"];
                    if (null != toolStateInstance)
                        strUseVanesForAutoFitting                               = toolStateInstance.Value;

                    // Only the exact text "false" clears the vanes, setting zero vanes and an
                    // empty size list.
                    if (strUseVanesForAutoFitting == "false")
                        {
                        numericValue                                            = 0;
                        NativeHelpers.SetIntValue (instance, "ELBOW_NUMBEROF_VANES", (int)numericValue);
                        NativeHelpers.SetStringValue (instance, "ELBOW_VANE_SIZES", strVaneSizes);
                        }

                    toolStateInstance                                       = toolStateInstanceContainer["AUTOFIT_RECTANGULAR_ELBOW_TYPE"];
                    if (null != toolStateInstance)
                        strComponent                                            = _classNameLibrary.GetClassName ("Bend", _currentHvacShape, toolStateInstance.Value);

                    // For a mitered rectangular elbow, both connection lengths take the standard
                    // throat length when it parses.
                    if (strComponent == "HVAC_RECTANGULAR_MITERED_ELBOW")
                        {
                        numericValue                                            = 0;
                        toolStateInstance                                       = toolStateInstanceContainer["AUTOFIT_MITERED_STD_THROAT_LENGTH"];

                        if (null != toolStateInstance)
                            {
                            bool                        parsed                      = Double.TryParse (toolStateInstance.Value, out numericValue);
                            if (isNumeric == parsed)
                                {
                                NativeHelpers.SetDoubleValue (instance, "RUN_CONNECTION_LENGTH", numericValue);
                                NativeHelpers.SetDoubleValue (instance, "MAIN_CONNECTION_LENGTH", numericValue);
                                }
                            }
                        }
                    }
                }
            }

        /// <summary>
        /// Picks the HVAC bend class for a shape from that shape's elbow-type tool state, through
        /// the class-name library. For ROUND it then tries the selected class followed by every
        /// other Bend/ROUND class, querying the first info's specification for MAIN_DIAMETER and
        /// the given angle. The first class with results is returned, and the tool state is changed
        /// to its display name, so the user-visible choice follows it. If no class has results, the
        /// class from the tool state is returned.
        /// </summary>
        string      SetHVACBendSettings (string shape, double angle, List<AutoFittingInfo> autoFittingInfoList)
            {
            BMECApi                                     bmecApi                                 = BMECApi.Instance;

            BMECInstanceManager                         biMgr                                   = BMECInstanceManager.Instance;

            IToolStateInstanceContainer                 toolStateInstanceContainer              = bmecApi.ToolStateInstanceContainer;
            IToolStateInstance                          toolStateInstance                       = null;
            string                                      strComponent                            = "";

            if (shape == "RECTANGULAR")
                {
                toolStateInstance                                                               = toolStateInstanceContainer["AUTOFIT_RECTANGULAR_ELBOW_TYPE"];
                }
            else if (shape == "ROUND")
                {
                toolStateInstance                                                               = toolStateInstanceContainer["AUTOFIT_ROUND_ELBOW_TYPE"];
                }
            else if (shape == "OVAL")
                {
                toolStateInstance                                                               = toolStateInstanceContainer["AUTOFIT_OVAL_ELBOW_TYPE"];
                }

            if (null != toolStateInstance)
                strComponent                                                                    = _classNameLibrary.GetClassName ("Bend", shape, toolStateInstance.Value);

            if (shape == "ROUND")
                {
                List<string>                                curComponentList            = new List<string>();
                curComponentList.Add(strComponent);

                for (int index = 0; index < _classNameLibrary.Classes.Count; ++index)
                    {
                    // The selected class stays first, and the library's other round bend classes
                    // follow in library order.
                    if ((_classNameLibrary.Classes[index].ComponentType == "Bend") && (_classNameLibrary.Classes[index].Shape == shape) && !(curComponentList[0] == _classNameLibrary.Classes[index].Name))
                        curComponentList.Add(_classNameLibrary.Classes[index].Name);
                    }

                for (int index = 0; index < curComponentList.Count; ++index)
                    {
                    string                                      curComponent                            = curComponentList[index];
                    AutoFittingInfo                             firstInfo                               = autoFittingInfoList[0];
                    AutoFittingInfo                             secondInfo                              = autoFittingInfoList[1];

                    IECInstance                                 testingInstance                         = biMgr.CreateECInstance(curComponent);
                    if (null != testingInstance)
                        {
                        Hashtable       whereClauseList = new Hashtable();

                        BMdDiscipline                       curDiscipline                           = NativeHelpers.GetDiscipline (_currentDiscipline);
                        string                              diameterPropertyname                    = GetDiameterProperty (curDiscipline, firstInfo.Object.Instance);
                        double                              dia1                                    = NativeHelpers.GetDoubleValue (firstInfo.Object.Instance, diameterPropertyname);

                        diameterPropertyname                                                        = GetDiameterProperty (curDiscipline, secondInfo.Object.Instance);
                        double                              dia2                                    = NativeHelpers.GetDoubleValue (secondInfo.Object.Instance, diameterPropertyname);

                        string                              firstSpecName                           = NativeHelpers.GetStringValue (firstInfo.Object.Instance, "SPECIFICATION");
                        whereClauseList.Add ("MAIN_DIAMETER", dia1);
                        whereClauseList.Add ("ANGLE", angle);
                        // The uncached three-argument QuerySpec is used, so each candidate class
                        // runs a fresh query.
                        ECInstanceList                      instanceList                            = QuerySpec (testingInstance.ClassDefinition, whereClauseList, firstSpecName);

                        if ((null != instanceList) && (instanceList.Count != 0))
                            {
                            strComponent            = curComponentList[index];
                            // The tool state now shows the display name of the class that had spec
                            // results.
                            toolStateInstance.Value                 = _classNameLibrary.GetDisplayName ("Bend", shape, strComponent);
                            break;
                            }
                        }
                    }

                }


            return strComponent;
            }

        /// <summary>
        /// Returns the HVAC branch class for the shape and the branch option, which defaults to
        /// "Takeoff" when the tool state is absent. Rectangular uses takeoff options for "Takeoff"
        /// and tee options for anything else. Round supports "Takeoff" and "Tee", oval only "Tee",
        /// and any other combination gives an empty string.
        /// </summary>
        string      SetHVACBranchSettings (string shape)
            {
            string                      strComponent            = "";
            BMECApi                                 bmecApi                 = BMECApi.Instance;

            IToolStateInstanceContainer toolStateInstanceContainer  = bmecApi.ToolStateInstanceContainer;
            IToolStateInstance          toolStateInstance           = toolStateInstanceContainer["AUTOFIT_HVAC_BRANCH_OPTIONS"];

            string                      strBranchOption;

            if (null != toolStateInstance)
                strBranchOption = toolStateInstance.Value;
            else
                strBranchOption = "Takeoff";

            if (shape == "RECTANGULAR")
                {
                if (strBranchOption == "Takeoff")
                    {
                    toolStateInstance   = toolStateInstanceContainer["RECTANGULAR_TAKEOFF_OPTIONS"];
                    if (null != toolStateInstance)
                        strComponent        = _classNameLibrary.GetClassName ("Branch", shape, toolStateInstance.Value);
                    }
                else
                    {
                    toolStateInstance   = toolStateInstanceContainer["RECTANGULAR_TEE_OPTIONS"];
                    if (null != toolStateInstance)
                        strComponent        = _classNameLibrary.GetClassName ("Branch", shape, toolStateInstance.Value);
                    }
                }
            else if (shape == "ROUND")
                {
                if (strBranchOption == "Takeoff")
                    {
                    toolStateInstance   = toolStateInstanceContainer["ROUND_TAKEOFF_OPTIONS"];
                    if (null != toolStateInstance)
                        strComponent        = _classNameLibrary.GetClassName ("Branch", shape, toolStateInstance.Value);
                    }
                else if (strBranchOption == "Tee")
                    {
                    toolStateInstance   = toolStateInstanceContainer["ROUND_TEE_OPTIONS"];
                    if (null != toolStateInstance)
                        strComponent        = _classNameLibrary.GetClassName ("Branch", shape, toolStateInstance.Value);
                    }
                }
            else if (shape == "OVAL")
                {
                if (strBranchOption == "Tee")
                    {
                    toolStateInstance   = toolStateInstanceContainer["OVAL_TEE_OPTIONS"];
                    if (null != toolStateInstance)
                        strComponent        = _classNameLibrary.GetClassName ("Branch", shape, toolStateInstance.Value);
                    }
                }

            return strComponent;
            }

        /// <summary>
        /// Returns "STRAIGHT_TAP" or "BOOT_TAP" when ROUND_TEE_OPTIONS equals the localized text
        /// for that tap. Otherwise, including when the tool state is missing, it returns "Straight
        /// Tap".
        /// </summary>
        string      GetRoundTeeBranchType()
            {
            string                      strBranchType   = "Straight Tap";
            BMECApi                                 bmecApi                     = BMECApi.Instance;

            IToolStateInstanceContainer toolStateInstanceContainer = bmecApi.ToolStateInstanceContainer;
            IToolStateInstance          instance                   = toolStateInstanceContainer["ROUND_TEE_OPTIONS"];
            if (null != instance)
                {
                if (instance.Value == bmecApi.GetLocalizedString("StraightTap"))
                    strBranchType = "STRAIGHT_TAP";
                else if (instance.Value == bmecApi.GetLocalizedString("BootTap"))
                    strBranchType = "BOOT_TAP";
                }

            return strBranchType;
            }

        /// <summary>
        /// Sets BRANCH_TYPE from OVAL_TEE_OPTIONS by comparing it with localized tap names. An
        /// unmatched value writes an empty BRANCH_TYPE, and a missing tool state leaves the
        /// instance unchanged.
        /// </summary>
        void            SetOvalTeeBranchType (IECInstance instance)
            {
            BMECApi                                 bmecApi                 = BMECApi.Instance;

            IToolStateInstanceContainer toolStateInstanceContainer = bmecApi.ToolStateInstanceContainer;
            IToolStateInstance          instance1 = toolStateInstanceContainer["OVAL_TEE_OPTIONS"];

            if (null != instance1)
                {
                string                      branchType = "";

                if (instance1.Value == bmecApi.GetLocalizedString("StraightTap"))
                    branchType = "Straight Tap";
                else if (instance1.Value == bmecApi.GetLocalizedString("BootTap"))
                    branchType = "Boot Tap";
                else if (instance1.Value == bmecApi.GetLocalizedString("ExpandedBaseTap"))
                    branchType = "Expanded Base Tap";

                NativeHelpers.SetStringValue (instance, "BRANCH_TYPE", branchType);
                }
            }

        /// <summary>
        /// Same mapping, read from OVALROUND_TEE_OPTIONS with one more tap kind, but an unmatched
        /// value leaves BRANCH_TYPE unchanged.
        /// </summary>
        void            SetOvalRoundTeeBranchType (IECInstance instance)
            {
            BMECApi                                 bmecApi                 = BMECApi.Instance;

            IToolStateInstanceContainer toolStateInstanceContainer = bmecApi.ToolStateInstanceContainer;
            IToolStateInstance instance1 = toolStateInstanceContainer["OVALROUND_TEE_OPTIONS"];

            if (null != instance1)
                {
                string                      branchType = "";

                if (instance1.Value == bmecApi.GetLocalizedString("StraightTap"))
                    branchType = "Straight Tap";
                else if (instance1.Value == bmecApi.GetLocalizedString("BootTap"))
                    branchType = "Boot Tap";
                else if (instance1.Value == bmecApi.GetLocalizedString("ExpandedBaseTap"))
                    branchType = "Expanded Base Tap";
                else if (instance1.Value == bmecApi.GetLocalizedString("RadiussedPressedTap"))
                    branchType = "Radiussed Pressed Tap";

                if (branchType != "")
                    NativeHelpers.SetStringValue (instance, "BRANCH_TYPE", branchType);
                }
            }

        /// <summary>
        /// For HVAC_OVAL_TO_ROUND_TAKEOFF only, builds TAPTYPE as minor tap;angle;major tap;angle
        /// from two tool states and returns true. Other classes are left untouched and give false.
        /// Both tool states must exist for that class, since their Value is read directly.
        /// </summary>
        bool    SetHVACTapType (IECInstance instance)
            {
            string                      taptype;
            bool                        result  = false;

            BMECApi                                 bmecApi                 = BMECApi.Instance;
        
            if (instance.ClassDefinition.Name == "HVAC_OVAL_TO_ROUND_TAKEOFF")
                {
                result                  = true;
                taptype                             = "";

                IToolStateInstanceContainer toolStateInstanceContainer = bmecApi.ToolStateInstanceContainer;
                IToolStateInstance          toolStateInstance           = toolStateInstanceContainer["OVALROUND_MINOR_TAKEOFF_OPTIONS"];
                // The minor option comes first: boot saddle adds 45, while saddle and conical
                // saddle add 90.
                if ( toolStateInstance.Value == bmecApi.GetLocalizedString("Boot Saddle"))
                    taptype = "BOOT_SADDLE_TAP" + ";" + "45";
                else if (toolStateInstance.Value == bmecApi.GetLocalizedString("Saddle"))
                    taptype = "SADDLE_TAP" + ";" + "90";
                else if (toolStateInstance.Value == bmecApi.GetLocalizedString("Conical Saddle"))
                    taptype = "CONICAL_SADDLE_TAP" + ";" + "90";

                // Example: Saddle and Straight give "SADDLE_TAP;90;STRAIGHT_TAP;90". An unmatched
                // minor option leaves the string empty before the major part is added, giving
                // ";STRAIGHT_TAP;90".
                IToolStateInstance          taptype1    = toolStateInstanceContainer["OVALROUND_MAJOR_TAKEOFF_OPTIONS"];
                if (taptype1.Value == bmecApi.GetLocalizedString("Conical"))
                    taptype = taptype + ";" + "CONICAL_TAP" + ";" + "90";
                else if (taptype1.Value == bmecApi.GetLocalizedString("Straight"))
                    taptype = taptype + ";" + "STRAIGHT_TAP" + ";" + "90";
                else if (taptype1.Value == bmecApi.GetLocalizedString("Radiussed BellMouth"))
                    taptype = taptype + ";" + "RADIUSSED_BELLMOUTH_TAP" + ";" + "90";
                else if (taptype1.Value == bmecApi.GetLocalizedString("Boot"))
                    taptype = taptype + ";" + "BOOT_TAP" + ";" + "45";

                NativeHelpers.SetStringValue (instance, "TAPTYPE", taptype);
                }

            return result;
            }

        /// <summary>
        /// True only when OPM_HVAC_AUTOFITTING_GENERICCOMPONENT is exactly "1".
        /// </summary>
        bool    GetGenericFlag ()
            {
            // Retrieve generic flag from configuration variable
             bool                        useGeneric                  = false;
            BMECApi                     mecApi                      = BMECApi.Instance;
            BMECInstanceManager         instanceManager             = BMECInstanceManager.Instance;

            string  sVariableName   = BMECInstanceManager.FindConfigVariableName("OPM_HVAC_AUTOFITTING_GENERICCOMPONENT");

            if ( sVariableName == "1" )
                useGeneric = true;
            else
                useGeneric = false;

            return  useGeneric;

            }

        /// <summary>
        /// For angles strictly between 1 and 90 degrees, with t equal to 90 minus the angle in
        /// radians, returns (dPipeDia/2 + extension)/cos t + tan t × (dBranchDia/2 + extension).
        /// Example: pipe 10, branch 6, angle 60 and extension 1 give t = 30 degrees and 6/0.866 +
        /// 0.577 × 4, about 9.24. At 90 degrees, or outside that range, the result is dPipeDia/2 +
        /// extension, which is 6 here.
        /// </summary>
        double      CalculateBranchLengthLowLimit (double dPipeDia, double dBranchDia, double dAngle, double dBranchLenExtension)
            {
            if (dAngle < 90.0 && dAngle > 1.0)
                 {
                 double     dBranchLen;
                 double     dTempAngle = (90.0 - dAngle) * NativeHelpers.fc_piover180;
                 dBranchLen   = (dPipeDia * 0.5 + dBranchLenExtension) / Math.Cos (dTempAngle) + Math.Tan (dTempAngle) * (dBranchDia * 0.5 + dBranchLenExtension);
                 return  dBranchLen;
                }
            else
                return  dPipeDia * 0.5 + dBranchLenExtension;
            }


    /// <summary>
    /// Chooses whose network system and segment the new fitting joins, the main or the run
    /// component's, and assigns them. A component with no system whose InstanceId is not persistent
    /// counts as being in the standard preference pipeline. The standard pipeline's GUID serves as
    /// a tie-breaker unless OPM_AUTOFIT_DONT_USE_ACTIVE_LINE is true (any case) or 1.
    /// </summary>
    void            SelectPipelineForFitting (BMECObject mainObject, BMECObject runObject, BMECObject fittingObject)
        {
        BMECObject                  bestPipeline    = null;
        string                      mainPipelineGuid    = null;
        string                      runPipelineGuid     = null;

        string                      standardGuid    = null;

        IECInstance                 standardPipeline;
        BMECApi                     bmecApi         = BMECApi.Instance;
        standardPipeline                                = bmecApi.StandardPreferencePipeline;
        IECInstance                 mainPipeline    = mainObject.NetworkSystem;
        if ((null == mainPipeline) && !DGNECPluginUtils.IsPersistentId (mainObject.Instance.InstanceId))
            mainPipeline                                    = standardPipeline;

        IECInstance runPipeline    = runObject.NetworkSystem;
        if ((runPipeline == null) && !DGNECPluginUtils.IsPersistentId (runObject.Instance.InstanceId))
            runPipeline                                     = standardPipeline;

        BMECInstanceManager         biMgr           = BMECInstanceManager.Instance;

        string  varValue = BMECInstanceManager.FindConfigVariableName("OPM_AUTOFIT_DONT_USE_ACTIVE_LINE");
        if (!String.IsNullOrEmpty(varValue))
            {
            if (String.Compare (varValue, "true", true) == 0 || (varValue == "1"))
                {
                // Only the comparison target is dropped; mainPipeline and runPipeline may already
                // hold the standard pipeline from the steps above.
                standardPipeline = null;
                }
            }

        if (null != standardPipeline)
            {
            IECPropertyValue        propertyValue   = standardPipeline.FindPropertyValue ("GUID", false, false, false);
            if ((null != propertyValue) && !propertyValue.IsNull && !String.IsNullOrEmpty(propertyValue.StringValue))
                standardGuid                                    = propertyValue.StringValue;
            else
                standardGuid                                    = String.Empty;
            }
        else
            standardGuid                                        = String.Empty;

        // A pipeline without a usable GUID leaves the GUID null, and a missing pipeline gives an
        // empty string; both count as empty below.
        if (null != mainPipeline)
            {
            IECPropertyValue        propertyValue   = mainPipeline.FindPropertyValue ("GUID", false, false, false);
            if ((null != propertyValue) && !propertyValue.IsNull && !String.IsNullOrEmpty(propertyValue.StringValue))
                mainPipelineGuid                                = propertyValue.StringValue;
            }
        else
            mainPipelineGuid                                    = String.Empty;

        if (null != runPipeline)
            {
            IECPropertyValue        propertyValue   = runPipeline.FindPropertyValue ("GUID", false, false, false);
            if ((null != propertyValue) && !propertyValue.IsNull && !String.IsNullOrEmpty(propertyValue.StringValue))
                runPipelineGuid                                 = propertyValue.StringValue;
            }
        else
            runPipelineGuid                                     = String.Empty;

        // Order of choice: with no standard pipeline and a main pipeline, main; a main without a
        // GUID, run; a run without a GUID, main; neither GUID equal to the standard's, main;
        // otherwise whichever equals the standard, compared ignoring case. Example: standard GUID
        // g1, main g2 and run g1 give run.
        if ((null == standardPipeline) && (null != mainPipeline))
            bestPipeline                                        = mainObject;
        else if (String.IsNullOrEmpty(mainPipelineGuid))
            bestPipeline                                        = runObject;
        else
            {
            if (String.IsNullOrEmpty(runPipelineGuid))
                bestPipeline                                    = mainObject;
            else if ((String.Compare (standardGuid, mainPipelineGuid, true) != 0) && (String.Compare (standardGuid, runPipelineGuid, true) != 0))
                {
                if (null != mainPipeline)
                    bestPipeline                                        = mainObject;
                else
                    bestPipeline                                        = runObject;
                }
            else if (String.Compare (standardGuid, mainPipelineGuid, true) == 0)
                bestPipeline                                        = mainObject;
            else if (String.Compare (standardGuid, runPipelineGuid, true) == 0)
                bestPipeline                                        = runObject;
            }

        if (null == bestPipeline)
            return;

        // Don't set the fitting's prefered pipeline to the main pipeline if the main component
        // is from a reference file coz it can cause unncessary save modified dialog to pop up. TR#193704
        //
        if (ComponentStatus.InReferenceFile == bmecApi.GetComponentStatus (bestPipeline))
            {
            // See if run component has a better prefered pipeline
            //
            if (bestPipeline == mainObject)
                bestPipeline    = runObject;
            else
                bestPipeline    = mainObject;

            // If the other component is also in a reference file, the fitting keeps whatever
            // system and segment it already had.
            if (ComponentStatus.InReferenceFile == bmecApi.GetComponentStatus (bestPipeline))
                return;
            }

        // A chosen component with no system and a non-persistent id gives the standard preference
        // pipeline and segment, read again from the API regardless of the configuration variable
        // above.
        if (null == bestPipeline.NetworkSystem && !DGNECPluginUtils.IsPersistentId (bestPipeline.Instance.InstanceId))
            {
            fittingObject.NetworkSystem                 = bmecApi.StandardPreferencePipeline;
            fittingObject.NetworkSegment                = bmecApi.StandardPreferenceSegment;
            }
        else
            {
            fittingObject.NetworkSystem                 = bestPipeline.NetworkSystem;
            fittingObject.NetworkSegment                = bestPipeline.NetworkSegment;
            }
        }

    /// <summary>
    /// Creates empty rule and cache tables and the flange and class-name libraries. The joint
    /// library and the rules stay empty until Initialize.
    /// </summary>
    public  AutoFittingManager()
        {
        _conditionRules     = new Hashtable();
        _queryCache         = new Hashtable();
        _flangeLibrary      = new FlangeLibrary();
        _classNameLibrary   = new ClassNameLibrary();
        _initialized        = false;
        _referencedOutMode  = false;
        _disabled           = false;
        _suppressSpecGrid   = false;
        }

    /// <summary>
    /// Disposes the libraries and conditions, empties the caches, then sets _conditionRules and
    /// _queryCache to null. Methods that read those fields cannot run on this manager afterwards.
    /// </summary>
    void            Free ()
        {
        if (null != _jointLibrary)
            {
            _jointLibrary.Dispose();
            _jointLibrary                                       = null;
            }

        if (null != _flangeLibrary)
            {
            _flangeLibrary.Dispose();
            _flangeLibrary                                      = null;
            }

        if (null != _classNameLibrary)
            {
            _classNameLibrary.Dispose();
            _classNameLibrary                                   = null;
            }

        foreach (DictionaryEntry entry in _conditionRules)
            {
            List<AutoFittingCondition> conditions = entry.Value as List<AutoFittingCondition>;
            if (null != conditions)
                {
                foreach (AutoFittingCondition condition in conditions)
                    {
                    if (null != condition)
                        {
                        Object                  temp        = condition;
                        if (null != temp as IDisposable)
                            ((IDisposable) temp).Dispose();
                        }
                    }

                conditions.Clear();
                }
            }

        _conditionRules.Clear();
        if (null != _conditionRules as IDisposable)
            ((IDisposable) _conditionRules).Dispose();
        _conditionRules                                         = null;

        // ClearCache runs before _queryCache is set to null, because it enumerates that table.
        ClearCache();
        if (null != _queryCache as IDisposable)
            ((IDisposable) _queryCache).Dispose();
        _queryCache                                             = null;
        }

    /// <summary>
    /// Initialize with config file.
    /// </summary>
    public  void    Initialize ()
        {
        if (_initialized)
            return;

        BMECApi         api     = BMECApi.Instance;
        string configVariableControllingWorkspaceSystem = "OPM_DIR_WORKSPACE_SYSTEM";

        BMECInstanceManager instanceManager = BMECInstanceManager.Instance;
        // The rule file path is this variable's value with "AutoFittingRules.xml" appended
        // directly, so the value must end with a directory separator.
        string ruleFileName = BMECInstanceManager.FindConfigVariableName(configVariableControllingWorkspaceSystem);

        ReadConditionRules (ruleFileName + "AutoFittingRules.xml");
        // The joint library is built after the rules, and _initialized is set only when both steps
        // complete.
        CreateJointLibrary();

        _initialized            = true;
        }

    public void     ClearCache()
        {
        foreach (DictionaryEntry entry in _queryCache)
            {
            List<QueryCacheEntry>       cacheEntries        = entry.Key as List<QueryCacheEntry>;
            if (null != cacheEntries)
                {
                foreach (QueryCacheEntry cacheEntry in cacheEntries)
                    {
                    QueryCacheEntry         tempEntry   = cacheEntry;
                    if (null != tempEntry as IDisposable)
                        ((IDisposable) tempEntry).Dispose();
                    }

                cacheEntries.Clear();
                if (null != cacheEntries as IDisposable)
                    ((IDisposable) cacheEntries).Dispose();
                }
            }

        // Removes every cached query result, so the next cached QuerySpec for any class runs
        // RunSpecQuery again.
        _queryCache.Clear();
        }

    public void         ClearCachedSettings()
        {
        // Resets the cached elbow, the cached flange and the auto-elbow flag; _cachedComponent is
        // kept.
        _bAutoElbowSelected     = false;
        _cachedElbow            = null;
        _cachedFlange           = null;
        }

    /// <summary>
    /// Previews the autofitting: marks the components and computes results in dynamics mode. When a
    /// fitting was produced, it shows every result not marked for deletion and then undoes the
    /// components; otherwise it undoes and shows the components themselves. Every path marks and
    /// then undoes, and the results are freed before dynamics mode is cleared.
    /// </summary>
    public unsafe void          DisplayResult (List<BMECObject> components, _dPoint3d* pPoint)
        {
        foreach (BMECObject component in components)
            component.CreateMark ();

        _dynamicsMode       = true;

        List<AutoFittingResult>     dynamicsList        = CreateResultList (components, pPoint, BMdAutoFittingType.AutoFitting);

        // A non-empty list whose count differs from the component count means a fitting entry was
        // added; a list of equal length means nothing was inserted.
        if ((null != dynamicsList) && (0 != dynamicsList.Count) && (dynamicsList.Count != components.Count))
            {
            foreach (AutoFittingResult item in dynamicsList)
                {
                if (BMdPersistChange.Delete != item.PersistChange)
                    Display (item.Object);
                }

            foreach (BMECObject component in components)
                component.Undo ();
            }
        else
            {
            foreach (BMECObject component in components)
                {
                component.Undo ();
                Display (component);
                }
            }

        FreeResultList (dynamicsList);

        _dynamicsMode               = false;
        }

    /// <summary>
    /// Computes results in dynamics mode without displaying them. Results that include a fitting
    /// are moved into afResultList, which then holds them, and any entry marked Delete makes the
    /// status InvalidPath. When afResultList is still empty afterwards, one plain Write result per
    /// component is added.
    /// </summary>
    public unsafe BMAutoFittingCalculation     CalculateResult (List<AutoFittingResult> afResultList, List<BMECObject> components, _dPoint3d* pPoint)
        {
        _dynamicsMode           = true;
        List<AutoFittingResult>     dynamicsList        = CreateResultList (components, pPoint, BMdAutoFittingType.AutoFitting);
        BMAutoFittingCalculation    status              = BMAutoFittingCalculation.Valid;

        if ((null != dynamicsList) && (0 != dynamicsList.Count) && (dynamicsList.Count != components.Count))
            {
            foreach (AutoFittingResult item in dynamicsList)
                {
                // An entry marked Delete makes the path invalid, but the results are still handed
                // to the caller.
                if (BMdPersistChange.Delete == item.PersistChange)
                    status          = BMAutoFittingCalculation.InvalidPath;
                }

            afResultList.AddRange (dynamicsList);
            // The local list is emptied after the transfer, and the caller becomes responsible for
            // the results.
            dynamicsList.Clear();
            if (null != dynamicsList as IDisposable)
                ((IDisposable) dynamicsList).Dispose();
            }

        // A caller that passes a non-empty list and gets no fitting receives no new entries.
        if (0 == afResultList.Count)
            {
            foreach (BMECObject component in components)
                {
                AutoFittingResult       normalResult    = new AutoFittingResult();
                normalResult.Object                                         = component;
                normalResult.PersistChange                                  = BMdPersistChange.Write;
                normalResult.IsAutoFitting                                  = false;
                afResultList.Add (normalResult);
                }
            }

        _dynamicsMode           = false;
        return status;
        }

    /// <summary>
    /// Commits a fitting of the given type. With no active pipeline, the first component that has
    /// an element and discipline value 0, 1, 3 or 6 sets the discipline, and its system and segment
    /// become active for the operation. Success requires a non-empty result list whose length
    /// differs from the component list; then marks are cleared, CompleteFittingOperation runs and
    /// BSISUCCESS is returned. Otherwise components are undone if a list came back, or just
    /// unmarked, the active pipeline is restored, and BSIERROR is returned.
    /// </summary>
    public unsafe int           CreateFitting (List<BMECObject> components, _dPoint3d* pPoint, BMdAutoFittingType fittingType)
        {
        BMECApi                                 bmecApi             = BMECApi.Instance;
        IECInstance                 activePipeline  = bmecApi.GetActivePipeline();


        IECInstance                 saveActivePipeline  = null;
        IECInstance                 saveActiveSegment   = null;
        // Read before anything else from components[0], so the list must not be empty.
        _instISOSheet       = bmecApi.GetRelatedISOSheet(components[0].Instance);

        if (null == activePipeline)
            {
            // Get discipline from component to ensure proper unit display
            foreach (BMECObject component in components)
                {
                if (IntPtr.Zero == (IntPtr)component.Element)
                    continue;

                int                 discipline          = (int)component.Discipline;
                if ((discipline >= 0) && ((discipline <= 1) || (discipline == 3) || (discipline == 6)))
                    {
                    bmecApi.ChangeDiscipline (component.Discipline);

                    saveActivePipeline                              = component.NetworkSystem;
                    saveActiveSegment                               = component.NetworkSegment;
                    }

                if (null != saveActivePipeline)
                    break;
                }

            // Runs even when no component qualified, in which case the active pipeline and segment
            // are set to null.
            bmecApi.SetActivePipeline (saveActivePipeline);
            bmecApi.SetActiveSegment (saveActiveSegment);
            }

        if (null == _currentDiscipline)
            {
            bmecApi.SetActivePipeline (activePipeline);
            return (int)BentleyStatus.BSIERROR;
            }

        foreach (BMECObject component in components)
            {
            component.CreateMark ();
            }

        List<AutoFittingResult>     resultList          = CreateResultList (components, pPoint, fittingType);

        if (null != resultList)
            {
            if ((0 != resultList.Count) && (components.Count != resultList.Count))
                {
                // Marks are cleared rather than undone, so the changes stay in place for
                // CompleteFittingOperation.
                foreach (BMECObject component in components)
                    {
                    component.ClearMark ();
                    }

                CompleteFittingOperation (resultList);

                // When no pipeline was active on entry, the one activated above for this operation
                // is deactivated again.
                if (null == activePipeline)
                    bmecApi.SetActivePipeline (null);

                // resultList.Count is read before FreeResultList empties the list. In this branch
                // the count is never zero, so the status is success.
                BentleyStatus       status      = (0 != resultList.Count) ? BentleyStatus.BSISUCCESS : BentleyStatus.BSIERROR;
                FreeResultList (resultList);

                return (int)status;
                }
            }

        // A non-empty list of equal length means components were changed without a fitting, so
        // they are undone; otherwise only the marks are cleared.
        bool                autofittingDone         = (null != resultList) ? 0 != resultList.Count : false;

        foreach (BMECObject component in components)
            {
            if (autofittingDone)
                component.Undo ();
            else
                component.ClearMark ();
            }

        FreeResultList (resultList);
        bmecApi.SetActivePipeline (activePipeline);

        return (int)BentleyStatus.BSIERROR;
        }

    /// <summary>
    /// This function creates an autofitting.
    /// </summary>
    ///
    /// <param name="components">
    /// A list of two components of the autofitting.
    /// </param>
    /// <param name="pPoint">
    /// The point at which the AutoFitting is placed. Only used if the instances
    /// are straight fittings.
    /// </param>
    ///
    /// <returns>
    /// BSIERROR if an error occurred.
    /// </returns>
    public unsafe int           CreateFitting (List<BMECObject> components, _dPoint3d* pPoint)
        {
        // Uses an inline fitting between the first two components when CanDoInlineAutoFitting
        // allows it, and the general AutoFitting path otherwise.
        if (CanDoInlineAutoFitting(components[0], components[1], pPoint))
            return CreateInlineFitting (components[0], components[1], pPoint, BMdAutoFittingType.AutoFitting);
        else
            return CreateFitting (components, pPoint, BMdAutoFittingType.AutoFitting);
        }

    /// <summary>
    /// Dry-runs the autofitting in validation mode, checks placement criteria, then undoes every
    /// component. With a fitting, each result's closest port at the point is checked against its
    /// connected result, stopping at the first failure. Without a fitting, the two components are
    /// checked directly; if either has more than one port at the point, the port from
    /// GetValidConnectionInfoAtPoint for the other component is used. valid starts false, so a run
    /// with no checks at all returns false.
    /// </summary>
    public unsafe bool  ValidateResult (List<BMECObject> components, _dPoint3d* pPoint, int showWarningDialog)
        {
        BMECApi bmecApi = BMECApi.Instance;
        bool                    valid               = false;
        _validationMode                                         = true;

        foreach (BMECObject component in components)
            {
            component.CreateMark ();
            }

        List<AutoFittingResult>     resultList          = CreateResultList (components, pPoint, BMdAutoFittingType.AutoFitting);

        if ((null != resultList) && ((0 != resultList.Count) && (resultList.Count != components.Count)))
            {
            foreach (AutoFittingResult item in resultList)
                {
                BMECObject                          oldObject       = item.Object;
                MDPort                              klosePort       = oldObject.FindClosestPort (pPoint);
                ConnectedObject                     conObj          = NativeHelpers.FindConnectedObject (resultList, oldObject, klosePort);
            
                // Results with no connected result are skipped.
                if (null != conObj.AFResult)
                    {
                    valid                                                   = bmecApi.ValidatePlacementCriteria (oldObject, klosePort, conObj.AFResult.Object, conObj.ClosestPort, showWarningDialog);
                    if (false == valid)
                        break;

                    // Later checks use the API's own warning option instead of the caller's.
                    showWarningDialog                                       = (int)BMECApi.WarningDialogOptions.WarningDialogOptions_BMecApi;
                    }
                }
            }
        else
            {
            List<MDPort>     ownedPortList = components[0].FindAllClosestPorts (pPoint);
            if (ownedPortList.Count > 1)
                {
                ConnectionInfo validConnInfo = bmecApi.GetValidConnectionInfoAtPoint (pPoint, components[1]);
                MDPort          runPort = validConnInfo.ComponentPort;

                valid                                                       = bmecApi.ValidatePlacementCriteria (components[0], runPort, components[1], components[1].FindClosestPort(pPoint), showWarningDialog);
                }
            else
                {
                ownedPortList = components[1].FindAllClosestPorts (pPoint);
                if (ownedPortList.Count > 1)
                    {
                    ConnectionInfo validConnInfo   = bmecApi.GetValidConnectionInfoAtPoint (pPoint, components[0]);
                    MDPort          runPort             = validConnInfo.ComponentPort;

                    valid                                                   = bmecApi.ValidatePlacementCriteria (components[0], components[0].FindClosestPort(pPoint), components[1], runPort, showWarningDialog);
                    }
                else
                    valid                                                   = bmecApi.ValidatePlacementCriteria (components[0], components[0].FindClosestPort(pPoint), components[1], components[1].FindClosestPort(pPoint), showWarningDialog);
                }
            }

        FreeResultList (resultList);

        foreach (BMECObject component in components)
            {
            component.Undo ();
            }

        _validationMode                                         = false;
        return ((false == valid) ? false : true);
        }

    /// <summary>
    /// Searches only the "Piping" discipline (exact case) across all its conditions. It returns the
    /// class of the first Bend rule at this angle, within fc_epsilon, whose elbow type equals the
    /// given one case-sensitively, or an empty string if none does.
    /// </summary>
    public  unsafe string       GetBendRuleClass (double angle, String elbowType)
        {
        foreach (DictionaryEntry entry in _conditionRules)
            {
            string                      discipline      = (string)entry.Key;
            if ("Piping" != discipline)
                continue;

            foreach (AutoFittingCondition condition in (List<AutoFittingCondition>) entry.Value)
                {
                foreach (AutoFittingRule rule in condition.Rules)
                    {
                    bool                    foundRule       = (Math.Abs (angle - rule.Angle) < NativeHelpers.fc_epsilon);
                    if (foundRule && (rule.Condition == "Bend") && (rule.ElbowType == elbowType))
                        return rule.ClassName;
                    }
                }
            }

        return string.Empty;
        }

    /// <summary>
    /// Works like GetBendRuleClass for Branch rules. equalSizes is fixed to true, so only rules
    /// that require equal sizes are found.
    /// </summary>
    public  unsafe string       GetBranchRuleClass (double angle)
        {
        bool    equalSizes  = true;
        foreach (DictionaryEntry entry in _conditionRules)
            {
            string                      discipline      = (string)entry.Key;
            if ("Piping" != discipline)
                continue;

            foreach (AutoFittingCondition condition in (List<AutoFittingCondition>) entry.Value)
                {
                foreach (AutoFittingRule rule in condition.Rules)
                    {
                    bool                    foundRule       = (Math.Abs (angle - rule.Angle) < NativeHelpers.fc_epsilon);
                    if (foundRule && (rule.Condition == "Branch") && (rule.EqualSizes == equalSizes))
                        return rule.ClassName;
                    }
                }
            }

        return string.Empty;
        }

    /// <summary>
    /// This function returns the elbow type of the given class name from the rule set of the current discipline.
    /// </summary>
    ///
    /// <param name="className">
    /// class name for which Elbow Type is required.
    /// </param>
    ///
    /// <returns>
    /// empty string if no elbow type if found or if rules are invalid.
    /// </returns>
    public  string      GetElbowTypeForBendClassFromRules (string className)
        {
        string      elbowType   = "";

        string      discipline  = this.CurrentDiscipline;
        List<AutoFittingRule>   rules       = GetRules (discipline, BMdAutoFittingType.Bend);

        if (null == rules)
            return elbowType;

        // The first Bend rule of the current discipline whose class name equals className
        // (case-sensitive String.Compare) gives the elbow type, which is empty for rules without
        // one.
        foreach (AutoFittingRule itr in rules)
            {
            if (String.Compare (className, itr.ClassName) != 0)
                continue;

            elbowType   = itr.ElbowType;
            break;
            }

        return elbowType;
        }

    /// <summary>
    /// This function returns the count of Elbow Radius types found in the Autofitting Options config variable.
    /// </summary>
    ///
    /// <returns>
    /// count of Elbow Radius types.
    /// </returns>
    public int GetElbowRadiusTypesCount ()
        {
        BMECApi                     bmecApi                 = BMECApi.Instance;
        BMECInstanceManager         configVarMgr            = BMECInstanceManager.Instance;

        string      cornerOption   = BMECInstanceManager.FindConfigVariableName ("OPM_AUTOFITTING_ELBOW_TYPES");

        // An unset or blank variable falls back to three types. Empty entries are dropped, so the
        // default's trailing ';' adds nothing and "A;;B;" counts 2.
        if (string.IsNullOrEmpty (cornerOption) || cornerOption.Trim().Length <= 0)
            cornerOption                            = "Long Radius;" + "Short Radius;" + "3R;";

        return (cornerOption.Split (new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Length);
        }

    /// <summary>
    /// This function returns the elbow radius type for the given index.
    /// </summary>
    ///
    /// <param name="iIndex">
    /// Index in the Elbow Radius types found in the Autofitting Options config variable.
    /// </param>
    ///
    /// <returns>
    /// Elbow Radius type at given index. The size of the list is given by the GetElbowRadiusTypesCount method.
    /// </returns>
    public string GetElbowRadiusTypeAtIndex(int iIndex)
        {
        BMECApi                     bmecApi                 = BMECApi.Instance;
        BMECInstanceManager         configVarMgr            = BMECInstanceManager.Instance;

        string      cornerOption   = BMECInstanceManager.FindConfigVariableName ("OPM_AUTOFITTING_ELBOW_TYPES");

        if (string.IsNullOrEmpty (cornerOption) || cornerOption.Trim().Length <= 0)
            cornerOption                            = "Long Radius;" + "Short Radius;" + "3R;";

        string[]  Splitter = cornerOption.Split (new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

        // Out-of-range indices are clamped: with the default list, -1 returns "Long Radius" and 5
        // returns "3R".
        if (iIndex < 0)
            iIndex                              = 0;
        else if (iIndex >= Splitter.Length)
            iIndex                              = Splitter.Length - 1;

        return (Splitter[iIndex]);
        }

    /// <summary>
    /// This function returns the index in a list of Elbow Radius types.
    /// </summary>
    ///
    /// <param name="radType">
    /// Specific Elbow Radius types.
    /// </param>
    ///
    /// <returns>
    /// -1 if not found, else Index in the Elbow Radius types found in the Autofitting Options config variable.
    /// </returns>
    public int GetElbowRadiusTypeIndex(string radType)
        {
        BMECApi                     bmecApi                 = BMECApi.Instance;
        BMECInstanceManager         configVarMgr            = BMECInstanceManager.Instance;

        string      autofitOptions   = BMECInstanceManager.FindConfigVariableName ("OPM_AUTOFITTING_ELBOW_TYPES");

        if (string.IsNullOrEmpty (autofitOptions) || autofitOptions.Trim().Length <= 0)
            autofitOptions                            = "Long Radius;" + "Short Radius;" + "3R;";

        // Entries are not trimmed and the comparison is case-sensitive. With "Long Radius; Short
        // Radius" the second entry is " Short Radius", so "Short Radius" is not found; with the
        // default list, "Short Radius" gives 1.
        string[]  Splitter = autofitOptions.Split (new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

        int     index   = 0;
        for (; index < Splitter.Length; ++index)
            {
            if (0 == string.Compare(radType, Splitter[index]))
                break;
            }

        if (index == Splitter.Length)
            return -1;

        return (index);
        }



    ///  <summary>
    /// Returns or sets whether to insert a Pipe Bend for Elbow AutoFitting on Flanged Components.
    ///   </summary>
    public bool InsertPipeBendForElbow
        {
        get
            {
            return _insertPipeBendForElbow;
            }
        set
            {
            _insertPipeBendForElbow = value;
            }
        }

    ///  <summary>
    /// Returns or sets the currently active discipline.
    ///   </summary>
    public  string          CurrentDiscipline
        {
        get
            {
            return _currentDiscipline;
            }
        set
            {
            // The value is used unchanged as the key into _conditionRules, so it must match a
            // Discipline name in the rule file exactly, while other checks compare it in lower
            // case.
            _currentDiscipline = value;
            }
        }


    ///  <summary>
    /// Returns or sets whether the autofittings are disabled.
    ///   </summary>
    public  bool            Disabled
        {
        get
            {
            return _disabled;
            }
        set
            {
            _disabled               = value;
            }
        }

    ///  <summary>
    /// Returns or sets whether to place a generic component autofitting.
    ///   </summary>
    public bool             PlaceGenericCompoent
        {
        get
            {
            return _placeGenericCompoent;
            }
        set
            {
            _placeGenericCompoent = value;
            }
        }


    ///  <summary>
    /// Returns or sets the Preferred Size used for auto-fitting.
    ///   </summary>
    public double   PreferredSizeForFlange
        {
        get
            {
            return _preferredSizeForFlange;
            }
        set
            {
            _preferredSizeForFlange = value;
            }
        }

    ///  <summary>
    /// Returns or sets the Preferred Spec used for auto-fitting.
    ///   </summary>
    public string   PreferredSpecForFlange
        {
        get
            {
            return _preferredSpecForFlange;
            }
        set
            {
            _preferredSpecForFlange = value;
            }
        }

    ///  <summary>
    /// Returns or sets the Tool state of suppress specification dialog.
    ///   </summary>
    public  bool            SuppressSpecGrid
        {
        get
            {
            return _suppressSpecGrid;
            }
        set
            {
            _suppressSpecGrid       = value;
            }
        }

    /// <summary>
    /// Not reset by ClearCachedSettings, unlike the cached elbow and flange.
    /// </summary>
    public  IECInstance     CachedComponent
        {
        get
                {
                return _cachedComponent;
                }
        set
                {
                _cachedComponent                                        = value;
                }
        }

    protected virtual   void        Dispose (bool disposing)
        {
        // Free runs only for an explicit dispose.
        if (disposing)
            Free();
        }

    public  void    Dispose()
        {
        Dispose (true);
        // Finalization is suppressed after Free has released the libraries and caches.
        GC.SuppressFinalize (this);

        }
    }
}
