using System; 
 
namespace Bentley.MicroStation.Print
{
    /// <summary>
    /// Inherits from IPrintDefinition and IPrintSetItem.
    /// </summary>
    /// <seealso href="PrintAPI/Information.htm#CADPrintDefinition Object">
    /// Inherits from the CADPrintDefinition Object</seealso>
    public interface ICadPrintDefinition : IPrintDefinition, IPrintSetItem
    {
        /// <summary>
        /// Gets and sets the Print Definition's Apply Color Mode to Raster flag.
        /// Valid only in DGNs, DWGs, and DXFs.
        /// </summary>
        bool ApplyColorModeToRaster { get; set; }

        /// <summary>
        /// Gets and sets the Print Definition's AutoFenceAlignMode property.
        /// </summary>
        AutoAlignMode AutoFenceAlignMode { get; set; }

        /// <summary>
        /// Gets and sets the Print Definition's comment.
        /// </summary>
        string BorderComment { get; set; }

        /// <summary>
        /// Gets and sets the Print Definition's ColorMode property.
        /// </summary>
        ColorMode ColorMode { get; set; }

        /// <summary>
        /// Gets and sets the Print Definition's Design Area Mode property.
        /// </summary>
        DesignAreaMode DesignAreaMode { get; set; }

        /// <summary>
        /// Gets and sets the Print Definition's Design Script File Specification.
        /// </summary>
        Bentley.Print.FileSpec DesignScriptFspec { get; set; }

        /// <summary>
        /// Gets and sets the Print Definition's IsAutoCenter property.
        /// </summary>
        bool IsAutoCenter { get; set; }

        /// <summary>
        /// When True, PrintRotation is orthogonal and settable.
        /// </summary>
        bool IsPrintRotationOrthogonal { get; }

        /// <summary>
        /// When true PrintRotation is 90 or 270 degrees and settable.
        /// </summary>
        bool IsPrintRotation90or270 { get; }

        /// <summary>
        /// Returns true when PrintDefinition.DesignAreaMode = SheetMode
        /// and the sheet's IsRotatable property is true.
        /// </summary>
        bool IsNonOrthoPrintRotationDisabled { get; }

        /// <summary>
        /// This is True when PrintDefinition.DesignAreaMode = SheetMode
        /// and the sheet's IsRotatable property is true.
        /// </summary>
        bool IsMirrorDisabled { get; }

        /// <summary>
        /// This is True when PrintDefinition.DesignAreaMode = SheetMode and the Sheet's HasBoundary property is true
        /// </summary>
        bool IsPrintFenceBoundaryDisabled { get; }

        /// <summary>
        /// Returns True when printing to 3D is disabled.
        /// </summary>
        bool IsPrintTo3DDisabled { get; }

        /// <summary>
        /// Returns True when color mode is disabled.
        /// </summary>
        bool IsColorModeDisabled { get; }

        /// <summary>
        /// Returns True when the Printer Driver does not support rasterization.
        /// </summary>
        bool IsRasterizedDisabled { get; }

        /// <summary>
        /// Gets and sets whether levels are stored in the DgnState.
        /// </summary>
        bool DgnStateStoreLevels { get; set; }

        /// <summary>
        /// Gets and sets whether full level information is stored in the DgnState.
        /// </summary>
        bool DgnStateStoreFullLevels { get; set; }

        /// <summary>
        /// Gets and sets whether references are stored in the DgnState.
        /// </summary>
        bool DgnStateStoreReferences { get; set; }

        /// <summary>
        /// Gets and sets whether raster references are stored in the DgnState.
        /// </summary>
        bool DgnStateStoreRasterReferences { get; set; }

        /// <summary>
        /// Gets and sets whether the color table is stored in the DgnState.
        /// </summary>
        bool DgnStateStoreColorTable { get; set; }

        /// <summary>
        /// Gets and sets whether named views are stored in the DgnState.
        /// </summary>
        bool DgnStateStoreNamedViews { get; set; }

