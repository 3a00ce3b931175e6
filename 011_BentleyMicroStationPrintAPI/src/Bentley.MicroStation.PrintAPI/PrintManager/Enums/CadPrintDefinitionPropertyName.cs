namespace Bentley.MicroStation.Print
{
    /// <summary>
    /// Contains a set of ICadPrintDefinition properties that are used
    /// in property-match criteria for searching Print Definitions.
    /// </summary>
    public struct CadPrintDefinitionPropertyName
    {
        /// <summary>
        /// Apply ColorMode to Raster property. Valid only in DGN, DWG, and DXF files.
        /// </summary>
        public const string ApplyColorModeToRaster  = "ApplyColorModeToRaster";
        /// <summary>
        /// AutoFenceAlignMode property.
        /// </summary>
        public const string AutoFenceAlignMode      = "AutoFenceAlignMode";
        /// <summary>
        /// BorderComment property.
        /// </summary>
        public const string BorderComment           = "BorderComment";
        /// <summary>
        /// ColorMode property.
        /// </summary>
        public const string ColorMode               = "ColorMode";
        /// <summary>
        /// ColorTable property.
        /// </summary>
        public const string ColorTable              = "ColorTable";
        /// <summary>
        /// DesignAreaMode property.
        /// </summary>
        public const string DesignAreaMode          = "DesignAreaMode";
        /// <summary>
        /// DesignScriptFile property.
        /// </summary>
        public const string DesignScriptFile        = "DesignScriptFile";
        /// <summary>
        /// DesignScriptFspec property.
        /// </summary>
        public const string DesignScriptFspec       = "DesignScriptFspec";
        /// <summary>
        /// DesignViewPolygon property.
        /// </summary>
        public const string DesignViewPolygon       = "DesignViewPolygon";
        /// <summary>
        /// DgnRevesion property. Valid only in DGN files
        /// </summary>
        public const string DgnRevision             = "DgnRevision";
        /// <summary>
        /// DgnState property.
        /// </summary>
        public const string DgnState                = "DgnState";
        /// <summary>
        /// DgnStateStoreLevels property.
        /// </summary>
        public const string DgnStateStoreLevels     = "DgnStateStoreLevels";
        /// <summary>
        /// DgnStateStoreFullLevels property.
        /// </summary>
        public const string DgnStateStoreFullLevels = "DgnStateStoreFullLevels";
        /// <summary>
        /// DgnStateStoreReferences property.
        /// </summary>
        public const string DgnStateStoreReferences = "DgnStateReferences";
        /// <summary>
        /// DgnStateStoreRasterReferences property.
        /// </summary>
        public const string DgnStateStoreRasterReferences = "DgnStateRasterReferences";
        /// <summary>
        /// DgnStateStoreColorTable property.
        /// </summary>
        public const string DgnStateStoreColorTable = "DgnStateColorTable";
        /// <summary>
        /// DgnStateStoreNamedViews property
        /// </summary>
        public const string DgnStateStoreNamedViews = "DgnStateNamedViews";
        /// <summary>
        /// DgnStateStoreInactiveData
        /// </summary>
        public const string DgnStateStoreInactiveData = "DgnStateInactiveData";
        /// <summary>
        /// FencePoints property.
        /// </summary>
        public const string FencePoints             = "FencePoints";
        /// <summary>
        /// FormActualName property.
        /// </summary>
        public const string FormActualName          = "FormActualName";
        /// <summary>
        /// FormAutoRotate property.
        /// </summary>
        public const string FormAutoRotate          = "FormAutoRotate";
        /// <summary>
        /// FormDefaultScale property.
        /// </summary>
        public const string FormDefaultScale        = "FormDefaultScale";
        /// <summary>
        /// FormLineStyleScale property. Valid only in DGN, DWG, and DXF files.
        /// </summary>
        public const string FormLineStyleScale      = "FormLineStyleScale";
        /// <summary>
        /// FormLineWeightScale property. Valid only in DGN, DWG, and DXF files.
        /// </summary>
        public const string FormLineWeightScale     = "FormLineWeightScale";
        /// <summary>
        /// FormName property.
        /// </summary>
        public const string FormName                = "FormName";
        /// <summary>
        /// FormNumber property.
        /// </summary>
        public const string FormNumber              = "FormNumber";
        /// <summary>
        /// FormPrintableSizeX property. Valid only in DGN, DWG, and DXF files.
        /// </summary>
        public const string FormPrintableSizeX      = "FormPrintableSizeX";
        /// <summary>
        /// FormPrintableSizeY property. Valid only in DGN, DWG, and DXF files.
        /// </summary>
        public const string FormPrintableSizeY      = "FormPrintableSizeY";
        /// <summary>
        /// FormPrintableOffsetX property. Valid only in DGN, DWG, and DXF files.
        /// </summary>
        public const string FormPrintableOffsetX    = "FormPrintableOffsetX";
        /// <summary>
        /// FormPrintableOffsetY property. Valid only in DGN, DWG, and DXF files.
        /// </summary>
        public const string FormPrintableOffsetY    = "FormPrintableOffsetY";
        /// <summary>
        /// FormTotalSizeX property. Valid only in DGN, DWG, and DXF files.
        /// </summary>
        public const string FormTotalSizeX          = "FormTotalSizeX";
        /// <summary>
        /// FormTotalSizeY property. Valid only in DGN, DWG, and DXF files.
        /// </summary>
        public const string FormTotalSizeY          = "FormTotalSizeY";
        /// <summary>
        /// FormUnits property.
        /// </summary>
        public const string FormUnits               = "FormUnits";
        /// <summary>
        /// IsAutoCenter property.
        /// </summary>
        public const string IsAutoCenter            = "IsAutoCenter";
        /// <summary>
        /// IsClippedToFit property. Valid only in DGN, DWG, and DXF files.
        /// </summary>
        public const string IsClippedToFit          = "IsClippedToFit";
        /// <summary>
        /// IsFullSheet property.
        /// </summary>
        public const string IsFullSheet             = "IsFullSheet";
        /// <summary>
        /// IsMirrorAboutX property.
        /// </summary>
        public const string IsMirrorAboutX          = "IsMirrorAboutX";
        /// <summary>
        /// IsMirrorAboutY property.
        /// </summary>
        public const string IsMirrorAboutY          = "IsMirrorAboutY";
        /// <summary>
        /// IsPrintTo3D property. Valid only in DGN, DWG, and DXF files.
        /// </summary>
        public const string IsPrintTo3D             = "IsPrintTo3D";
        /// <summary>
        /// IsRasterized property. Valid only in DGN, DWG, and DXF files.
        /// </summary>
        public const string IsRasterized            = "IsRasterized";
        /// <summary>
        /// IsRendered property.
        /// </summary>
        public const string IsRendered              = "IsRendered";
        /// <summary>
        /// MasterModelName property.
        /// </summary>
        public const string MasterModelName         = "MasterModelName";
        /// <summary>
        /// Orientation property.
        /// </summary>
        public const string Orientation             = "Orientation";
        /// <summary>
        /// OriginX property.
        /// </summary>
        public const string OriginX                 = "OriginX";
        /// <summary>
        /// OriginY property.
        /// </summary>
        public const string OriginY                 = "OriginY";
        /// <summary>
        /// PaperSource property.
        /// </summary>
        public const string PaperSource             = "PaperSource";
        /// <summary>
        /// PenTableFile property. Valid only in DGN, DWG, and DXF files.
        /// </summary>
        public const string PenTableFile            = "PenTableFile";
        /// <summary>
        /// PenTableFspec property.
        /// </summary>
        public const string PenTableFspec           = "PenTableFspec";
        /// <summary>
        /// PrintBorder property.
        /// </summary>
        public const string PrintBorder             = "PrintBorder";
        /// <summary>
        /// PrintBrokenAssociationSymbology property. Valid only in DGN files.
        /// </summary>
        public const string PrintBrokenAssociationSymbology = "PrintBrokenAssociationSymbology";
        /// <summary>
        /// PrintFenceBoundary property.
        /// </summary>
        public const string PrintFenceBoundary      = "PrintFenceBoundary";
        /// <summary>
        /// PrintPoints property.
        /// </summary>
        public const string PrintPoints             = "PrintPoints";
        /// <summary>
        /// PrintRaster property.
        /// </summary>
        public const string PrintRaster             = "PrintRaster";
        /// <summary>
        /// PrintRasterAsGrayscale property.
        /// </summary>
        public const string PrintRasterAsGrayscale  = "PrintRasterAsGrayscale";
        /// <summary>
        /// PrintBinaryRasterAsIs property.
        /// </summary>
        public const string PrintBinaryRasterAsIs   = "PrintBinaryRasterAsIs";
        /// <summary>
        /// RasterQuality property.
        /// </summary>
        public const string RasterQuality           = "RasterQuality";
        /// <summary>
        /// RasterContrast property.
        /// </summary>
        public const string RasterContrast          = "RasterContrast";
        /// <summary>
        /// RasterBrightness property.
        /// </summary>
        public const string RasterBrightness        = "RasterBrightness";
        /// <summary>
        /// RescaleX property.
        /// </summary>
        public const string RescaleX                = "RescaleX";
        /// <summary>
        /// RescaleY property.
        /// </summary>
        public const string RescaleY                = "RescaleY";
        /// <summary>
        /// Rotation property.
        /// </summary>
        public const string Rotation                = "Rotation";
        /// <summary>
        /// RotationDeg property.
        /// </summary>
        public const string RotationDeg             = "RotationDeg";
        /// <summary>
        /// ScaleMU property.
        /// </summary>
        public const string ScaleMU                 = "ScaleMU";
        /// <summary>
        /// ScalePU property.
        /// </summary>
        public const string ScalePU                 = "ScalePU";
        /// <summary>
        /// SheetName property.
        /// </summary>
        public const string SheetName               = "SheetName";
        /// <summary>
        /// SheetNumber property.
        /// </summary>
        public const string SheetNumber             = "SheetNumber";
        /// <summary>
        /// SizeX property.
        /// </summary>
        public const string SizeX                   = "SizeX";
        /// <summary>
        /// SizeY property.
        /// </summary>
        public const string SizeY                   = "SizeY";
        /// <summary>
        /// Unit property.
        /// </summary>
        public const string Units                   = "Units";
        /// <summary>
        /// UseViewBackgroundColorForRender property.
        /// </summary>
        public const string UseViewBackgroundColorForRender = "UseViewBackgroundColorForRender";
        /// <summary>
        /// ViewFlags property.
        /// </summary>
        public const string ViewFlags               = "ViewFlags";
        /// <summary>
        /// ViewGroupName property.
        /// </summary>
        public const string ViewGroupName           = "ViewGroupName";
        /// <summary>
        /// ViewIndex property.
        /// </summary>
        public const string ViewIndex               = "ViewIndex";
        /// <summary>
        /// ViewName property.
        /// </summary>
        public const string ViewName                = "ViewName";
        /// <summary>
        /// WorkingFencePolygon property.
        /// </summary>
        public const string WorkingFencePolygon     = "WorkingFencePolygon";
        /// <summary>
        /// LevelOverrides property.
        /// </summary>
        public const string LevelOverrides          = "LevelOverrides";
        /// <summary>
        /// ReferenceOverrides property.
        /// </summary>
        public const string ReferenceOverrides      = "ReferenceOverrides";
    }
}
