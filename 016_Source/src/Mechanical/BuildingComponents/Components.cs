/*
 * Defines managed types for placing and describing mechanical building components over a native
 * CAD element API. BMCursor holds a placement frame, a location plus an orientation matrix.
 * Callers move, rotate, flip or chain that frame, and BMGatheredElement applies its cursor to each
 * native component descriptor it collects. ComponentHelper is a shared, lazily created instance.
 * It converts native point structs to and from managed points, and it turns colon-separated
 * symbology strings into native symbology calls, which ElementHolder uses on the edit-element
 * handle it allocates and owns. BMEndRelation compares the shape, size and axes of two native
 * endlets. BMApplication hands out gathered elements and on disposal unwinds the sub-unit
 * transforms it has counted; the remaining classes are plain data holders for end sections and
 * drawing symbols.
 */
using System;
using System.Collections.Generic;
using Bentley.Ustn;
using Bentley.Geometry;
using System.Reflection;
using System.Runtime.InteropServices;
using static Mdl;

namespace Bentley.Building.Mechanical.Components
    {
    /// <summary>
    ///  Describes the cursor in the Building Mechanical Component API.  A structure that defines the placement
    ///  of the cursor.
    /// </summary>
    public partial class BMCursor
        {
        /// <summary>
        /// Origin of the cursor frame; Initialize sets it to (0,0,0), so every constructor starts
        /// from the origin.
        /// </summary>
        private DPoint3d _location;
        /// <summary>
        /// Local axes stored as matrix columns: column 0 is the primary axis, column 2 the
        /// secondary and column 1 the tertiary, as GetDirectionVector maps them.
        /// </summary>
        private DMatrix3d _orientation;

        /// <summary>
        /// Initialize runs first, so a null pointer leaves that part at the origin or identity; the
        /// two pointers are checked independently and either may be null.
        /// </summary>
        public unsafe BMCursor(_dPoint3d* pLocation, rotMatrix* pOrientation)
            {
            Initialize();

            if (null != pLocation)
                {
                IntPtr nativePointPtr = new IntPtr(pLocation);
                // Reads x, y and z through the shared helper; a non-null pointer must address a
                // readable native point struct.
                DPoint3d point3d = ComponentHelper.Instance.ConvertToManagedPoint3d(nativePointPtr);
                this._location = point3d;
                }

            if (null != pOrientation)
                {
                IntPtr nativePointPtr = new IntPtr(pOrientation);
                DMatrix3d rotMatrix = ComponentHelper.Instance.ConvertToManagedMatrix(nativePointPtr);
                this._orientation = rotMatrix;
                }
            }
        ///<summary>
        ///Initialize an instance of this class
        ///</summary>
        public BMCursor()
            {
            Initialize();
            }
        /// <summary>
        /// Public so an existing cursor can be reset and reused rather than replaced.
        /// </summary>
        public void Initialize()
            {
            this._location.Init(0.0, 0.0, 0.0);
            this._orientation.InitIdentity();
            }
        /// <summary>
        /// Composes placements by treating this cursor as expressed in the frame of the argument.
        /// New location = other.location + other.orientation × this.location, and new orientation =
        /// other.orientation × this.orientation; the argument is only read. Example: other at
        /// (10,0,0) turned 90° about Z, this at (1,0,0): the rotated vector is (0,1,0), giving a
        /// location of (10,1,0).
        /// </summary>
        public void TransformByCursor(BMCursor cursor)
            {
            // Adjust the location first.  This is dependent upon the orientation of the current object
            // before we adjust the orientation.

            DVector3d vectorToAddToLocation = new DVector3d();
            DPoint3d locationOfOtherCursor = cursor._location;
            DMatrix3d orientationOfOther = cursor._orientation;

            // The local location is loaded as a vector so the matrix product rotates it without
            // adding any translation.
            vectorToAddToLocation.Init(ref this._location);
            orientationOfOther.MultiplyInPlace(ref vectorToAddToLocation);   //This will be a column vector
            DPoint3d locationOfCursor = DPoint3d.FromSumOf(ref locationOfOtherCursor, ref vectorToAddToLocation);
            this._location = locationOfCursor;
            // Adjust the orientation. We need to find the product of the two matricies
            DMatrix3d finalOrientation = DMatrix3d.FromProductOf(ref orientationOfOther, ref this._orientation);
            this._orientation = finalOrientation;
            }
        /// <summary>
        /// Moves the cursor by an offset given in its own axes: the offset is rotated by the
        /// orientation before being added, and the orientation itself is unchanged. Example:
        /// orientation turned 90° about Z, distance (2,0,0) becomes (0,2,0) in world terms.
        /// </summary>
        public void Translate(DPoint3d distance)
            {
            DVector3d adjustedDirection = new DVector3d();

            adjustedDirection.Init(ref distance);
            _orientation.MultiplyInPlace(ref adjustedDirection);

            // Adjust the location.
            DPoint3d newLocation = DPoint3d.FromSumOf(ref this._location, ref adjustedDirection);

            this._location = newLocation;
            }
        /// <summary>
        /// Returns one column of the orientation: primary is column 0, secondary column 2, tertiary
        /// column 1. Any other enum value returns the freshly constructed vector unchanged.
        /// </summary>
        public DVector3d GetDirectionVector(BMdCursorDirection direction)
            {
            DVector3d dirVec = new DVector3d();

            switch (direction)
            {
                case BMdCursorDirection.bmdCursorDirectionPrimary:
                    dirVec = _orientation.GetColumn(0);
                    break;
                case BMdCursorDirection.bmdCursorDirectionSecondary:
                    dirVec = _orientation.GetColumn(2);
                    break;
                case BMdCursorDirection.bmdCursorDirectionTertiary:
                    dirVec = _orientation.GetColumn(1);
                    break;
                default:
                    break;
            }

            return dirVec;
            }
        /// <summary>
        /// Offsets a point along one cursor axis scaled by distance, without changing the cursor.
        /// Example: primary axis (1,0,0), distance 5, point (1,1,0) gives (6,1,0); a negative
        /// distance moves the other way.
        /// </summary>
        public DPoint3d TranslatePointByDirection(DPoint3d point, BMdCursorDirection direction, double distance)
            {
            DVector3d vecDirection = new DVector3d();

            vecDirection = GetDirectionVector(direction);
            vecDirection.ScaleInPlace(distance);
            point.AddInPlace(ref vecDirection);

            return point;
            }
        /// <summary>
        /// Angle is taken in radians. A rotation matrix is built about the chosen axis vector and
        /// the orientation is replaced by orientation × rotation, while the location stays where it
        /// is.
        /// </summary>
        public void Rotate(BMdCursorDirection direction, double angle)
            {
            Angle angInRadians = Angle.FromRadians(angle);
            DVector3d vecDir = new DVector3d();
            DMatrix3d rotationMatrix = new DMatrix3d();

            vecDir = GetDirectionVector(direction);

            rotationMatrix.InitRotation(ref vecDir, angInRadians);
            _orientation.ProductOf(ref _orientation, ref rotationMatrix);

            return;
            }
        /// <summary>
        /// Negates exactly two axis columns, which keeps the frame right-handed. Primary negates X
        /// and Y, a half turn about Z; secondary and tertiary both negate Z and Y, a half turn
        /// about X. Example: identity flipped on the primary axis becomes diag(-1,-1,1). Any other
        /// value rewrites the columns unchanged.
        /// </summary>
        public void FlipDirection(BMdCursorDirection direction)
            {
            DVector3d vecX = new DVector3d();
            DVector3d vecY = new DVector3d();
            DVector3d vecZ = new DVector3d();

            vecX = _orientation.GetColumn(0);
            vecY = _orientation.GetColumn(1);
            vecZ = _orientation.GetColumn(2);

            switch (direction)
            {
                case BMdCursorDirection.bmdCursorDirectionPrimary:
                    vecX.ScaleInPlace(-1.0);
                    vecY.ScaleInPlace(-1.0);

                    break;
                case BMdCursorDirection.bmdCursorDirectionSecondary:
                case BMdCursorDirection.bmdCursorDirectionTertiary:
                    vecZ.ScaleInPlace(-1.0);
                    vecY.ScaleInPlace(-1.0);
                    break;
                default:
                    break;
            }

            _orientation.InitColumns(ref vecX, ref vecY, ref vecZ);

            return;
            }
        /// <summary>
        /// Copies both parts through the properties; the argument must not be null.
        /// </summary>
        public void Copy(BMCursor cursor)
            {
            this.Location = cursor.Location;
            this.Orientation = cursor.Orientation;
            }
        public DPoint3d Location
            {
            get { return _location; }
            set { _location = value; }
            }
        public DMatrix3d Orientation
            {
            get { return _orientation; }
            set { _orientation = value; }
            }
        }

        /// <summary>
        /// Cross-section data for one end of a component: width, depth, shape and a discipline
        /// code. The numeric fields default to zero.
        /// </summary>
        public class BMechEndData : ICloneable
            {
            private double _width = 0.0;
            private double _depth = 0.0;
            private BMdEndShape _shape;

            //Additional data
            private UInt16 _discipline = 0;
            /// <summary>
            /// Initializes a new instance of the <see cref="BMechEndData"/> class.
            /// </summary>
            /// <param name="endData">The end data.</param>
            public BMechEndData(BMechEndData endData)
                {
                // Every field is a value type, so this field-by-field copy shares nothing with the
                // source; a null argument throws NullReferenceException here.
                _width = endData._width;
                _depth = endData._depth;
                _shape = endData._shape;
                _discipline = endData._discipline;
                }
            /// <summary>
            /// Initializes a new instance of the <see cref="BMechEndData"/> class.
            /// </summary>
            public BMechEndData()
                {
                }
            /// <summary>
            /// Implements the Clone method to create a deep copy of this class.
            /// </summary>
            public virtual object Clone()
                {
                // Built on the copy constructor, so the clone is fully independent of this
                // instance.
                return new BMechEndData(this);
                }

            public double Width
                {
                get { return _width; }
                set { _width = value; }
                }

            public double Depth
                {
                get { return _depth; }
                set { _depth = value; }
                }
            public BMdEndShape Shape
                {
                get { return _shape; }
                set { _shape = value; }
                }
            public UInt16 Discipline
                {
                get { return _discipline; }
                set { _discipline = value; }
                }
            }
            public partial class ComponentHelper : IDisposable
                {
                /// <summary>
                /// Returned by SetSymbologyFromString once the descriptor and definition pass the
                /// entry checks, whatever keyword follows.
                /// </summary>
                private const int ErrorSuccess = 0;
                /// <summary>
                /// Returned when the descriptor pointer is null or unset, or the definition string
                /// is null or empty.
                /// </summary>
                private const int ErrorBadArg = 32768;

                /// <summary>
                /// Shared instance that BMCursor and ElementHolder reach through Instance; it is
                /// created on the first read and can be replaced through the setter.
                /// </summary>
                private static ComponentHelper s_instance;
                /// <summary>
                /// These three flags are only stored and exposed here; nothing in this class reads
                /// them.
                /// </summary>
                private bool m_skipLevelCreation = false;
                private bool m_deferLevelRewrites = false;
                private bool m_levelRewritePending = false;
                /// <summary>
                /// Initializes a new instance of the <see cref="ComponentHelper"/> class.
                /// </summary>
                public ComponentHelper()
                    {
                    m_skipLevelCreation = false;
                    m_deferLevelRewrites = false;
                    m_levelRewritePending = false;
                    }
                #region IDisposable Members
                /// <summary>
                /// Empty because the helper holds no native resources of its own.
                /// </summary>
                protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
                    {
                    }
                /// <summary>
                /// Releases unmanaged and - optionally - managed resources.
                /// </summary>
                public void Dispose()
                    {
                    // Finalization is suppressed after cleanup so the object is not queued for a
                    // finalizer.
                    Dispose(true);
                    GC.SuppressFinalize(this);
                    }
                #endregion
                #region Native Methods
                #region Coordinate Conversions
                /// <summary>
                /// Writes a managed vector into a caller-owned native point struct; the pointer
                /// must address writable memory of that struct's size.
                /// </summary>
                public unsafe void ConvertToNativeVector3d(IntPtr nativePointPtr, DVector3d vector)
                    {
                    _dPoint3d* nativePoint = (_dPoint3d*)nativePointPtr.ToPointer();
                    nativePoint->x = vector.X;
                    nativePoint->y = vector.Y;
                    nativePoint->z = vector.Z;
                    }
                public unsafe void ConvertToNativePoint3d(IntPtr nativePointPtr, DPoint3d point)
                    {
                    _dPoint3d* nativePoint = (_dPoint3d*)nativePointPtr.ToPointer();
                    nativePoint->x = point.X;
                    nativePoint->y = point.Y;
                    nativePoint->z = point.Z;
                    }
                /// <summary>
                /// Reads a native point struct into a new managed point; ConvertToManagedVector3d
                /// does the same but returns a vector.
                /// </summary>
                public unsafe DPoint3d ConvertToManagedPoint3d(IntPtr nativePointPtr)
                    {
                    _dPoint3d* nativePoint = (_dPoint3d*)nativePointPtr.ToPointer();

                    return DPoint3d.FromXYZ(nativePoint->x, nativePoint->y, nativePoint->z);
                    }
                public unsafe DVector3d ConvertToManagedVector3d(IntPtr nativePointPtr)
                    {
                    _dPoint3d* nativePoint = (_dPoint3d*)nativePointPtr.ToPointer();

                    return DVector3d.FromXYZ(nativePoint->x, nativePoint->y, nativePoint->z);
                    }
                #endregion
                #region Interop Functions
                /// <summary>
                /// Parses a colon-separated definition whose trimmed first field selects the native
                /// call. The accepted forms are BY_TEMPLATE:level:category (exactly three fields,
                /// symbologyExt as the element name), BY_LEVEL:level,
                /// BY_LEVEL_AND_TEMPLATE:level:category:element (exactly four fields, symbologyExt
                /// as the property name) and BY_PART:part:masterFile, where symbologyExt picks
                /// centerline or model. Each string is copied to unmanaged UTF-16 memory and freed
                /// after the native call.
                /// </summary>
                unsafe public int SetSymbologyFromString(msElementDescr** ppEd, String symboloyDefinition, String symbologyExt)
                    {
                    // Reading the first 32 bits through ppEd tests that the handle actually holds
                    // a descriptor pointer before anything is parsed.
                    if ((null != ppEd) && (0 != *(Int32*)ppEd) && (null != symboloyDefinition) && !String.IsNullOrEmpty(symboloyDefinition))
                        {
                        string[] splits = symboloyDefinition.Split(':');

                        if (0 == splits.Length)
                            {
                            return ErrorBadArg;
                            }

                        if (splits[0].Trim() == "BY_TEMPLATE" && 3 == splits.Length)
                            {
                            // StringToHGlobalUni allocates unmanaged memory that only FreeHGlobal
                            // releases, so every buffer is freed right after the native call.
                            char* level = (char*)Marshal.StringToHGlobalUni(splits[1]).ToPointer();
                            char* categoryName = (char*)Marshal.StringToHGlobalUni(splits[2]).ToPointer();
                            char* element = (char*)Marshal.StringToHGlobalUni(symbologyExt).ToPointer();

                            SetSymbologyFromTemplate(ppEd, level, element, categoryName);

                            Marshal.FreeHGlobal(new IntPtr(level));
                            Marshal.FreeHGlobal(new IntPtr(categoryName));
                            Marshal.FreeHGlobal(new IntPtr(element));

                            }
                        else if (splits[0].Trim() == "BY_LEVEL")
                            {
                            // Only the second field is used and any further fields are ignored;
                            // this branch passes true to the level call, while the combined branch
                            // passes false.
                            char* level = (char*)Marshal.StringToHGlobalUni(splits[1]).ToPointer();

                            SetSymbologyByLevel(ppEd, level, true);
                            Marshal.FreeHGlobal(new IntPtr(level));
                            }
                        else if (splits[0].Trim() == "BY_LEVEL_AND_TEMPLATE" && 4 == splits.Length)
                            {
                            char* level = (char*)Marshal.StringToHGlobalUni(splits[1]).ToPointer();
                            char* categoryName = (char*)Marshal.StringToHGlobalUni(splits[2]).ToPointer();
                            char* element = (char*)Marshal.StringToHGlobalUni(splits[3]).ToPointer();
                            char* symbologyPropertyName = (char*)Marshal.StringToHGlobalUni(symbologyExt).ToPointer();

                            // The template symbology is applied first and the level second, each
                            // using its own converted field.
                            SetSymbologyFromTemplate(ppEd, categoryName, symbologyPropertyName, element);
                            SetSymbologyByLevel(ppEd, level, false);

                            Marshal.FreeHGlobal(new IntPtr(level));
                            Marshal.FreeHGlobal(new IntPtr(categoryName));
                            Marshal.FreeHGlobal(new IntPtr(element));
                            Marshal.FreeHGlobal(new IntPtr(symbologyPropertyName));
                            }
                        else if (splits[0].Trim() == "BY_PART")
                            {
                            char* partNumber = (char*)Marshal.StringToHGlobalUni(splits[1]).ToPointer();
                            char* masterFile = (char*)Marshal.StringToHGlobalUni(splits[2]).ToPointer();
                            // The comparison is exact and case-sensitive after trimming; any other
                            // value, including an empty string, selects the model symbology.
                            if (symbologyExt.Trim() == "CENTERLINE")
                                {
                                SetSymbologyByPartCenterLine(ppEd, partNumber, masterFile);
                                }
                            else
                                {
                                SetSymbologyByPartModel(ppEd, partNumber, masterFile);
                                }
                            Marshal.FreeHGlobal(new IntPtr(partNumber));
                            Marshal.FreeHGlobal(new IntPtr(masterFile));
                            }

                        // A keyword matching no branch, or BY_TEMPLATE or BY_LEVEL_AND_TEMPLATE
                        // with the wrong field count, still reaches this return without touching
                        // the element.
                        return ErrorSuccess;
                        }

                    return ErrorBadArg;
                    }
                /// <summary>
                /// Reads the element data at a fixed offset inside the descriptor and asks the
                /// native classifier for its graphics type; a null descriptor yields
                /// bmdGraphicsTypeNone.
                /// </summary>
                public unsafe BMdGraphicsType GetGraphicsType(msElementDescr* pEd)
                    {
                    if (null != pEd)
                        {
                        msElementUnion* pEu = (msElementUnion*)((byte*)pEd + 40);

                        return BMdGraphicsTypeOfEd(pEu);
                        }

                    return BMdGraphicsType.bmdGraphicsTypeNone;
                    }
                /// <summary>
                /// Replaces the element's name string linkage: any existing linkage with that id is
                /// deleted, and a new one is appended only when name is non-empty. An empty name
                /// therefore just removes the name. The status of the last native call is returned,
                /// and name must not be null because its first character is read.
                /// </summary>
                unsafe public int SpecifyName(msElementDescr** ppEd, char* name)
                    {
                    if (null != ppEd)
                        {
                        uint dscr = (uint)(*(Int32*)ppEd);

                        if (0 != dscr)
                            {
                            // Uses the same fixed descriptor offset as GetGraphicsType to reach
                            // the element data.
                            int stat = mdlLinkage_deleteStringLinkage(dscr + 40, 48814, 0);

                            if (0 != *(ushort*)name)
                                {
                                stat = mdlLinkage_appendStringLinkageUsingDescr(ppEd, 48814, name);
                                }

                            return stat;
                            }
                        }
                    return ErrorBadArg;
                    }
                #endregion

                #region Properties
                /// <summary>
                /// Created on first read. Assigning replaces the shared instance for all later
                /// callers, and assigning null makes the next read create a fresh one.
                /// </summary>
                public static ComponentHelper Instance
                    {
                    get
                        {
                        if (s_instance == null)
                            {
                            s_instance = new ComponentHelper();
                            }

                        return s_instance;
                        }
                    set
                        {
                        s_instance = value;
                        }
                    }
                /// <summary>
                /// The U1 attributes marshal these flags as one-byte booleans for native callers.
                /// </summary>
                public bool SkipLevelCreation
                    {
                    [return: MarshalAs(UnmanagedType.U1)]
                    get
                        {
                        return m_skipLevelCreation;
                        }
                    [param: MarshalAs(UnmanagedType.U1)]
                    set
                        {
                        m_skipLevelCreation = value;
                        }
                    }
                public bool LevelRewritePending
                    {
                    [return: MarshalAs(UnmanagedType.U1)]
                    get { return m_levelRewritePending; }
                    [param: MarshalAs(UnmanagedType.U1)]
                    set { m_levelRewritePending = value; }
                    }

                public bool DeferLevelRewrite
                {
                    [return: MarshalAs(UnmanagedType.U1)]
                    get { return m_deferLevelRewrites; }
                    [param: MarshalAs(UnmanagedType.U1)]
                    set { m_deferLevelRewrites = value; }
                }
                #endregion
                #endregion

                }

    #region ---- Helpers ----
    /// <summary>
    /// Bundles a target object, its argument array and a MethodInfo so the call can be invoked
    /// later by reflection. It stores the array reference, not a copy, and never invokes anything
    /// itself.
    /// </summary>
    internal class FindConnectedPort
        {
        private object _object;
        private object[] _args;
        private MethodInfo _findConnectedPortMethod;
        public FindConnectedPort(object @object, object[] args, MethodInfo findConnectedPortMethod)
            {
            _object = @object;
            _args = args;
            _findConnectedPortMethod = findConnectedPortMethod;
            }
        public object Object
            {
            get { return _object; }
            }
        public object[] Args
            {
            get { return _args; }
            }
        public MethodInfo Method
            {
            get { return _findConnectedPortMethod; }
            }
        }

    #endregion
    public partial class ElementHolder : ICloneable, IDisposable
    {
        /// <summary>
        /// Native handle allocated and constructed in the constructor and owned by this holder;
        /// Dispose releases it through FreeNativeResources.
        /// </summary>
        private unsafe Bentley.Ustn.Element.EditElemHandle* _elemHandle;  // pointer to EditElemHandle
        /// <summary>
        /// Holds the enum's default value; GetGraphicsType returns it as stored.
        /// </summary>
        private BMdGraphicsType _graphicType = new BMdGraphicsType();
        private bool _construction = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="ElementHolder"/> class.
        /// </summary>
        /// <param name="objectDescriptor">The object descriptor.</param>
        public unsafe ElementHolder(msElementDescr* objectDescriptor)
        {
            // Allocates raw native memory for the edit handle and constructs the handle in place
            // over the given descriptor. If the allocation returns null, the handle is left null
            // instead of throwing. The try/finally frees the memory only when construction throws;
            // on success this holder owns it.
            _construction = false;

            // Allocate the EditElementHandle native.
            Bentley.Ustn.Element.EditElemHandle* newElemHandle = (Bentley.Ustn.Element.EditElemHandle*)AllocateNative(24u);
            bool constructed = false;
            Bentley.Ustn.Element.EditElemHandle* elemHandle;

            try
            {
                if (null != newElemHandle)
                {
                    elemHandle = ConstructEditElemHandle(newElemHandle, objectDescriptor, true, false);
                }
                else
                {
                    elemHandle = null;
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    // Runs only when ConstructEditElemHandle threw before constructed was set; the
                    // exception still propagates, but the allocation is released.
                    FreeNative(newElemHandle);  // Unexpected Ctor error.
                }
            }
            _elemHandle = elemHandle;
        }

        #region IDisposable Members

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches pass the disposing flag straight through, so managed and finalizer
            // paths differ only inside FreeNativeResources.
            if (disposing)
            {
                FreeNativeResources(true);
            }
            else
            {
                FreeNativeResources(false);
            }
        }
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
        #region ICloneable Members
        public virtual unsafe object Clone()
        {
            // The new holder wraps a descriptor obtained from GetElementDescr(true) in a handle of
            // its own, so disposing one holder does not release the other's handle.
            return new ElementHolder( GetElementDescr(true) );
        }

        #endregion

        #region Properties and Public Functions
        public BMdGraphicsType GetGraphicsType()
        {
            return _graphicType;
        }
        public unsafe void SetElementSymbology(String symboloyDefinition, String symboloyExt)
        {
            // Applies a symbology definition, in the format SetSymbologyFromString parses, to this
            // holder's own handle.
            SetElementHandleSymbology(_elemHandle, symboloyDefinition, symboloyExt);
        }
        public unsafe void SetElementHandleSymbology(Bentley.Ustn.Element.EditElemHandle* elemHandle, String symboloyDefinition, String symbologyExt)
        {
            // The cast makes the helper read the handle's first pointer-sized field as the
            // descriptor pointer, and the returned status is discarded.
            ComponentHelper.Instance.SetSymbologyFromString((msElementDescr**)elemHandle, symboloyDefinition, symbologyExt);
        }
        public bool Construction
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _construction; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { _construction = value; }
        }

        /// <summary>
        /// Write-only. Zero sets bit 7 of the 16-bit word at a fixed offset in the descriptor, and
        /// any other value clears it, leaving all other bits intact. Example: a word of 0x0003 with
        /// value 0 becomes 0x0083.
        /// </summary>
        public unsafe int Visible
        {
            set
            {
                msElementDescr* pEd = GetElemHandleDescr((Bentley.Ustn.Element.ElemHandle*)_elemHandle);
                bool visible = (0 == value);

                *(((short*)pEd) + 40) = (short)(((visible ? 1 : 0) << 7) | (*(ushort*)(((short*)pEd) + 40) & ~0x80));
            }
        }
      #endregion
      }
    public partial class BMGatheredElement : IDisposable
    {
        /// <summary>
        /// Placement applied to every descriptor added; replacing it through Cursor disposes the
        /// previous object when it implements IDisposable.
        /// </summary>
        private BMCursor _cursor = null;
        private SmartSurfaceDetailEnum _smartSurfaceDetail;
        private bool _drawComponentDebug = false;

        // Data Members (Always need these as the Data Holder)
        private unsafe componentdescrlists* _componentDescrList;
        /// <summary>
        /// Native list heads that hold the gathered descriptors and bodies;
        /// addToComponentDescrLists treats the descriptor list as a descriptor chain head.
        /// </summary>
        private unsafe componentbodylists* _componentBodyLists;

        // Additional Data (Not always used)
        private int _nIsoLines = 0;
        private bool _isHVAC = false;
        /// <summary>
        /// Public field, zero until set.
        /// </summary>
        public double SurfaceArea = 0;

        #region Privates Functions
        /// <summary>
        /// Transforms the descriptor in place by the current cursor and then appends it to the
        /// gathered chain, which takes ownership, so the caller must not free it afterwards. Cursor
        /// must be non-null, and the method always returns 0.
        /// </summary>
        unsafe private int addToComponentDescrLists(msElementDescr* componentDescr, BMdComponentType componentType)
            {
            Cursor.TransformElmdscr(componentDescr);
            // We need to move the ownership of the component descr to the gathered element
            mdlElmdscr_initOrAddToChain((msElementDescr**)_componentDescrList, componentDescr);

            return 0;
            }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
            // The managed path clears the cursor through its setter, which disposes it when
            // possible, before freeing native data; the finalizer path leaves the managed cursor
            // alone.
            if (disposing)
                {
                Cursor = null;

                FreeNativeResources(true);
                }
            else
                {
                FreeNativeResources(false);
                }
            }
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
            {
            Dispose(true);
            GC.SuppressFinalize(this);
            }
        #endregion
        #region Public Functions
        #region Catch All (Original)
        /// <summary>
        /// Convenience overload that supplies a shell thickness of 0.0.
        /// </summary>
        public int AddSurface(BMechEndData end1Data, BMechEndData end2Data, DPoint3d offsetVec, BMdGraphicsType graphicsType, BMdComponentType componentType, Double length)
            {
            return AddSurface(end1Data, end2Data, offsetVec, graphicsType, componentType, length, 0.0);
            }
        /// <summary>
        /// Supplies axialLength = false to the next overload.
        /// </summary>
        public int AddSurface(BMechEndData end1Data, BMechEndData end2Data, DPoint3d offsetVec, BMdGraphicsType graphicsType, BMdComponentType componentType, Double length, Double shellThickness, double end1TrimAngle, double end2TrimAngle)
            {
            return AddSurface(end1Data, end2Data, offsetVec, graphicsType, componentType, length, shellThickness, end1TrimAngle, end2TrimAngle, false);
            }
        /// <summary>
        /// Supplies true as the final argument of the fullest overload.
        /// </summary>
        public int AddSurface(BMechEndData end1Data, BMechEndData end2Data, DPoint3d offsetVec, BMdGraphicsType graphicsType, BMdComponentType componentType, Double length, Double shellThickness, double end1TrimAngle, double end2TrimAngle, [MarshalAs(UnmanagedType.U1)] bool axialLength)
            {
            return AddSurface(end1Data, end2Data, offsetVec, graphicsType, componentType, length, shellThickness, end1TrimAngle, end2TrimAngle, axialLength, true);
            }
        #endregion
        #endregion
        #region Properties
        public bool isHVAC
            {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _isHVAC; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { _isHVAC = value; }
            }
        /// <summary>
        /// The old cursor is disposed before the new one is stored, so assigning the current cursor
        /// again disposes it and then keeps it.
        /// </summary>
        public BMCursor Cursor
            {
            get { return _cursor; }
            set
                {
                if (null != _cursor)
                    {
                    if (_cursor is IDisposable)
                        ((IDisposable)_cursor).Dispose();
                    }
                _cursor = value;
                }
            }
        /// <summary>
        /// Number of iso lines; zero by default.
        /// </summary>
        public int IsoLines
            {
            get { return _nIsoLines; }
            set { _nIsoLines = value; }
            }
        #endregion
        }
    public partial class BMApplication : IDisposable
    {
        //Private Data Members
        private SmartSurfaceDetailEnum _smartSurfaceDetail;    //the detail level of the smart surface
        /// <summary>
        /// Snapshot passed to each gathered element when it is created.
        /// </summary>
        private bool _drawComponentDebug = false;
        /// <summary>
        /// Count of sub-unit transforms currently applied; EndAllSubUnitsCurrTrans loops until it
        /// is zero, so each EndSubUnitsCurrTrans call must lower it.
        /// </summary>
        private int _currTransApplied = 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="BMApplication"/> class.
        /// </summary>
        public BMApplication()
            {
            // The detail level is read once here; later changes in the native setting do not reach
            // this object.
            _smartSurfaceDetail = mdlBMECP_getSmartSurfaceDetailLevel();
            }
        #region IDisposable Members
        /// <summary>
        /// Pops transforms one at a time until none remain, so disposal leaves none applied.
        /// </summary>
        private void EndAllSubUnitsCurrTrans()
            {
            while (0 != _currTransApplied)
                {
                EndSubUnitsCurrTrans();
                }
            }
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
            // Both paths unwind all transforms, so the result does not depend on how Dispose was
            // reached.
            if (disposing)
                {
                EndAllSubUnitsCurrTrans();
                }
            else
                {
                EndAllSubUnitsCurrTrans();
                }
            }
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
            {
            Dispose(true);
            GC.SuppressFinalize(this);
            }
        #endregion
        #region Public Functions
        public BMGatheredElement CreateGatheredElement()
            {
            // The detail level and debug flag are passed by value, so later changes to
            // DrawComponentDebug do not affect elements already created.
            return new BMGatheredElement(_smartSurfaceDetail, _drawComponentDebug);
            }
        public unsafe double GetUorPerSub()
            {
            // Units of resolution per sub-unit for the currently active model.
            return mdlModelRef_getUorPerSub(mdlModelRef_getActive());
            }

        /// <summary>
        /// Wraps the single element in a list, runs the list overload, and returns the result as a
        /// new list; the temporary list is cleared afterwards.
        /// </summary>
        public List<ElementHolder> TranslateElement(ElementHolder element, DMatrix3d rotation, DPoint3d location)
            {
            List<ElementHolder> element_vector = new List<ElementHolder>();
            element_vector.Add(element);

            List<ElementHolder> translated = new List<ElementHolder>(this.TranslateElement(element_vector, rotation, location));

            element_vector.Clear();

            if (element_vector is IDisposable)
                ((IDisposable)element_vector).Dispose();

            return translated;
            }

        #endregion
        #region Properties
        public bool DrawComponentDebug
            {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _drawComponentDebug; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { _drawComponentDebug = value; }
            }
        #endregion
        }
    public partial class BMEndRelation : IDisposable
    {
        /// <summary>
        /// Shape code that IsSameSize and IsMateEndsConnectionAligned treat as a round end.
        /// </summary>
        private const int RoundEndShape = 2;

        /// <summary>
        /// Native data for the two ends being related; the private helpers dereference both without
        /// null checks, so both must be set.
        /// </summary>
        private unsafe bmendletdata* _endletA;
        private unsafe bmendletdata* _endletB;

        #region Private Functions
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe private bool IsSameShape(int shape)
            {
            // Shape 0 acts as a wildcard. Example: A=2, B=2, shape 2 gives true; A=1, B=1, shape 0
            // gives true; A=1, B=1, shape 2 gives false.
            int shapeA = (int)_endletA->endData.endShape;
            int shapeB = (int)_endletB->endData.endShape;

            return ((shapeA == shapeB) && ((shape == 0) || (shapeA == shape)));
            }
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe private bool HasShape(int shape)
            {
            // True when at least one end has the given shape.
            return ((shape == (int)_endletA->endData.endShape) || (shape == (int)_endletB->endData.endShape));
            }
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe private bool IsSameSize(bool* isDimSwapped)
            {
            // Two round ends match on width. A round end matches another end only when its width
            // equals both that end's width and depth. Other ends match when width and depth agree
            // directly or crosswise, and the crosswise case is reported through isDimSwapped.
            // Comparisons are exact floating-point equality. Example: A 200×100 and B 100×200
            // returns true with the swap flag set.
            EndData* endDataA, endDataB;

            bool isDimSame = false;
            bool sameSize = false;

            endDataB = &_endletB->endData;
            endDataA = &_endletA->endData;

        // Both ends need to be the same shape or one of the ends can be rectangular and the other cylindrical provided
        // the size of cylindrical size can fit into the dimension of the rectangular size on at least two sides.
            if (IsSameShape(RoundEndShape))
                {
                sameSize = endDataA->width == endDataB->width;
                }
            else if (RoundEndShape == (int)endDataA->endShape)
                {
                sameSize = endDataA->width == endDataB->width
                    && endDataA->width == endDataB->depth;
                }
            else if (RoundEndShape == (int)endDataB->endShape)
                {
                sameSize = endDataB->width == endDataA->width
                    && endDataB->width == endDataA->depth;
                }
            else if (endDataA->width == endDataB->width && endDataA->depth == endDataB->depth)
                {
                isDimSame = false;
                sameSize = true;
                }
            else if (endDataA->width == endDataB->depth && endDataA->depth == endDataB->width)
                {
                isDimSame = true;
                sameSize = true;
                }
            // A null pointer is allowed when the caller does not need the swap flag; on a size
            // mismatch the flag is written as false.
            if (null != isDimSwapped)
                {
                *isDimSwapped = isDimSame;
                }

            return sameSize;
            }
        unsafe private void GetDirectionVector(_dPoint3d* pVec, bmendletdata* pEndlet, BMdCursorDirection direction)
            {
            // Uses the same column mapping as BMCursor.GetDirectionVector, with primary and any
            // unknown value both reading column 0.
            int column = 0;

            if (BMdCursorDirection.bmdCursorDirectionSecondary == direction)
                {
                column = 2;
                }
            else if (BMdCursorDirection.bmdCursorDirectionTertiary == direction)
                {
                column = 1;
                }

            mdlRMatrix_getColumnVector(pVec, &pEndlet->matrix, column);
            }

        unsafe private double GetPrimaryAngle(_dPoint3d* axis, _dPoint3d* relAxis)
            {
            // These wrappers supply this relation's own endlets A and B to the four-argument
            // overloads.
            return GetPrimaryAngle(axis, relAxis, _endletA, _endletB);
            }
        unsafe private double GetSecondaryAngle(_dPoint3d* axis, _dPoint3d* relAxis)
            {
            return GetSecondaryAngle(axis, relAxis, _endletA, _endletB);
            }
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe private bool IsMateEndsConnectionAligned()
            {
            // Primary alignment is required first. Secondary alignment is checked only when
            // neither end is round; otherwise primary alignment alone decides.
            bool isAligned = IsPrimaryConnectionAligned(null);

            if (!isAligned)
                {
                return false;
                }
            if (!IsSameShape(RoundEndShape) && !HasShape(RoundEndShape))
                {
                return IsSecondaryConnectionAligned(null);
                }

            return true;
            }

        #endregion
        #region IDisposable Members
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
            if (disposing)
                {
                FreeNativeResources(true);
                }
            else
                {
                FreeNativeResources(false);
                }
            }
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
            {
            Dispose(true);
            GC.SuppressFinalize(this);
            }
        #endregion
        #region Public Functions
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool IsConnectionAligned(bool* pIsPerpendicular, BMdEndAlignment alignment)
            {
            // pIsPerpendicular must be non-null because it is reset to false before dispatch; the
            // mate-ends case never sets it. An unrecognized alignment returns false.
            bool isAligned = false;

            *pIsPerpendicular = false;

            switch (alignment)
            {
                case BMdEndAlignment.bmdEndAlignmentPrimary:
                    isAligned = IsPrimaryConnectionAligned(pIsPerpendicular);
                    break;
                case BMdEndAlignment.bmdEndAlignmentSecondary:
                    isAligned = IsSecondaryConnectionAligned(pIsPerpendicular);
                    break;
                case BMdEndAlignment.bmdEndAlignmentMateEnds:
                    isAligned = IsMateEndsConnectionAligned();
                    break;
                default:
                    break;
            }

            return isAligned;
            }
        #endregion
        #region Properties
        public bool DimensionsAlignedHard
            {
            // Computed on every read, with nothing cached.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return AreDimensionsAlignedHard(); }
            }
        public bool Inline
            {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return AreInline(); }
            }
        #endregion
        }


    /// <summary>
    /// Options for drawing symbols; defaults are double-line mode, top view and ends included.
    /// </summary>
    public class DrawingSymbolArgs
        {
        private BMdDrawingMode _drawingMode = BMdDrawingMode.bmdDoubleLine;
        private BMdDrawingSymbol _symbolType = BMdDrawingSymbol.bmdTop;
        private bool _includeEnds = true;
        #region Constructors
        public DrawingSymbolArgs()
            {
            }
        #endregion
        #region Properties
        public BMdDrawingMode DrawingMode
            {
            get { return _drawingMode; }
            set { _drawingMode = value; }
            }
        public BMdDrawingSymbol SymbolType
            {
            get { return _symbolType; }
            set { _symbolType = value; }
            }
        public bool IncludeEnds
            {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _includeEnds; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { _includeEnds = value; }
            }
        #endregion

        }

    public class DrawingElement
        {
        /// <summary>
        /// Created once in the constructor and exposed by reference, so callers fill or clear this
        /// same list.
        /// </summary>
        private List<ElementHolder> _elementList;
        private BMdGraphicsType _graphicsType = new BMdGraphicsType();
        #region Constructors
        public DrawingElement()
            {
            _elementList = new List<ElementHolder>();
            }
        #endregion
        #region Properties
        public List<ElementHolder> Elements
            {
            get { return _elementList; }
            }
        public BMdGraphicsType GraphicsType
            {
            get { return _graphicsType; }
            set { _graphicsType = value; }
            }
        #endregion
        }
    public class DrawingSymbol
        {
        /// <summary>
        /// Created once in the constructor and exposed by reference; IncludeParent defaults to
        /// false.
        /// </summary>
        private List<DrawingElement> _elementList;
        private bool _includeParent = false;
        #region Constructors
        public DrawingSymbol()
            {
            _elementList = new List<DrawingElement>();
            }
        #endregion
        #region Properties
        public List<DrawingElement> DrawingElements
            {
            get { return _elementList; }
            }
        public bool IncludeParent
            {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _includeParent; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { _includeParent = value; }
            }
        #endregion
        }
    }