        /// <summary>
        /// Gets and sets whether inactive data is stored in the DgnState.
        /// </summary>
        bool DgnStateStoreInactiveData { get; set; }

        /// <summary>
        /// Returns True when the fence is defined.
        /// </summary>
        bool IsFenceDefined { get; }

        /// <summary>
        /// Gets and sets the full sheet flag.
        /// </summary>
        bool IsFullSheet { get; set; }

        /// <summary>
        /// Gets and sets whether the output is mirrored about the X axis.
        /// </summary>
        bool IsMirrorAboutX { get; set; }

        /// <summary>
        /// Gets and sets whether the output is mirrored about the Y axis.
        /// </summary>
        bool IsMirrorAboutY { get; set; }

        /// <summary>
        /// Gets and sets whether to print to 3D.
        /// </summary>
        bool IsPrintTo3D { get; set; }

        /// <summary>
        /// Gets and sets whether the output is rasterized.
        /// </summary>
        bool IsRasterized { get; set; }

        /// <summary>
        /// Returns True when rendering is on.
        /// </summary>
        bool IsRendered { get; }

        /// <summary>
        /// Returns True when the sheet is defined.
        /// </summary>
        bool IsSheetDefined { get; }

        /// <summary>
        /// Gets and sets the master model name.
        /// </summary>
        string MasterModelName { get; set; }

        /// <summary>
        /// If true, master model is 3D.
        /// </summary>
        bool IsMasterModel3d { get; }

        /// <summary>
        /// Returns the master model global origin in Master Units.
        /// </summary>
        Bentley.Geometry.DPoint3d MasterModelGlobalOrigin { get; }

        /// <summary>
        /// Returns the Master Model's number of Sub Units per Master Unit.
        /// </summary>
        double MasterModelSubUnitsPerMasterUnit { get; }

        /// <summary>
        /// Gets the Master Model's UOR per Sub Unit number.
        /// </summary>
        double MasterModelUorsPerSubUnit { get; }

        /// <summary>
        /// Gets and sets the Print Definition's Paper Source. Applies only to plotters.
        /// </summary>
        string PaperSource { get; set; }

        /// <summary>
        /// Gets and sets the Print Definition's Orientation.
        /// </summary>
        Orientation Orientation { get; set; }

        /// <summary>
        /// Gets the Print Definition's origin.
        /// </summary>
        Bentley.Geometry.DPoint2d Origin { get; }

        /// <summary>
        /// Gets and sets the Print Definition's OriginX.
        /// </summary>
        double OriginX { get; set; }

        /// <summary>
        /// Gets and sets the Print Definition's OriginY.
        /// </summary>
        double OriginY { get; set; }

        /// <summary>
        /// The remaining members fall into groups: element display toggles, form geometry, raster
        /// output, scale and size, view selection, level and reference overrides, and fence and
        /// polygon helpers.
        /// </summary>
        Bentley.Print.FileSpec PenTableFspec { get; set; }
        bool PrintBorder { get; set; }
        bool PrintBrokenAssociationSymbology { get; set; }
        /// <summary>
        /// Each Print... flag below is a separate bool with both getter and setter, so each can be
        /// switched on or off without affecting the others.
        /// </summary>
        bool PrintConstructions { get; set; }
        bool PrintCustomLineStyles { get; set; }
        bool PrintDimensions { get; set; }
        bool PrintDisplaySet { get; set; }
        bool PrintEnterDataFields { get; set; }
        bool PrintFastCells { get; set; }
        bool PrintFastCurves { get; set; }
        bool PrintFenceBoundary { get; set; }
        bool PrintFill { get; set; }
        bool PrintClipBack { get; set; }
        bool PrintClipFront { get; set; }
        bool PrintClipVolume { get; set; }
        bool PrintLevelSymbology { get; set; }
        bool PrintLineWeights { get; set; }
        bool PrintPatterns { get; set; }
        bool PrintPoints { get; set; }
        bool PrintRaster { get; set; }
        bool PrintRasterAsGrayscale { get; set; }
        bool PrintBinaryRasterAsIs { get; set; }
        bool PrintText { get; set; }
        bool PrintTextNodes { get; set; }
        bool PrintTags { get; set; }
        bool PrintTransparency { get; set; }
        IPrinterForm PrinterForm { get; set; }
        /// <summary>
        /// The three form geometry properties have no setters. Each returns a DPoint2d whose X and
        /// Y match the ...X and ...Y names in CadPrintDefinitionPropertyName.
        /// </summary>
        Bentley.Geometry.DPoint2d FormTotalSize { get;  }
        Bentley.Geometry.DPoint2d FormPrintableSize { get; }
        Bentley.Geometry.DPoint2d FormPrintableOffset { get; }
        double RasterDPI { get;  set; }
        double RasterQuality { get; set; }
        double RasterContrast { get; set; }
        double RasterBrightness { get; set; }
        /// <summary>
        /// Rescale is settable as a DPoint2d. Its X and Y correspond to the RescaleX and RescaleY
        /// property names.
        /// </summary>
        Bentley.Geometry.DPoint2d Rescale { get; set; }
        /// <summary>
        /// Rotation can be read together with IsPrintRotationOrthogonal and IsPrintRotation90or270
        /// above, which report whether the current rotation is orthogonal or a quarter turn.
        /// </summary>
        double Rotation { get; set; }
        /// <summary>
        /// ScaleMU and ScalePU have no setters. Through this interface they change only by
        /// SetScale, which takes both components at once, the same master-to-paper pair that
        /// PrintScale holds.
        /// </summary>
        double ScaleMU { get; }
        double ScalePU { get; }
        void SetScale(double scaleComponentMasterUnits, double scaleComponentPaperUnits);
        /// <summary>
        /// Size is read-only as a pair, while SizeX and SizeY below can each be set on their own.
        /// </summary>
        Bentley.Geometry.DPoint2d Size { get; }
        double SizeX { get; set; }
        double SizeY { get; set; }
        Units Units { get; set; }
        bool UseViewBackgroundColorForRender { get; set; }
        /// <summary>
        /// ViewIndex, ViewName and ViewGroupName are separate settable properties, and each matches
        /// a name in CadPrintDefinitionPropertyName.
        /// </summary>
        int ViewIndex { get; set; }
        string ViewName { get; set; }
        string ViewGroupName { get; set; }
        /// <summary>
        /// The override lists can be read and assigned as whole lists through these setters.
        /// </summary>
        System.Collections.Generic.IList<LevelOverrideInfo> LevelOverrides { get; set; }
        System.Collections.Generic.IList<ReferenceOverrideInfo> ReferenceOverrides { get; set; }
        /// <summary>
        /// Fence points are read and written as whole DPoint3d arrays, while the print polygon
        /// below is returned as 2D points.
        /// </summary>
        Bentley.Geometry.DPoint3d[] GetFencePoints();
        bool SetFencePoints(Bentley.Geometry.DPoint3d[] value);
        Bentley.Geometry.DPoint2d[] GetPrintPolygon();
        /// <summary>
        /// The DgnState queries return plain arrays. Names, model types and valid-view flags are
        /// fetched by separate calls.
        /// </summary>
        string[] GetDgnStateViewGroupNames();
        string[] GetDgnStateMasterModelNames();
        ModelType[] GetDgnStateMasterModelTypes();
        string[] GetDgnStateViewNames();
        bool[] GetDgnStateValidViewIndices();
        void Maximize();
        /// <summary>
        /// Both fence helpers return bool. The auto area form takes a full SettingsAutoArea,
        /// including its mode, search flags and filter lists.
        /// </summary>
        bool SetFenceFromFitRange(bool fitAll);
        bool SetFenceFromAutoArea(SettingsAutoArea settingsAutoArea);
    }
}
