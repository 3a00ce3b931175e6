using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Internal.MicroStation;
using Bentley.Print;

namespace Bentley.MicroStation.Print
{
    /// <summary>
    /// Provides properties that are relevant to setting up printing of a CAD print definition.
    /// </summary>

    public interface ICadPrintStyleSection : IPrintStyleSection
    {
        /// <summary>
        /// Indicates whether a value has been defined for the AutoArea property.
        /// </summary>
        bool IsAutoAreaDefined { get; set; }

        /// <summary>
        /// Determines how the area to be printed is defined when the area definition type is Auto.
        /// </summary>
        /// <remarks>
        ///     When TypeOfArea is Fence, this property is ignored.
        /// </remarks>
        SettingsAutoArea AutoArea { get; set; }

        /// <summary>
        /// Indicates whether a value has been defined for the ApplyColorModeToRaster property.
        /// </summary>
        bool IsApplyColorModeToRasterDefined { get; set; }

        /// <summary>
        /// Determines whether ColorMode is applied to raster attachments.
        /// </summary>
        /// <remarks>
        /// <para>ColorMode specifies whether printed plots are allowed to contain color.</para>
        /// <para>When the value of this property is <b>true</b>, enabling ColorMode turns raster attachments to gray-scale at pen generation and does not send color commands to the graphics port.</para>
        /// <para>When the value of this property is <b>false</b>, attached rasters support color output regardless of the whether ColorMode is enabled.</para>
        /// </remarks>
        bool ApplyColorModeToRaster { get; set; }

        /// <summary>
        /// Indicates whether a value has been defined for the AutoFenceAlignMode property.
        /// </summary>
        bool IsAutoFenceAlignModeDefined { get; set; }

        /// <summary>
        /// Determines settings for automatic rotation/orientation of the shape in the display buffer.
        /// </summary>
        /// <remarks>
        /// The shape is the area clipped out of the displayed design model using the relevant fence.
        /// </remarks>
        AutoAlignMode AutoFenceAlignMode { get; set; }

        /// <summary>
        /// Indicates whether a value has been defined for the BorderComment property.
        /// </summary>
        bool IsBorderCommentDefined { get; set; }

        /// <summary>
        /// Contains the text comment that is to be printed within the border.
        /// </summary>
        string BorderComment { get; set; }

        /// <summary>
        /// Indicates whether a value has been defined for the ColorMode property.
        /// </summary>
        bool IsColorModeDefined { get; set; }

        /// <summary>
        /// Determines whether printed plots are allowed to contain color.
        /// </summary>
        ColorMode ColorMode { get; set; }

        /// <summary>
        /// Indicates whether a value has been defined for the DesignAreaMode property.
        /// </summary>
        bool IsDesignAreaModeDefined { get; set; }

        /// <summary>
        /// Defines how the area of the design model/drawing to print and the print area are related.
        /// </summary>
        DesignAreaMode DesignAreaMode { get; set; }

        /// <summary>
        /// Indicates whether a value has been defined for the AutoCenter property.
        /// </summary>
        bool IsAutoCenterDefined { get; set; }

        /// <summary>
        /// Determines the shape of the area clipped and/or the location of the print area when SheetEarea is FitPage.
        /// </summary>
        /// <remarks>
        /// Specifies an axis of the print area to keep at the center of the print area.
        /// </remarks>
        bool AutoCenter { set; }

        /// <summary>
        /// Indicates whether a value has been defined for the MirrorAboutX property.
        /// </summary>
        bool IsMirrorAboutXDefined { get; set; }

        /// <summary>
        /// Determines whether mirroring about the X axis of the source view is applied to the printed result.
        /// </summary>
        bool MirrorAboutX { get; set; }

        /// <summary>
        /// Indicates whether a value has been defined for the MirrorAboutY property.
        /// </summary>
        bool IsMirrorAboutYDefined { get; set; }

        /// <summary>
        /// Determines whether mirroring about the Y axis of the source view is applied to the printed result.
        /// </summary>
        bool MirrorAboutY { get; set; }

        /// <summary>
        /// Indicates whether a value has been defined for the FencePoints property.
        /// </summary>
        bool IsFencePointsDefined { get; set; }

        /// <summary>
        /// Determines whether coordinates of fence points defined in this print style should be ignored and processed in view coordinates, if global origin of the design model is changed.
        /// </summary>
        bool IgnoreGlobalOriginForFencePoints { get; set; }

        /// <summary>
        /// Defines positions of the fence vertices with respect to coordinates.
        /// </summary>
        /// <remarks>
        /// Normally, a fence is created using fence mode from the Print Composition dialog box.
        /// You can associate your own fences to Custom style types.
        /// </remarks>
        IList<PointMuSuPu> FencePoints { get; }

        /// <summary>
        /// Informs the API that the list returned from FencePoints has been modified.
        /// </summary>
        /// <remarks>
        /// If you add or remove an element from the list, you <b>must</b> call this method to take note of the
        /// change prior to applying the print style.  Omitting this step will cause the print style to ignore
        /// the changes; it will have no effect on how it prints.
        /// 
        /// You <b>do not</b> need to call this method if you are only changing the value of an element
        /// in the FencePoints list.
        /// </remarks>
        void SetFencePointsModified();

        /// <summary>
        /// Indicates whether a value has been defined for the FullSheet property.
        /// </summary>
        bool IsFullSheetDefined { get; set; }

        /// <summary>
        /// Determines that the printable area is the size of a paper form.
        /// </summary>
        bool FullSheet { get; set; }

        /// <summary>
        /// Indicates whether a value has been defined for the Maximize property.
        /// </summary>
        bool IsMaximizeDefined { get; set; }

        /// <summary>
        /// Determines whether the size of the print area is to be set to the area of a Paper or Form, if the size of the print area is smaller than the area of a Paper or Form when the print is located just at the upper right corner of the Paper or Form.
        /// </summary>
        bool Maximize { set; }

        /// <summary>
        /// Indicates whether a value has been defined for the ModelNames property.
        /// </summary>
        bool IsModelNamesDefined { get; set; }

        /// <summary>
        /// Contains the names of the models to be printed.
        /// </summary>
        /// <remarks>This data is required by the Query type of print style only and applied only to 3D models.</remarks>
        IList<string> ModelNames { get; }

        /// <summary>
        /// Informs the API that the list returned from ModelNames has been modified.
        /// </summary>
        /// <remarks>
        /// If you add or remove an element from the list, you <b>must</b> call this method to take note of the
        /// change prior to applying the print style.  Omitting this step will cause the print style to ignore
        /// the changes; it will have no effect on how it prints.
        /// 
        /// You <b>do not</b> need to call this method if you are only changing the value of an element
        /// in the ModelNames list.
        /// </remarks>
        void SetModelNamesModified();

        /// <summary>
        /// Indicates whether a value has been defined for the Orientation property.
        /// </summary>
        bool IsOrientationDefined { get; set; }

        /// <summary>
        /// Determines the print orientation.
        /// </summary>
        Orientation Orientation { get; set; }

        /// <summary>
        /// Indicates whether a value has been defined for the OriginX property.
        /// </summary>
        bool IsOriginXDefined { get; set; }

        /// <summary>
        /// Specifies the X origin of the printed output.
        /// </summary>
        double OriginX { get; set; }

        /// <summary>
        /// Indicates whether a value has been defined for the OriginY property.
        /// </summary>
        bool IsOriginYDefined { get; set; }

        /// <summary>
        /// Specifies the Y origin of the printed output.
        /// </summary>
        double OriginY { get; set; }

        /// <summary>
        /// Indicates whether a value has been defined for the PrintTo3D property.
        /// </summary>
        bool IsPrintTo3DDefined { get; set; }

        /// <summary>
        /// Determines whether a 3D model is printed in three-dimensional format.
        /// </summary>
        /// <remarks>This data is required by the Query type of print style only.</remarks>
        bool PrintTo3D { get; set; }

        /// <summary>
        /// Indicates whether a value has been defined for the PaperSource property.
        /// </summary>
        bool IsPaperSourceDefined { get; set; }

        /// <summary>
        /// Specifies the paper source.
        /// </summary>
        /// <remarks>
        /// If the printer driver does not support this feature, a warning message appears when this style type is imported.
        /// This setting does not transfer to any. prncfg files that use it.
        /// </remarks>
        string PaperSource { get; set; }

        /// <summary>
        /// Indicates whether a value has been defined for the NoPenTable property.
        /// </summary>
        bool IsNoPenTableDefined { get; set; }

        /// <summary>
        /// Determines whether you need to use a pen table.
        /// </summary>
        bool NoPenTable { get; set; }

        /// <summary>
        /// Indicates whether a value has been defined for the PenTableFilePath property.
        /// </summary>
        bool IsPenTableFilePathDefined { get; set; }

        /// <summary>
        /// Specifies the full path of the pentable (i.e. plot table) file that you need to use when NoPenTable is FALSE.
        /// </summary>
        /// <remarks>
        /// For Width, this file is a Bentley printer pentable file (.pltTbl).
        /// If this file is in the system printer format, this setting is invalid, so you need to choose the file set to be NoPenTable.
        ///
        /// For Weight, the file must be an MS_SYSTEMPRINTER format pentable file.
        /// </remarks>
        string PenTableFilePath { get; set; }

        /// <summary>
        /// Indicates whether a value has been defined for the NoDesignScript property.
        /// </summary>
        bool IsNoDesignScriptDefined { get; set; }

        /// <summary>
        /// Determines whether you need to use a pentable script file.
        /// </summary>
        bool NoDesignScript { get; set; }

        /// <summary>
        /// Indicates whether a value has been defined for the DesignScriptFilePath property.
        /// </summary>
        bool IsDesignScriptFilePathDefined { get; set; }

        /// <summary>
        /// Specifies the full path of the script you need to use when NoDesignScript is FALSE.
        /// </summary>
        string DesignScriptFilePath { get; set; }

        /// <summary>
        /// Each Print switch from here on has its own defined flag, as the documented properties
        /// above do. The flag records whether the section supplies a value at all. A switch that is
        /// false with its flag set is therefore a different state from one whose flag is false.
        /// </summary>
        bool IsPrintBorderDefined { get; set; }
        bool PrintBorder { get; set; }

        bool IsPrintBrokenAssociationSymbologyDefined { get; set; }
        bool PrintBrokenAssociationSymbology { get; set; }

        bool IsPrintConstructionsDefined { get; set; }
        bool PrintConstructions { get; set; }

        bool IsPrintCustomLineStylesDefined { get; set; }
        bool PrintCustomLineStyles { get; set; }

        bool IsPrintDimensionsDefined { get; set; }
        bool PrintDimensions { get; set; }

        bool IsPrintDisplaySetDefined { get; set; }
        bool PrintDisplaySet { get; set; }

        bool IsPrintEnterDataFieldsDefined { get; set; }
        bool PrintEnterDataFields { get; set; }

        bool IsPrintFastCellsDefined { get; set; }
        bool PrintFastCells { get; set; }

        bool IsPrintFastCurvesDefined { get; set; }
        bool PrintFastCurves { get; set; }

        bool IsPrintFenceBoundaryDefined { get; set; }
        bool PrintFenceBoundary { get; set; }

        bool IsPrintFillDefined { get; set; }
        bool PrintFill { get; set; }

        bool IsPrintClipBackDefined { get; set; }
        bool PrintClipBack { get; set; }

        bool IsPrintClipFrontDefined { get; set; }
        bool PrintClipFront { get; set; }

        bool IsPrintClipVolumeDefined { get; set; }
        bool PrintClipVolume { get; set; }

        bool IsPrintLevelSymbologyDefined { get; set; }
        bool PrintLevelSymbology { get; set; }

        bool IsPrintLineWeightsDefined { get; set; }
        bool PrintLineWeights { get; set; }

        bool IsPrintPatternsDefined { get; set; }
        bool PrintPatterns { get; set; }

        bool IsPrintPointsDefined { get; set; }
        bool PrintPoints { get; set; }

        bool IsPrintRasterDefined { get; set; }
        bool PrintRaster { get; set; }

        bool IsPrintRasterAsGrayscaleDefined { get; set; }
        bool PrintRasterAsGrayscale { get; set; }

        bool IsPrintBinaryRasterAsIsDefined { get; set; }
        bool PrintBinaryRasterAsIs { get; set; }

        bool IsPrintTextDefined { get; set; }
        bool PrintText { get; set; }

        bool IsPrintTextNodesDefined { get; set; }
        bool PrintTextNodes { get; set; }

        bool IsPrintTagsDefined { get; set; }
        bool PrintTags { get; set; }

        bool IsPrintTransparencyDefined { get; set; }
        bool PrintTransparency { get; set; }

        /// <summary>
        /// Indicates whether a value has been defined for the PrinterForm property.
        /// </summary>
        bool IsPrinterFormDefined { get; set; }

        /// <summary>
        /// Specifies the name of a form at the printer.
        /// </summary>
        /// <remarks>
        /// This setting is unique for the ms_sysprinter file format. It does not transfer to any .prncfg files that use it.
        /// </remarks>
        string PrinterForm { get; set; }

        /// <summary>
        /// RasterDPI, RasterQuality, RasterContrast and RasterBrightness are plain doubles. The
        /// type sets no range on them, and each has its own defined flag.
        /// </summary>
        bool IsRasterDPIDefined { get; set; }
        double RasterDPI { get; set; }

        bool IsRasterQualityDefined { get; set; }
        double RasterQuality { get; set; }

        bool IsRasterContrastDefined { get; set; }
        double RasterContrast { get; set; }

        bool IsRasterBrightnessDefined { get; set; }
        double RasterBrightness { get; set; }

        bool IsRasterizedDefined { get; set; }
        bool Rasterized { get; set; }

        /// <summary>
        /// Rescale holds both axes in one DPoint2d, and RescaleX and RescaleY below expose single
        /// axes. Each of the three has its own defined flag, so the flag to set is the one
        /// belonging to the property written.
        /// </summary>
        bool IsRescaleDefined { get; set; }
        DPoint2d Rescale { get; set; }

        bool IsRescaleXDefined { get; set; }
        double RescaleX { get; set; }

        bool IsRescaleYDefined { get; set; }
        double RescaleY { get; set; }

        bool IsRotationDefined { get; set; }
        double Rotation { get; set; }

        bool IsScaleDefined { get; set; }
        PrintScale Scale { get; set; }

        bool IsSizeXDefined { get; set; }
        double SizeX { get; set; }

        bool IsSizeYDefined { get; set; }
        double SizeY { get; set; }

        bool IsPercentMaxSizeDefined { get; set; }
        double PercentMaxSize { get; set; }

        bool IsSourceFilePathDefined { get; set; }
        string SourceFilePath { get; set; }

        bool IsUnitsDefined { get; set; }
        Units Units { get; set; }

        bool IsUseViewBackgroundColorForRenderDefined { get; set; }
        bool UseViewBackgroundColorForRender { get; set; }

        bool IsUpdateNameDefined { get; set; }
        /// <summary>
        /// This property is write-only, so the value cannot be read back through this interface;
        /// IsUpdateNameDefined is the only readable trace of it. IPrintDefinition.UpdateName() is
        /// the method with the same name.
        /// </summary>
        bool UpdateName { set; }

        bool IsUpdateFromSourceDefined { get; set; }
        /// <summary>
        /// This property is write-only like UpdateName, and IsUpdateFromSourceDefined is the only
        /// part that can be read. IPrintDefinition.UpdateFromSource takes an
        /// UpdateFromSourceParams, while this setter takes only a bool.
        /// </summary>
        bool UpdateFromSource { set; }

        /// <summary>
        /// This flag has no value property of its own in this interface. ViewNumber, ViewName and
        /// ViewGroupName below each carry a separate defined flag, so setting one of them does not
        /// by itself set this flag.
        /// </summary>
        bool IsViewDefined { get; set; }

        bool IsViewNumberDefined { get; set; }
        int ViewNumber { get; set; }

        bool IsViewNameDefined { get; set; }
        string ViewName { get; set; }

        bool IsViewGroupNameDefined { get; set; }
        string ViewGroupName { get; set; }

        /// <summary>
        /// NoUserWorkspace and UserWorkspace carry separate defined flags, so either can be defined
        /// without the other. IPrintDefinition.UserWorkspace is documented to override any alias
        /// defined locally in the source file.
        /// </summary>
        bool IsNoUserWorkspaceDefined { get; set; }
        bool NoUserWorkspace { get; set; }

        bool IsUserWorkspaceDefined { get; set; }
        string UserWorkspace { get; set; }

        /// <summary>
        /// These pair the same way as NoUserWorkspace and UserWorkspace, with two independent
        /// defined flags. IPrintDefinition.ProjectWorkspace is documented to take precedence over
        /// local aliases in the source file.
        /// </summary>
        bool IsNoProjectWorkspaceDefined { get; set; }
        bool NoProjectWorkspace { get; set; }

        bool IsProjectWorkspaceDefined { get; set; }
        string ProjectWorkspace { get; set; }

        /// <summary>
        /// Indicates whether a value has been defined for the CustomProperties property.
        /// </summary>
        bool IsCustomPropertiesDefined { get; set; }

        /// <summary>
        /// Informs the API that the list returned from CustomProperties has been modified.
        /// </summary>
        /// <remarks>
        /// If you add or remove an element from the list, you <b>must</b> call this method to take note of the
        /// change prior to applying the print style.  Omitting this step will cause the print style to ignore
        /// the changes; it will have no effect on how it prints.
        /// 
        /// You <b>do not</b> need to call this method if you are only changing the value of an element
        /// in the CustomProperties list.
        /// </remarks>
        void SetCustomPropertiesModified();

        /// <summary>
        /// Contains the list of custom variable properties associated with this description.
        /// </summary>
        IList<SettingsCustomProperty> CustomProperties { get; }

        /// <summary>
        /// Indicates whether a value has been defined for the PrintDefsCreationFromModelMode property.
        /// </summary>
        bool IsPrintDefsCreationFromModelModeDefined { get; set; }

        /// <summary>
        /// Determines what type of models should be used to create print definitions from the source models.
        /// </summary>
        PrintDefsCreationFromModelMode PrintDefsCreationFromModelMode { get; set; }

        /// <summary>
        /// NoLevelOverrides and the LevelOverrides list below each have a defined flag. Setting the
        /// flag does not add or remove list entries.
        /// </summary>
        bool IsNoLevelOverridesDefined { get; set; }
        bool NoLevelOverrides { get; set; }

        /// <summary>
        /// This flag concerns the LevelOverrides list. Adding or removing list entries still
        /// requires SetLevelOverridesModified, whatever this flag holds.
        /// </summary>
        bool IsLevelOverridesDefined { get; set; }

        /// <summary>
        /// Contains details about level overrides.
        /// The level overrides have precedence over style assigned in the print definition.
        /// </summary>
        IList<LevelOverrideInfo> LevelOverrides { get; }

        /// <summary>
        /// Informs the API that the list returned from LevelOverrides has been modified.
        /// </summary>
        /// <remarks>
        /// If you add or remove an element from the list, you <b>must</b> call this method to take note of the
        /// change prior to applying the print style.  Omitting this step will cause the print style to ignore
        /// the changes; it will have no effect on how it prints.
        /// 
        /// You <b>do not</b> need to call this method if you are only changing the value of an element
        /// in the LevelOverrides list.
        /// </remarks>
        void SetLevelOverridesModified();

        /// <summary>
        /// NoReferenceOverrides and the ReferenceOverrides list below each have a defined flag,
        /// following the same pattern as the level override pair above.
        /// </summary>
        bool IsNoReferenceOverridesDefined { get; set; }
        bool NoReferenceOverrides { get; set; }

        /// <summary>
        /// This flag concerns the ReferenceOverrides list. Adding or removing entries still needs
        /// SetReferenceOverridesModified before the style is applied.
        /// </summary>
        bool IsReferenceOverridesDefined { get; set; }

        /// <summary>
        /// Contains details about style assigned to reference attachments.
        /// </summary>
        IList<ReferenceOverrideInfo> ReferenceOverrides { get; }

        /// <summary>
        /// Informs the API that the list returned from ReferenceOverrides has been modified.
        /// </summary>
        /// <remarks>
        /// If you add or remove an element from the list, you <b>must</b> call this method to take note of the
        /// change prior to applying the print style.  Omitting this step will cause the print style to ignore
        /// the changes; it will have no effect on how it prints.
        /// 
        /// You <b>do not</b> need to call this method if you are only changing the value of an element
        /// in the ReferenceOverrides list.
        /// </remarks>
        void SetReferenceOverridesModified();

    }   //  ICadPrintStyleSection

    /// <summary>
    /// Contains static methods and properties that primarily support the application data file (*.inf or .xrf) environment variable and file search process. Also supports several other print file operations.
    /// </summary>
    public interface IFileManager
    {
        /// <summary>
        /// Both SearchForHfs overloads point here through seealso as the related build step.
        /// Success is returned as a bool.
        /// </summary>
        bool BuildAndCreateHfs(FileSpec fileSpec);

        ///-------------------------------------------------------------------
        /// <summary>
        /// Searches directories in a particular order using DGNDir to locate an .hfs file.
        /// 
        /// "hfs" stands for "Highly Fragmented Spec".  It refers to a file specification
        /// containing any of 7 possible components (such as drive letter, folder/directory name, file extension)
        /// </summary>
        ///-------------------------------------------------------------------
        /// <seealso cref="BuildAndCreateHfs"/>
        /// <param name="fileSpec">IN/OUT input name and found file location</param>
        ///-------------------------------------------------------------------
        bool SearchForHfs(FileSpec fileSpec);

        ///-------------------------------------------------------------------
        /// <summary>
        /// Searches directories in a particular order using searchPath to locate an .hfs file.
        /// 'hfs' stands for 'Highly Fragmented Spec'.  It refers to a file specification
        /// containing any of 7 possible components (such as drive letter, folder/directory name, file extension)
        /// </summary>
        ///-------------------------------------------------------------------
        /// <seealso cref="BuildAndCreateHfs"/>
        /// <param name="fileSpec">IN/OUT input name and found file location</param>
        /// <param name="searchPath">IN search path</param>
        ///-------------------------------------------------------------------
        bool SearchForHfs(FileSpec fileSpec, string searchPath);

        ///-------------------------------------------------------------------
        /// <summary>
        /// Finds a file in a folder or any of the subfolders of the folder.
        /// </summary>
        ///-------------------------------------------------------------------
        /// <param name="fileSpec">The file specification of the target file. The file spec minus the folder specification must be valid. If found, the fileSpec contains the full file name.</param>
        /// <param name="parentFolder">The file specification of the target folder.</param>
        /// <returns>true if file found, false if not.</returns>
        ///-------------------------------------------------------------------
        bool FindFile(FileSpec fileSpec, FolderSpec parentFolder);

        ///-------------------------------------------------------------------
        /// <summary>
        /// Finds a file's parent folder.
        /// </summary>
        ///-------------------------------------------------------------------
        /// <param name="fileSpec">The file spec of the target file. If found, the folder spec contains the file's parent folder.</param>
        /// <param name="parentFolder">The folder spec of the target folder.</param>
        /// <returns>true if file found, false if not.</returns>
        /// <remarks>Not implemented.</remarks>
        ///-------------------------------------------------------------------
        bool FindFileParentFolder(FileSpec fileSpec, FolderSpec parentFolder);

        ///-------------------------------------------------------------------
        /// <summary>
        /// Determines whether a folder specification is valid.
        /// </summary>
        ///-------------------------------------------------------------------
        /// <param name="folderSpec">A folder specification.</param>
        /// <returns>true if the folder specification is valid, false if not.</returns>
        /// <remarks>Valid specifications are non-null, non-empty, and contain no wildcard characters.</remarks>
        ///-------------------------------------------------------------------
        bool IsValidFolderSpecification(FolderSpec folderSpec);

        ///-------------------------------------------------------------------
        /// <summary>
        /// Determines whether a folder specification is valid.
        /// </summary>
        ///-------------------------------------------------------------------
        /// <param name="folderSpecUfs">A folder specification.</param>
        /// <returns>true if the folder specification is valid, false if not.</returns>
        /// <remarks>Valid specifications are non-null, non-empty, contain no wild characters.</remarks>
        ///-------------------------------------------------------------------
        bool IsValidFolderSpecification(string folderSpecUfs);

        ///-------------------------------------------------------------------
        /// <summary>
        /// Determines whether a file specification is valid.
        /// </summary>
        ///-------------------------------------------------------------------
        /// <param name="fileSpec">A file specification.</param>
        /// <returns>true if the file specification is valid, false if not.</returns>
        /// <remarks>Valid specifications are non-null, non-empty, and contain no wildcard characters.</remarks>
        ///-------------------------------------------------------------------
        bool IsValidFileSpecification(FileSpec fileSpec);

        ///-------------------------------------------------------------------
        /// <summary>
        /// Determines whether a file specification is valid.
        /// </summary>
        ///-------------------------------------------------------------------
        /// <param name="fileSpecUfs">A file specification.</param>
        /// <returns>true if the file specification is valid, false if not.</returns>
        /// <remarks>Valid specifications are non-null, non-empty, and contain no wildcard characters.</remarks>
        ///-------------------------------------------------------------------
        bool IsValidFileSpecification(string fileSpecUfs);

        ///-------------------------------------------------------------------
        /// <summary>
        /// Retrieves and opens a document if it already exists in a folder. Otherwise, creates the document.
        /// </summary>
        /// <remarks>
        /// The document's name must have a drive specification, folder name, and file name. 
        /// 
        /// Not implemented.
        /// </remarks>
        ///-------------------------------------------------------------------
        /// <param name="msFolder">The folder in which to search for the document.</param>
        /// <param name="fileSpec">Target document's file specification.</param>
        /// <returns></returns>
        MSDocument FindCreateDMSDocument(MSFolder msFolder, FileSpec fileSpec);

        ///-------------------------------------------------------------------
        /// <summary>
        /// Retrieves and opens a document if it already exists in a folder. Otherwise, creates the document.
        /// The boundary offset for your project is then included, and MDL is initialized.
        /// </summary>
        ///-------------------------------------------------------------------
        /// <param name="fileSpec">Target document's specification.</param>
        /// <returns></returns>
        MSDocument FindCreateDMSDocument(FileSpec fileSpec);

        ///-------------------------------------------------------------------
        /// <summary>
        /// Creates a MicroStation document.
        /// </summary>
        /// <remarks>
        ///<para> 
        /// If an MSDocument with this fileSpec is already opened in MicroStation,
        /// then that document is returned.
        /// Otherwise, MDL creates a new file according to the specified parameters.
        ///</para>
        ///<para>
        /// If fileSpecUfs contains wildcards, at most one file that matches the wildcards will be opened.
        /// </para>
        ///<para>
        /// If fileSpecUfs is not fully-qualified then, the file name in the tentative file name
        /// section's environment variable (envVar) or environment variable section default tentative
        /// file name is used.
        /// This name is appended to the first element of the fetchList from dgnlib.cfg,
        /// the DoNotCreateIfNotFound flag is masked out of fileAccessOptions
        /// and a search is performed, creating the file if it does not now exist.
        /// Once this process has succeeded (perhaps because an extant file was found or
        /// a new file was created), the file name is stored in the
        /// environment variable (envVar) or envVar section default tentative file name.
        ///</para>
        ///<para>
        /// If envVar or environment variable section does not have a tentative file name section
        /// (e.g. if MS_FBOUNDARY or MS_FQPR are null) then defDGNFileId is  used to find the
        /// tentative name or to set the tentative name in the file configuration area
        /// for the new file.  If fileSpecUfs is not a fully-qualified name and
        /// the tentative file name is not specified in any of the afore-mentioned ways,
        /// then the string passed in default defaultFileName is used.
        ///</para>
        ///<para>
        /// The filespec is looked for or created in the named folder.  If that string is null or empty,
        /// DefFolderMap is insepcted to try to infer the folder from other folders coupled to this one
        /// in the map.  If the name, whether looked-for or inferred, is not null or empty then the
        /// file name will not be prefixed with the folder specification taken from dgnlib.cfg.
        ///</para>
        ///<para>
        /// When creating new print files, the function examines the specified fileAccessOptions parameter
        /// and compares it to the operational environment.  Also examined are any settings from the
        /// MS_PRINTFILECONFIG environment variable.  If either of these has the STATIONERY flag specified
        /// the function will attach special stationery files to the newly-specified document.
        /// </para>
        /// <para>
        /// example of MSDocument stationery file for an HFA file (each file is optional):
        /// STATDGNRASTERPRINTON document is a raster print only file containing repeating stationery items
        /// STATDGNRASTERPRINTSHEET document is a raster-only file containing fixed-on-sheet items
        /// STATDGNNONRASTERPRINTON document is a non-raster print file containing repeating stationery items
        /// STATDGNNONRASTERPRINTSHEET document is an non-raster file containing fixed-on-sheet items
        /// STATDGNRASTERPRINTAREA document is a raster file containing repeating stationary items
        /// STATDGNNONRASTERPRINTAREAON document is a non-raster file containing repeating stationary items.
        /// </para>
        ///<para>
        /// The boolean masklist is used to attach one or more from this list; if a flag has a zero value
        /// in the list, the document will not be attached.  If boolean masklist is false then the addins
        /// are attached if the document is active or if the new document replaces the old active document
        /// (i.e. Print All Sheets).
        ///<para>
        /// Printing of foreign formats (i.e. PDF, C4, ASCII) is always done within MicroStation, not a
        /// worker MicroStation, hence the stationery document attachment is disabled for foreign formats.
        /// </para>
        /// <para>
        /// These documents should be layered into the document attach rules so they are attached after
        /// RDL. If the rules file is not loaded at the time a print document is created, they are
        /// attached later upon a call to checkout.
        /// </para>
        /// </remarks>
        ///-------------------------------------------------------------------
        /// <param name="fileSpec">IN Document spec (full or partial name).</param>
        /// <param name="folder">IN Folder in which to place the document, if file spec is not specific enough.</param>
        /// <param name="envVar">Environment variable for obtaining tentative file name, if fileSpec is not specific enough.</param>
        /// <param name="defFileId">Falls back to this DGN file type (ID specified in the paper-settings file section) for file name.</param>
        /// <param name="defaultFileName">The file name matching the DGN file type ID (defFileId).<para>if the variable or DGN file type ID are unavailable.</para></param>
        /// <param name="createOptions">Applies a rule to create the document, if it needs creating or does not already exist.</param>
        /// <param name="fileAccessOptions">Specifies the status the document should have after it is  created or otherwise opened.  Invalid options (e.g. to open a create document) are masked.</param>
        ///-------------------------------------------------------------------
        MSDocument CreateDMSDocument(FileSpec fileSpec, MSFolder folder, string envVar, int defFileId, string defaultFileName, MSDocumentCreateOptions createOptions, MSDocumentFetchMode fileAccessOptions);

        ///-------------------------------------------------------------------
        /// <summary>
        /// Revises given UFS with fetchList, creates associated MSDocument and does PrepareDocumentToCheckout.
        /// </summary>
        /// <remarks>
        /// Checks out file into fileSpec's parent folder.
        /// Relies on: parentFolder to be set to Null Folder (via GetNullFolder)
        /// if there is no defined parent, and on filename, extension members in fileSpec.
        /// If checkout succeeds, fileSpec is modified if necessary to reflect actual checkedout location.
        /// If checkout fails, and fileSpec is not fully-qualified, it is searched for using fetchlist.
        /// </remarks>
        ///-------------------------------------------------------------------
        /// <param name="filenameUfs">IN document file name, for diagnostics.</param>
        /// <param name="fileSpec">IN/OUT file data to create/return folder and filename.<para>On exit, fileSpec may be modified to include parent folder if it has changed through search.</para></param>
        ///-------------------------------------------------------------------
        MSDocument CheckoutDMSDocument(string filenameUfs, FileSpec fileSpec);

        /// <summary>
        /// This works on an MSDocumentList of the kind that CheckInDocumentList below consumes.
        /// </summary>
        void AddFileSpecToDocumentList(MSDocumentList documentList, FileSpec fileSpec);

        ///-------------------------------------------------------------------
        /// <summary>
        /// Checks the print definition document in from a document list.
        /// </summary>
        /// <remarks>
        /// Only .hfa documents may be checked in. File access options are default and are specified in the
        /// <see cref="MSDocumentPutOptions"/> parameters.  For PrintAll, the document must be saved using FileSave to keep it active during the print or preview job.
        /// </remarks>
        ///-------------------------------------------------------------------
        /// <param name="documentList">List of documents to put..</param>
        /// <param name="documentPutOptions">Additional information for file access.</param>
        ///-------------------------------------------------------------------
        void CheckInDocumentList(MSDocumentList documentList, MSDocumentPutOptions documentPutOptions);

    }   //  IFileManager

    /// <summary>
    /// IPrintSet derives from this interface, so a print set exposes Items and the move methods
    /// like any folder.
    /// </summary>
    public interface IFolder : IPrintSetItem
    {
        /// <summary>
        /// Contains all of the items (print definitions and folders) in this object.
        /// </summary>
        IPrintSetItems Items { get; }

        /// <summary>
        /// The recurseFolders flag matches the one on GetPrintDefinitionList, so a count and a list
        /// can be taken over the same scope.
        /// </summary>
        int GetPrintDefinitionCount(bool recurseFolders);
        /// <summary>
        /// This takes a seedList and returns a list. Use the returned list rather than relying on
        /// the seed being filled in place.
        /// </summary>
        IList<IPrintDefinition> GetPrintDefinitionList(IList<IPrintDefinition> seedList, bool recurseFolders);
        /// <summary>
        /// Both indices are positions in Items. IPrintSetItems.Replace is the member described as
        /// doing moves while keeping other uses of the item intact.
        /// </summary>
        void MoveWithinFolder(int sourceIndex, int destinationInsertIndex);
        /// <summary>
        /// destinationInsertIndex is a position in this folder's Items, and item is the entry being
        /// taken from sourceFolder.
        /// </summary>
        void MoveFromFolder(IFolder sourceFolder, int destinationInsertIndex, IPrintSetItem item);
    }

    public interface IFoundationPreferences
    {
        // UI state
        bool EnablePreserveScale { get; set; }
        bool IsEnablePreserveScaleCfgVarDefined { get; }

        bool EnableAutoRotate { get; set; }
        bool IsEnableAutoRotateCfgVarDefined { get; }

        bool EnableAutoOrientation { get; set; }
        bool IsEnableAutoOrientationCfgVarDefined { get; }

        bool EnableScaleClipping { get; set; }
        bool IsEnableScaleClippingCfgVarDefined { get; }

        bool MaximizeOnNewPrintArea { get; set; }
        bool IsMaximizeOnNewPrintAreaCfgVarDefined { get; }

        bool FormScalePriority { get; set; }
        bool IsFormScalePriorityCfgVarDefined { get; }

        bool SetLayoutFromSheet { get; set; }
        bool IsSetLayoutFromSheetCfgVarDefined { get; }

        bool SetPlotStyleTableFromSheet { get; set; }
        bool IsSetPlotStyleTableFromSheetCfgVarDefined { get; }

        bool SetPrintStyleFromSheet { get; set; }
        bool IsSetPrintStyleFromSheetCfgVarDefined { get; }

        bool EnableVariableDefinitionMode { get; set; }
        bool IsEnableVariableDefinitionModeCfgVarDefined { get; }

        /// <summary>
        /// This is an int, whereas ICadPrintStyleSection exposes the same-named setting as the
        /// PrintDefsCreationFromModelMode enum, whose members run 0 to 4. Moving a value between
        /// the two needs a cast. The int type accepts any value, including ones that match no enum
        /// member.
        /// </summary>
        int PrintDefsCreationFromModelMode { get; set; }
        bool IsPrintDefsCreationFromModelModeCfgVarDefined { get; }

        void ResetFromConfigVars();
        void Save();
    }   //  IFoundationPreferences

    /// <summary>
    /// Provides properties that are relevant to printer driver configuration.
    /// </summary>

    public interface IGlobalPrintStyleSection : IPrintStyleSection
    {
        /// <summary>
        /// Indicates whether a value has been defined for the PrncfgFilePath property.
        /// </summary>
        bool IsPrncfgFilePathDefined { get; set; }

        /// <summary>
        /// The driver configuration file name of the printer driver.
        /// </summary>
        string PrncfgFilePath { get; set; }

        /// <summary>
        /// Indicates whether a value has been defined for the PrinterName property.
        /// </summary>
        bool IsPrinterNameDefined { get; set; }

        /// <summary>
        /// The System Printer name of the printer device.
        /// </summary>
        string PrinterName { get; set; }

    }   //  IGlobalPrintStyleSection

    /// <summary>
    /// A print definition is also an IPrintSetItem, so Name, Key, CustomProperties and the access
    /// string methods apply to it as well.
    /// </summary>
    public interface IPrintDefinition : IPrintSetItem
    {
        /// <summary>
        /// Indicates what type of print definition this object is.
        /// </summary>
        PrintDefinitionType PrintDefinitionType { get; }

        /// <summary>
        /// The full path of the source file used to create the print definition.
        /// </summary>
        FileSpec SourceFspec { get; set; }

        /// <summary>
        /// Gets or sets the name of the user workspace alias (if any) used to resolve the SourceFspec.
        /// If set, the indicated alias will be used exclusively in resolving the alias expression
        /// in the source file and will override any locally-defined alias in the source file.
        /// </summary>
        string UserWorkspace { get; set; }

        /// <summary>
        /// Gets or sets the name of the project workspace alias (if any) used to resolve the SourceFspec.
        /// If set, the indicated alias will be used exclusively in resolving the alias expression
        /// in the source file and will override any locally-defined alias in the source file.
        /// </summary>
        string ProjectWorkspace { get; set; }

        /// <summary>
        /// Returns a search path that is the combination of user and project workspace aliases overridden by the item's workspaces.
        /// </summary>
        string GetSourceFileSearchPath();

        /// <summary>
        /// Determines whether SourceFspec appears to be a .dgn file.
        /// </summary>
        /// <remarks>
        /// This function simply checks the filename extension: .dgn or .dgnlib.
        /// For databases that have claimed other filename extensions, this function is not
        /// as accurate.
        /// </remarks>
        bool IsValidSourceFile(FileSpec sourceFspec);

        /// <summary>
        /// Applies a print style to this object.
        /// </summary>
        /// <remarks>
        /// The steps in this action are:
        /// <list>
        /// <item>All settings are cleared in this object.  Call <see cref="IPrintSetItem.SetCustomPropertiesModified"/> if you manipulate any custom properties prior to applying a print style.</item>
        /// <item>The PSTYLE_GLOBALSETTINGS section is located if it exists and its settings are applied to this object.</item>
        /// <item>Then any applicable print style section (depending on the type of print definition) is located and its settings applied to this object.</item>
        /// </list>
        /// </remarks>
        /// <param name="printStyle">The print style whose settings are to be applied to this object.</param>
        bool ApplyPrintStyle(IPrintStyle printStyle);

        /// <summary>
        /// Updates the Name property with the source file's style name and description.
        /// </summary>
        void UpdateName();

        /// <summary>
        /// Obtains source file, source view name, and source view number from a Document object,
        /// a Session Settings or DGNFILE-type library file, or a view group name.
        /// </summary>
        void UpdateFromSource(UpdateFromSourceParams updateParams);

        /// <summary>
        /// Equivalent to GetOutputFspec(project.Printer, project.OutputDirectory).
        /// </summary>
        string GetOutputFileName();

        /// <summary>
        /// Constructs the full path of the output file for this print definition.
        /// </summary>
        /// <remarks>
        /// <para>For PrintAll, spooling mode outputs to a temp file which is then deleted after the print job is done.
        /// A client can obtain an output file name to use for diagnostic purposes from a spooling mode print definition.</para>
        /// 
        /// <para>This algorithm is complex enough and involves the printer into which this method will output that it is implemented here.
        /// Clients should call this method, rather than attempt to construct output file names themselves.<para>
        /// 
        /// <para>This method calls substitution by the Print Composer Name Assembler (<see cref="OutputFileNameExpression"/>).</para>
        /// 
        /// <para>If outputDirectory string is not null and is not empty, then the output file name is constructed
        /// from the basename returned from the name assembler, the filename extension from printer.DefaultExtension
        /// (which in turn came from the prncfg), the connector character of "_" (underscore), and the bounds names
        /// from the associated project.</para>
        /// 
        /// <para>Otherwise, the output file name is constructed from the basename and extension from the original
        /// source file, together with the filename extension (which may include a version number).</para>
        /// 
        /// <para>Also, collateNumber is used, if the name format calls for it.</para>
        /// </remarks>
        /// <param name="printer">The printer object that defines, among other things, the desired output filename extension.</param>
        /// <param name="outputInSourceDirectory">If true, ignore outputDirectory and get the directory from the source file information.</param>
        /// <param name="outputDirectory">The user-specified output directory that, if set, forces the output file to a particular directory.</param>
        FileSpec GetOutputFspec(IPrinter printer, bool outputInSourceDirectory, string outputDirectory);

        /// <summary>
        /// Performs a string replacement of all FileSpecs contained in the object, if the FileSpec drive matches a string.
        /// </summary>
        int ReplaceStringInAllFspecs(string oldValue, string newValue);

        /// <summary>
        /// Updates all FileSpecs contained in the object where the [FileSpec].drive is [Alias]:.
        /// </summary>
        int ReplaceFspecDrivesWithUnc();

        /// <summary>
        /// Closes any open PTDocument.
        /// </summary>
        void Close();

        /// <summary>
        /// Searches directories in a particular order using current working directory, MicroStation .CFG file,
        /// then the Application Data File Search Path (as defined by MS_DGNLIBLIST),
        /// and then the user-defined alias drive designation (...) for the source drawing. Attempts to locate
        /// the drawing's absolute location if it is not found at the specified site and builds a search path that
        /// is passed to the designated search function.
        /// </summary>
        /// <returns>True if file is found; otherwise, false.</returns>
        bool FindSourceHfs(FileSpec sourceFspec);

        /// <summary>
        /// This takes a plain string, whereas FindSourceHfs takes a FileSpec. The FindSourceHfs
        /// documentation covers its search order; this signature lists none.
        /// </summary>
        bool SourceFileExists(string ufs);
    }

    /// <summary>
    /// One factory exists per PrintDefinitionType. IPrintSet.PrintDefinitionFactories lists the
    /// registered ones.
    /// </summary>
    public interface IPrintDefinitionFactory
    {
        PrintDefinitionType PrintDefinitionType { get; }

        /// <summary>
        /// The print set is passed in as well as the source spec, so the answer can depend on the
        /// set as well as the file.
        /// </summary>
        bool CanCreateFromSourceFspec(IPrintSet printSet, FileSpec sourceFspec);
    }

    /// <summary>
    /// This is the entry point for creating printers, print sets, print styles and style managers.
    /// </summary>
    public interface IPrintManager
    {
        /// <summary>
        /// This returns an IPrinter that is not yet initialized. Call InitializeFromPrncfgFile or
        /// InitializeFromPrncfgType before use, or use CreateAndInitializeDefaultPrinter.
        /// </summary>
        IPrinter CreatePrinter();

        IPrintSet CreatePrintSet();

        /// <summary>
        /// This returns the preference object whose values can be reset from configuration
        /// variables and saved.
        /// </summary>
        IFoundationPreferences GetFoundationPreferences();

        ///-------------------------------------------------------------------
        /// <summary>
        /// Returns a IPrinter object for the preferred print config file for the current install.
        /// </summary>
        /// <remarks>
        ///<para> 
        /// If preferredPrncfgFspec is non-null, use it to make the printer.
        /// If preferredPrncfgFspec is null, check the PSTYLE_GLOBALSETTINGS section in
        /// the first dgn file in the session's user configuration manager's print definition file
        /// search list (as defined search precedence %psetFilePath%), if that
        /// print definition file exists and the section is present.
        ///</para>
        ///<para>
        /// If after the fourth attempt (the system printer driver),
        /// a printer does not exist, present a Select File dialog to allow the user to select
        /// a Prncfg file.
        ///</para>
        ///<para>Order of preference for the configuration file is:</para>
        ///<para>1. Last-used prncfg file (config variable MS_LASTPRNCFG)</para>
        ///<para>2. prncfg file specified in PSTYLE_GLOBALSETTINGS section of the session's default print definition file (config variable MS_PSETME), if any</para>
        ///<para>3. Bentley pltcfg (or prncfg) file in ms_def</para>
        ///<para>4. Default (first) printer available to its driver</para>
        /// </remarks>
        ///-------------------------------------------------------------------
        /// <param name="preferredPrncfgFspec">Preferred prncfg file spec</param>
        /// <param name="selectFileDelegate">Delegate to call in the event a file cannot be located automatically</param>
        /// <param name="appData">Caller defined application specific data</param>
        /// <returns></returns>
        ///-------------------------------------------------------------------
        IPrinter CreateAndInitializeDefaultPrinter(FileSpec preferredPrncfgFspec, SelectFileDelegate selectFileDelegate, object appData);

        /// <summary>
        /// IPrintStyleManager also has a CreatePrintStyle, so there are two creation points for an
        /// empty IPrintStyle.
        /// </summary>
        IPrintStyle CreatePrintStyle();

        /// <summary>
        /// The overload below takes a dgnlibVar, and this one takes none.
        /// </summary>
        IPrintStyleManager CreatePrintStyleManager();

        ///-------------------------------------------------------------------
        /// <summary>
        /// For a fileSpec pointing to a pltcfg file, this function checks configuration variables
        /// and the paper settings file for a locator to the specified file.
        /// </summary>
        /// <remarks>
        ///<para> 
        /// Special font files used by Print Composer can be found using their file extensions, folder 
        /// names, and file names. Print Composer looks for the files in the following order: 
        ///</para>
        /// <para>
        /// 1. For a *.pltcfg file: Checks extended alias :plotters
        ///</para>
        /// <para>
        /// 2. For a *.lcp file: Checks extended alias :fontlocks
        ///</para>
        /// <para>
        /// 3. For a *.lvw file: Checks extended alias :lineviews 
        ///</para>
        ///<para>
        /// 4. For any other file, including *.bmp file: Checks current working directory 
        ///</para>
        ///<para>
        /// 5. For any other file: Checks folder specified in 'MSDIR' 
        ///</para>
        ///<para>
        /// 6. For any other file: Checks folder specified in 'MS_DEF' in the Configuration files section of the Design File Settings dialog.
        /// </para>
        ///<para>
        /// If the file specification has a drive and directory, the directory part is checked for existence.
        /// If the directory doesn't exist, just the file name is used to inspect the above locations.
        /// If no file found, the same steps are performed with the drive only.  After that, the pre-existing state
        /// of fileSpec is restored and no searching done.
        ///</para>
        /// <para>
        /// If the fileSpec parameter points to something other than a pltcfg file, all of the steps of
        /// <see cref="IFileManager.FindFile(FileSpec, FolderSpec)"/> are followed to "find" the appropriate file specification.
        /// </para>
        /// </remarks>
        ///-------------------------------------------------------------------
        /// <param name="prncfgLfs">A file specification.
        /// <para>If the file specification has a drive and directory, the directory part is checked for existence. 
        ///     If the directory doesn’t exist, just the file name is used. </para>
        /// <para>If no file is found, the same steps are performed with the drive only. </para>
        /// <para>After that, the pre-existing state of fileSpec is restored and no searching is done.</para>></param>
        /// <returns>A corrected file specification, potentially the same as the input file specification, if valid.
        ///     Otherwise an empty string.</returns>
        ///-------------------------------------------------------------------
        FileSpec FindPrinterConfigurationFile(FileSpec prncfgLfs);

        /// <summary>
        /// These checks take a FileSpec and return bool. A system printer pltcfg is checked
        /// separately from a general one.
        /// </summary>
        bool IsPltcfgFile(FileSpec fileHfs);
        bool IsSystemPrinterPltcfgFile(FileSpec fileHfs);

        /// <summary>
        /// This check distinguishes print set files from the batch job files that
        /// ReadBatchPrintJobFile reads.
        /// </summary>
        bool IsPsetFile(FileSpec fileHfs);
        bool IsJobFile(FileSpec fileHfs);

        /// <summary>
        /// Each of these returns a single directory string, not the full search list.
        /// </summary>
        string GetMsPltcfgPathFirstDir();
        string GetMsPrintDefPathFirstDir();
        string GetMsPentableFirstDir();
        string GetMsDesignScriptPathFirstDir();
        string GetMsDefFirstDir();
        /// <summary>
        /// This reads from the active DGN only, so its result depends on which file is active when
        /// it is called.
        /// </summary>
        IList<string> GetLevelFilterNamesFromActiveDgn();
        /// <summary>
        /// This overload takes the name of a dgnlib variable. The parameterless overload above does
        /// not.
        /// </summary>
        IPrintStyleManager CreatePrintStyleManager(string dgnlibVar);
    }

    /// <summary>
    /// Defines a named collection of print definitions.
    /// </summary>
    public interface IPrintSet : IFolder, IPrintSetItem
    {
        /// <summary>
        /// These four events let a client observe or steer a print set operation.
        /// OnSelectPltcfgFile uses SelectFileDelegate, the same delegate type that
        /// CreateAndInitializeDefaultPrinter calls when it cannot locate a configuration file.
        /// </summary>
        event UserMessageDelegate OnUserMessage;
        /// <summary>
        /// The delegate returns true to add the definition to the set and false to skip it. For
        /// Query definitions the object passed may be a DummyCadPrintDefinition.
        /// </summary>
        event PreInitializePrintDefinitionDelegate OnPreInitializePrintDefinition;
        /// <summary>
        /// This event reports progress through the OperationStatus passed to
        /// OperationStatusDelegate.
        /// </summary>
        event OperationStatusDelegate OnStatus;
        event SelectFileDelegate OnSelectPltcfgFile;

        /// <summary>
        /// According to the OperationCancelledDelegate remarks, when this is false, resume and
        /// cancel messages go to that default delegate instead of OnUserMessage.
        /// </summary>
        bool EnableUserMessageEvent { get; set; }

        /// <summary>
        /// The CreateDMSDocument remarks say foreign formats such as PDF are always printed within
        /// MicroStation, not a worker, so this setting does not move those jobs to a worker.
        /// </summary>
        bool UseWorkerMicroStation { get; set; }

        /// <summary>
        /// This is read-only and describes the engine options a worker needs when
        /// UseWorkerMicroStation is true.
        /// </summary>
        MicroStationEngineOptions WorkerMicroStationRequiredOptions { get; }

        /// <summary>
        /// This takes an IPrinter, and IsInitialized below reports the outcome. Check it before
        /// reading or writing set files.
        /// </summary>
        bool InitializeFromPrinter(IPrinter printer);
        /// <summary>
        /// This returns false rather than throwing on failure, and the same holds for the other
        /// file methods here.
        /// </summary>
        bool ReadPrintSetFile(FileSpec psetFspec);
        bool ReadBatchPrintJobFile(FileSpec jobFspec);
        /// <summary>
        /// The incremental flag chooses between an incremental write and a full one. The same
        /// FileSpec type is used for reading and writing.
        /// </summary>
        bool WritePrintSetFile(FileSpec psetFspec, bool incremental);

        bool IsInitialized { get; }

        /// <summary>
        /// OutputFileNameExpression drives the name assembler that IPrintDefinition.GetOutputFspec
        /// calls, so changing it changes every output file name derived from this set.
        /// </summary>
        OutputFileNameExpression OutputFileNameExpression { get; set; }
        PrintDefNameExpression PrintDefNameExpression { get; set; }

        /// <summary>
        /// The Printer supplies DefaultExtension, which GetOutputFspec uses when building output
        /// names.
        /// </summary>
        IPrinter Printer { get; set; }

        /// <summary>
        /// Builds one or more print definitions for the given source design file.
        /// </summary>
        IPrintDefinition[] CreatePrintDefinitions(FileSpec sourceFspec, IPrintStyle printStyle);

        /// <summary>
        /// List of definitions read from a design file containing QueryPrintDefinition types.
        /// </summary>
        IList<IPrintDefinition> CreateCadDefinitionsFromQueryDefinition(IQueryPrintDefinition queryDefinition, IList<IPrintStyle> printStyles);

        /// <summary>
        /// Returns a new PrintDefinition of the type appropriate to the source spec, applies the source
        /// file specification to Sourcespec, selects Name or ModelName from inspecting settings (Name overrides ModelName) if specified,
        /// or defaults to the filespec's basename, or "\"SheetName\"" if the source is a DGN broken association sheet,
        /// applies the style as well. It also sets the "Sequence" custom property to its place in the folder so sorting can retain the current order.
        /// </summary>
        IPrintDefinition CreatePrintDefinition(IPrintDefinition sourcePrintDefinition);

        /// <summary>
        /// Returns a new folder of name folderName.
        /// </summary>
        IFolder CreateFolder(string folderName);

        /// <summary>
        /// Searches the print definition items in the searchFolder and its child folders for definitions whose
        /// standalone or full name matches the searchPattern (which may contain wildcards).
        /// Returns a list of definitions with names as specified.
        /// </summary>
        Dictionary<string, IPrintDefinition> FindPrintDefinitionsByName(IFolder searchFolder, string searchPattern, bool useFullName, string fullNameSeparator);

        /// <summary>
        /// Publishing is controlled entirely by PublishingParams, and the method reports success as
        /// a bool.
        /// </summary>
        bool Publish(PublishingParams publishingParams);

        /// <summary>
        /// Evaluates Print and JobInfo cells to create the output from a print definition.
        /// </summary>
        bool Preview(PreviewGraphicsDelegate previewGraphicsDelegate, IPrintDefinition printDefinition, DPoint2d scaleRatio, DPoint2d offset, int timeoutSec, FileSpec printSetFspec);

        /// <summary>
        /// This takes no arguments and returns nothing, so it gives no indication of whether an
        /// operation was running.
        /// </summary>
        void Cancel();

        /// <summary>
        /// DefaultPrintStyle is a separate property from the print style passed to ApplyPrintStyle
        /// below. Setting it does not apply it.
        /// </summary>
        IPrintStyle DefaultPrintStyle { get; set; }

        /// <summary>
        /// This returns void, unlike IPrintDefinition.ApplyPrintStyle, which returns bool.
        /// Per-definition success is not reported here.
        /// </summary>
        void ApplyPrintStyle(IPrintStyle printStyle);

        /// <summary>
        /// This is the file manager used for the HFS search and document checkout and checkin
        /// operations described on IFileManager.
        /// </summary>
        IFileManager FileManager { get; }

        /// <summary>
        /// Each factory declares one PrintDefinitionType and answers CanCreateFromSourceFspec for a
        /// given set and source file.
        /// </summary>
        IPrintDefinitionFactory[] PrintDefinitionFactories { get; }

        /// <summary>
        /// This is meaningful together with UseWorkerMicroStation. TerminateWorkerMicroStation
        /// below ends that worker.
        /// </summary>
        FileSpec GetCurrentWorkerDesignFile();

        void TerminateWorkerMicroStation();

        /// <summary>
        /// Clear and Close are separate calls. Close is also declared on IPrintDefinition, where it
        /// closes any open PTDocument.
        /// </summary>
        void Clear();
        void Close();

    }   //  IPrintSet

    /// <summary>
    /// This is the common base of folders, print definitions and the print set itself, because
    /// IPrintSet derives from IFolder, which derives from this. ParentFolder and PrintSet link an
    /// item back to its place in the tree.
    /// </summary>
    public interface IPrintSetItem
    {
        string Name { get; set; }
        /// <summary>
        /// The key is read-only here. Copy(false) carries the key over, so two items with the same
        /// Key can then exist in one set. Copy(true) gives the copy its own key.
        /// </summary>
        Guid Key { get; }
        PrintSetItemType ItemType { get; }
        /// <summary>
        /// IsModified is settable, so callers can reset it after saving. Nothing in the signature
        /// ties it to WritePrintSetFile.
        /// </summary>
        bool IsModified { get; set; }
        /// <summary>
        /// This is read-only here. Items change folders through IFolder.MoveFromFolder, not by
        /// assigning this property.
        /// </summary>
        IFolder ParentFolder { get; }
        IPrintSet PrintSet { get; }

        /// <summary>
        /// Provides a list of custom print settings associated with a specific
        /// print definition item.
        /// </summary>
        /// <example>
        /// The following example shows how to change the value of a custom
        /// print setting.
        /// 
        /// <code>
        /// // Retrieve the specified Custom Print Setting of printDefinition.
        /// printDefinition.CustomProperties["p1"] = "v1111";
        /// </code>
        /// 
        /// The following example shows how to add a custom print setting to a 
        /// list of properities.
        /// 
        /// <code>
        /// // Add a new custom print setting to the CustomPropertySequence list.
        /// printStyle.CustomPropertySequence.Add("p_patterns", "X=.125");
        /// printDefinition.CustomProperties["p_patterns"] = "X=.25";
        /// 
        /// // Call this method to notify the API that you have changed the applicable custom properties.
        /// printDefinition.SetCustomPropertiesModified();
        /// </code>
        /// </example>
        /// <remarks>
        /// If a custom print setting value is defined in either the print detail
        /// information or print style information it is included as a CAD print
        /// definition and print style property.
        /// 
        /// You must call the <see cref="IPrintSetItem.SetCustomPropertiesModified"/> method when you modify
        /// any custom properties. Do not call the method if you didn't modify any custom properties.
        /// </remarks>
        IDictionary<string, string> CustomProperties { get; }

        /// <summary>
        /// Informs the API that the collection of custom properties for this 
        /// item have been changed.
        /// </summary>
        void SetCustomPropertiesModified();

        ///-------------------------------------------------------------------
        /// <summary>
        /// Returns a path-like string, beginning at the root of the print set, and ending at the owner print definition.
        /// </summary>
        /// <remarks>
        ///<para> 
        /// The separator string is used to indicate the levels in the folder hierarchy.
        ///</para>
        ///<para>
        /// For example: GetFullName("::") might return a string like: ptPrintset::Parking Lot Level::Parking Lot
        ///</para>
        /// </remarks>
        ///-------------------------------------------------------------------
        /// <param name="separator">may not be a single or double-quote.
        /// This parameter is required.</param>
        /// <returns>path-like string (e.g., "Parking Lot Level::Parking Lot")</returns>
        ///-------------------------------------------------------------------
        string GetFullName(string separator);

        /// <summary>
        /// Gets the value of the property named by an access string.
        /// </summary>
        /// <param name="accessString"></param>
        /// <returns></returns>
        object GetPropertyValue(string accessString);

        ///-------------------------------------------------------------------
        /// <summary>
        /// Called by various automated processes to set the single or multi-instance property in accordance with an access string.
        /// </summary>
        /// <remarks>
        ///<para> 
        /// The access string contains the dot-separated terms constituting the property name (e.g. PrintDefinition.SourceFspec.Drive).
        ///</para>
        /// </remarks>
        ///-------------------------------------------------------------------
        /// <param name="accessString">May not be null or empty.</param>
        /// <param name="propertyValue">Value to be stored.</param>
        /// <returns>false if the specified property is not found by the method, otherwise true.</returns>
        ///-------------------------------------------------------------------
        bool SetPropertyValue(string accessString, object propertyValue);

        ///-------------------------------------------------------------------
        /// <summary>
        /// Returns the number of elements in an array property.
        /// </summary>
        /// <remarks>
        /// Not implemented.
        /// </remarks>
        /// <param name="accessString">The name of the property that has a collection type.</param>
        int ArrayPropertyCount(string accessString);

        ///-------------------------------------------------------------------
        /// <summary>
        /// Returns true if size of property array is fixed.
        /// </summary>
        /// <remarks>
        /// Not implemented.
        /// </remarks>
        ///-------------------------------------------------------------------
        int ArrayPropertyIsFixedSize(string accessString);

        ///-------------------------------------------------------------------
        /// <summary>
        /// Removes an element from an array property.
        /// </summary>
        /// <remarks>
        /// Not implemented.
        /// </remarks>
        ///-------------------------------------------------------------------
        /// <param name="accessString">The access string that specifies the name of the array you want to modify.</param>
        /// <param name="arrayIndex">The position of an element in the array.</param>
        bool ArrayPropertyRemoveAt(string accessString, int arrayIndex);

        ///-------------------------------------------------------------------
        /// <summary>
        /// Removes all of the elements from the array property.
        /// </summary>
        /// <remarks>
        /// Not implemented.
        /// </remarks>
        ///-------------------------------------------------------------------
        /// <param name="accessString">The access string that specifies the name of the array you want to clear out.</param>
        bool ArrayPropertyClear(string accessString);

        /// <summary>
        /// Raising this event can be switched off with EnablePropertyChangedEvent, in the same way
        /// EnableUserMessageEvent controls OnUserMessage on the print set.
        /// </summary>
        event PropertyValueChangedDelegate OnPropertyValueChanged;
        bool EnablePropertyChangedEvent { get; set; }

        /// <summary>
        /// List of all files associated with a print definition item.
        /// </summary>
        IDictionary<string, FileSpec> AssociatedFileSpecs { get; }

        ///-------------------------------------------------------------------
        /// <summary>
        /// Makes a duplicate print definition
        /// </summary>
        /// <remarks>
        /// Not implemented.
        /// </remarks>
        /// <param name="generateUniqueKey">If true a unique ID is placed in the copy. Otherwise, the key ID is carried over.</param>
        ///-------------------------------------------------------------------
        IPrintSetItem Copy(bool generateUniqueKey);
    }

    /// <summary>
    /// A collection of IPrintSetItem type objects
    /// </summary>
    public interface IPrintSetItems : IList<IPrintSetItem>
    {
        ///-------------------------------------------------------------------
        /// <summary>
        /// Adds the elements of the specified collection to the end of the Items.
        /// </summary>
        /// <remarks>
        /// The collection whose elements should be added to the end of the Items. The collection itself cannot be null, but it can contain elements that are null, if type T is a reference type.
        /// </remarks>
        ///-------------------------------------------------------------------
        void AddRange(IEnumerable<IPrintSetItem> collection);

        ///-------------------------------------------------------------------
        /// <summary>
        /// Inserts the elements of a collection into the Items at the specified index.
        /// </summary>
        /// <remarks>
        /// <para>The zero-based index at which the new elements should be inserted.</para>
        /// <para>The collection whose elements should be inserted into the Items. The collection itself cannot be null, but it can contain elements that are null, if type T is a reference type.</para>
        /// </remarks>
        ///-------------------------------------------------------------------
        void InsertRange(int index, IEnumerable<IPrintSetItem> collection);

        ///-------------------------------------------------------------------
        /// <summary>
        /// Removes oldItem from one position in the items and then inserts it in another.
        /// Differs from removing and adding in that any other uses of the old item remain intact.
        /// This method is used by the Move Up, Move Down, (and eventually Move Between Folders) commands.
        /// </summary>
        ///-------------------------------------------------------------------
        void Replace(IPrintSetItem oldItem, IPrintSetItem newItem);

        ///-------------------------------------------------------------------
        /// <summary>
        /// Reverses the order of the elements in the Items.
        /// </summary>
        /// <remarks>
        /// Not Implemented.
        /// </remarks>
        ///-------------------------------------------------------------------
        void Reverse();

        ///-------------------------------------------------------------------
        /// <summary>
        /// Reverses the order of the elements in the specified range.
        /// </summary>
        /// <remarks>
        /// Not Implemented.
        /// </remarks>
        ///-------------------------------------------------------------------
        void Reverse(int index, int count);

        ///-------------------------------------------------------------------
        /// <summary>
        /// Sorts the elements in the Items using the specified comparer.
        /// </summary>
        /// <remarks>
        /// Not Implemented.
        /// </remarks>
        ///-------------------------------------------------------------------
        void Sort(IComparer<IPrintSetItem> comparer);

    }   //  IPrintSetItems

    /// <summary>
    /// A description of various options and attributes that can be applied to some or all elements of
    /// a printer configuration or print definition file.
    /// Some are named sections that associate a Print Settings (Intent) dialog box with the file.
    /// A named section is a look-up table (array of "key value" pairs) that is implemented as a single block in the file,
    /// and identified by key-string in the print detail settings file.
    /// </summary>
    public interface IPrintStyle : ICloneable
    {
        /// <summary>
        /// IsEmpty is read-only. Use Clear or ClearData to empty a style.
        /// </summary>
        bool IsEmpty { get; }

        /// <summary>
        /// The source spec is settable independently of InitializeFromFile, which takes its own
        /// FileSpec.
        /// </summary>
        FileSpec SourceFspec { get; set; }

        /// <summary>
        /// Identifies what type of print style this instance has.
        /// </summary>
        PrintStyleType Type { get; set; }

        /// <summary>
        /// Identifies the catalog name of the style. Separate name and description portions (separater comma).
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// This flag is settable on the style itself. Nothing in the signature prevents more than
        /// one style from having it set.
        /// </summary>
        bool IsDefaultStyle { get; set; }

        /// <summary>
        /// This count reflects AddSection and RemoveSection and should match SectionTypes.Count.
        /// </summary>
        int NumSections { get; }

        /// <summary>
        /// MergeList is exposed as an ICollection, so it has no index-based access. Its elements
        /// are PrintStyleName values.
        /// </summary>
        ICollection<PrintStyleName> MergeList { get; }
        ICollection<PrintStyleSectionType> SectionTypes { get; }

        /// <summary>
        /// Initializes the object from an input file.
        /// </summary>
        bool InitializeFromFile(FileSpec sourceFspec);

        /// <summary>
        /// Writes the object to an output file.
        /// </summary>
        bool WriteToFile(FileSpec destinationFspec);

        /// <summary>
        /// Initializes the object from an XML string.
        /// </summary>
        bool InitializeFromXml(string xml);

        /// <summary>
        /// Serializes the object to an XML string.
        /// </summary>
        string WriteToXml();

        /// <summary>
        /// AddSection, RemoveSection, SectionExists and GetSection are all keyed by
        /// PrintStyleSectionType. Call SectionExists first to tell a missing section apart from one
        /// being added.
        /// </summary>
        IPrintStyleSection AddSection(PrintStyleSectionType sectionType);
        bool RemoveSection(PrintStyleSectionType sectionType);
        bool SectionExists(PrintStyleSectionType sectionType);
        IPrintStyleSection GetSection(PrintStyleSectionType sectionType);

        ///-------------------------------------------------------------------
        /// <summary>
        /// Merges new data into our contents.
        /// </summary>
        /// <remarks>
        /// Only sections to be merged need to be present in inputPrintStyle.
        /// </remarks>
        ///-------------------------------------------------------------------
        /// <param name="inputPrintStyle">The print style to be merged with this one.</param>
        ///-------------------------------------------------------------------
        bool Merge(IPrintStyle inputPrintStyle);

        /// <summary>
        /// Clear and ClearData are separate operations. For sections, ClearData is the one
        /// documented to keep the name, the type and the report item callback.
        /// </summary>
        bool Clear();
        bool ClearData();

        /// <summary>
        /// These are items the style did not process, returned as strings.
        /// </summary>
        IList<string> UnprocessedItems { get; }

    }   //  IPrintStyle

    /// <summary>
    /// Wraps the Bentley MicroStation Core Settings Manager.
    /// Provides methods and properties to query, import, export, add and delete print settings.
    /// </summary>
    public interface IPrintStyleManager
    {
        /// <summary>
        /// The two flags select the active DGN file, the DGN libraries, or both as the sources for
        /// names and styles.
        /// </summary>
        IList<PrintStyleName> GetPrintStyleNames(bool fromActiveDgnFile, bool fromDgnLibraries);
        IList<IPrintStyle> GetPrintStyles(bool fromActiveDgnFile, bool fromDgnLibraries);
        IPrintStyle GetPrintStyleByName(PrintStyleName printStyleName);

        /// <summary>
        /// Read-only state is reported per style and per name. Check it before calling Save, Update
        /// or Delete.
        /// </summary>
        bool IsPrintStyleReadOnly(IPrintStyle printStyle);
        bool IsPrintStyleNameReadOnly(PrintStyleName printStyleName);

        /// <summary>
        /// Saving and deleting act on the active DGN file.
        /// </summary>
        bool SavePrintStyleInActiveDgnFile(IPrintStyle printStyle);
        bool DeletePrintStyleFromActiveDgnFile(IPrintStyle printStyle);
        bool UpdatePrintStyle(IPrintStyle printStyle);
        /// <summary>
        /// Reloading uses the same source flags as GetPrintStyleNames and GetPrintStyles.
        /// </summary>
        bool ReloadPrintStyles(bool fromActiveDgnFile, bool fromDgnLibraries);
        IPrintStyle CreatePrintStyle();
        /// <summary>
        /// Import and export take a FileSpec, unlike IPrintStyle.InitializeFromXml, which works on
        /// a string.
        /// </summary>
        IPrintStyle ImportPrintStyle(FileSpec filespec);
        bool ExportPrintStyle(IPrintStyle printStyle, FileSpec filespec);

        void Close();
    }

    /// <summary>
    /// Base class for objects representing sections of a print style.
    /// A print style comprises the options and attributes that are applied to a print definition when the
    /// print style is applied to it.
    /// </summary>
    public interface IPrintStyleSection
    {
        /// <summary>
        /// IsEmpty is read-only. Clear and ClearData are the ways to empty a section.
        /// </summary>
        bool IsEmpty { get; }
        PrintStyleSectionType Type { get; }
        string Name { get; }
        /// <summary>
        /// This property is typed as IPrintStyle.
        /// </summary>
        IPrintStyle Settings { get; }

        /// <summary>
        /// Merges new data into our section contents.
        /// </summary>
        /// <remarks>
        /// This function is used to merge partial (and overridden) sections into a single (final) section
        /// used to update a print definition.
        /// The settingsSectionType must be present in inputSettingsSection.
        /// </remarks>
        bool Merge(IPrintStyleSection inputSettingsSection);

        /// <summary>
        /// ClearData below is the variant documented to keep the name, the type and the report item
        /// callback.
        /// </summary>
        bool Clear();

        /// <summary>
        /// Discards the data, leaving the name and type, and report item callback intact.
        /// </summary>
        /// <returns></returns>
        bool ClearData();

        /// <summary>
        /// These are section entries that were not processed, returned as strings.
        /// </summary>
        IList<string> UnprocessedItems { get; }

    }   //  IPrintStyleSection

    /// <summary>
    /// Provides access to certain printer driver capabilities.
    /// </summary>
    /// <remarks>
    /// Designed to be dynamically loaded and unloaded by the client application, so does not hold
    /// any of the physical printer driver library DLLs.
    /// </remarks>
    public interface IPrinter : ICloneable
    {
        /// <summary>
        /// Initializes the Printer from a .pltcfg or .prncfg file, and then loads the printer driver.
        /// </summary>
        /// <param name="prncfgFspec">
        /// Full path of a .pltcfg or .prncfg file, potentially including UNC server.
        /// </param>
        /// <returns>
        /// True if initialization is successful, otherwise false.
        /// </returns>
        bool InitializeFromPrncfgFile(FileSpec prncfgFspec);


        /// <summary>
        /// Initializes the Printer from a printer configuration type, and then loads the printer driver.
        /// </summary>
        /// <param name="prncfgType">Printer configuration type defined by Bentley.MicroStation.Print.PrinterDriverConfigurationType.</param>
        /// <returns>
        /// True if initialization is successful, otherwise false.
        /// </returns>
        bool InitializeFromPrncfgType(PrinterDriverConfigurationType prncfgType);

        /// <summary>
        /// Increments the current number of references of this object instance.
        /// </summary>
        /// <returns>
        /// The new value of the current number of references.
        /// </returns>
        int AddRef();

        /// <summary>
        /// Decrements the current number of references of this object instance.
        /// When the count reaches zero, the object is freed from memory.
        /// </summary>
        /// <returns>
        /// The new value of the current number of references.
        /// </returns>
        int Release();

        /// <summary>
        /// Per the documentation of the two Initialize methods, this reports whether a
        /// configuration file or type was loaded successfully.
        /// </summary>
        bool IsInitialized { get; }

        /// <summary>
        /// PrncfgFspec and PrncfgType are read-only. They change only through the two Initialize
        /// methods.
        /// </summary>
        FileSpec PrncfgFspec { get; }
        PrinterDriverConfigurationType PrncfgType { get; }
        PrinterDriver Driver { get; }
        string DriverLongName { get; }
        string DefaultOutputFile { get; set; }
        /// <summary>
        /// This value is read-only. GetOutputFspec takes the output file extension from it.
        /// </summary>
        string DefaultExtension { get; }
        /// <summary>
        /// Destination is settable, unlike Driver and DefaultExtension, which come from the
        /// configuration.
        /// </summary>
        Destination Destination { get; set; }

        /// <summary>
        /// determines if the AutoIncrementDefaultExtension dialog item is checked
        /// </summary>
        /// <returns>
        /// true if the AutoIncrementDefaultExtension dialog item is checked, otherwise false
        /// </returns>
        bool IsAutoIncrementDefaultExtension { get; }

        /// <summary>
        /// This flag is settable here. The IsAutoIncrementDefaultExtension flag above it is
        /// get-only.
        /// </summary>
        bool IsAutoOpenPrintFile { get; set; }

        /// <summary>
        /// Determines how to send print output to the printer driver.
        /// </summary>
        DriverOutputMode DriverOutputMode { get; }

        /// <summary>
        /// MaxCopies is read-only. SystemPrinterCopies is the settable copy count for system
        /// printers.
        /// </summary>
        int MaxCopies { get; }
        /// <summary>
        /// This is a read-only name, kept separate from the settable PrintStyle object further
        /// down.
        /// </summary>
        string PrintStyleName { get; }

        /// <summary>
        /// These are the forms that FindFormByName and FindFormByNameSizeMatch search.
        /// IPrinterForm.Name is documented as unique per device.
        /// </summary>
        ICollection<IPrinterForm> Forms { get; }

        /// <summary>
        /// Rounds a given paper size to the next available form size, depending on the rounding method being used.
        /// </summary>
        ///-------------------------------------------------------------------
        /// <param name="inputSize">Printable size.</param>
        /// <param name="inputSizeUnits">Working units of the printable size.</param>
        /// <param name="roundingUnits">Working units for rounding (if different from the printable size).</param>
        ///-------------------------------------------------------------------
        DPoint2d RoundPaperSize(DPoint2d inputSize, Units inputSizeUnits, Units roundingUnits);

        ///-------------------------------------------------------------------
        /// <summary>
        /// Locates a form in the list of available forms, by name.
        /// </summary>
        ///-------------------------------------------------------------------
        /// <seealso cref="FindFormByNameSizeMatch(IPrinterForm, Units)"/>
        /// <param name="searchFormName">The name of the form to find.</param>
        ///-------------------------------------------------------------------
        IPrinterForm FindFormByName(string searchFormName);

        ///-------------------------------------------------------------------
        /// <summary>
        /// Locates a form in the list of available forms, just by name or by name + dimension.
        /// </summary>
        ///-------------------------------------------------------------------
        /// <seealso cref="FindFormByName(string)"/>
        ///-------------------------------------------------------------------
        /// <param name="requestForm">The form to search for.</param>
        /// <param name="requestUnits">The units of the form to search for.</param>
        ///-------------------------------------------------------------------
        IPrinterForm FindFormByNameSizeMatch(IPrinterForm requestForm, Units requestUnits);

        /// <summary>
        /// According to the ICadPrintStyleSection.PaperSource remarks, when the driver does not
        /// support paper sources, importing a style that sets one gives a warning.
        /// </summary>
        ICollection<string> PaperSources { get; }

        /// <summary>
        /// SupportsCopies, SupportsOrigin and SupportsPrintTo3D are annotated as not applying to
        /// system printers, so check this flag before relying on them.
        /// </summary>
        bool IsSystemPrinter { get; }

        /// <summary>
        /// <para>For a system printer, returns non-zero true if the device supports color output, zero otherwise.</para>
        /// <para>For a native printer, returns non-zero true if device supports color output, zero otherwise.</para>
        /// <para>For an Imagesetter, returns 1 if the Imagesetter is capable of color output, 0 otherwise.</para>
        /// <para>For a Tektonix phaser, returns 1 if the phaser can support a 4th overlay, 0 otherwise.</para>
        /// </summary>
        bool SupportsColor { get; }          // System printer const PA_PSF_COLOR

        /// <summary>
        /// Returns true if device driver supports copies.
        /// </summary>
        bool SupportsCopies { get; }          // Not System prinyter

        /// <summary>
        /// Returns true if device driver supports orientation.
        /// </summary>
        bool SupportsOrientation { get; }          // System printer ddPORTRAIT, DEVNIT ALWAYS FALSE

        /// <summary>
        /// Returns true if device driver supports origin.
        /// </summary>
        bool SupportsOrigin { get; }          // Not System Printer, DEVINIT ALWAYS FALSE

        /// <summary>
        /// Returns true if it's a 3D printer device
        /// </summary>
        bool SupportsPrintTo3D { get; }          // Not System Printer, DEVIN ALWAYS FALSE
        /// <summary>
        /// This applies to system printers. The PrinterForm remarks on the CAD section describe a
        /// setting specific to the system printer format as well.
        /// </summary>
        string SystemPrinterName { get; set; }

        /// <summary>
        /// This is a settable copy count that is separate from MaxCopies.
        /// </summary>
        int SystemPrinterCopies { get; set; }
        /// <summary>
        /// These return byte arrays that the byte-array overload of SetDeviceInfo accepts back.
        /// </summary>
        byte[] GetDevmode();
        byte[] GetDevnames();
        /// <summary>
        /// There are three ways to supply the same device information: raw byte arrays, IntPtr
        /// handles, or another IPrinter as the source. Each returns a bool for success.
        /// </summary>
        bool SetDeviceInfo(byte[] devmode, byte[] devnames);
        bool SetDeviceInfo(IntPtr hDevmode, IntPtr hDevnames);
        bool SetDeviceInfo(IPrinter sourcePrinter);

        ///-------------------------------------------------------------------
        /// <summary>
        /// Converts value from working units fromUnits to working units toUnits.
        /// </summary>
        /// <remarks>
        /// Please note that converting from units type inches to units type feet will result in a
        /// much smaller value being returned from this function.  This is because there are twelve
        /// inches in a foot and they are considered units of relative size.
        /// </remarks>
        ///-------------------------------------------------------------------
        /// <param name="value">The quantity to be converted.<para>No calculation is done on value;
        /// it is simply multiplied by a ratio of the conversion factors of the two unit types supplied.</para></param>
        /// <param name="fromUnits">UMasterUnits -- the working units type of value.</param>
        /// <param name="toUnits">UMasterUnits --  the working units type to convert value to. For example, feet or millimeters.</param>
        /// <returns>A double representing the given quantity converted to the requested units.</returns>
        ///-------------------------------------------------------------------
        double ConvertUnits(double value, Units fromUnits, Units toUnits);
        /// <summary>
        /// This is the settable style object. PrintStyleName above is a separate, read-only string.
        /// </summary>
        IPrintStyle PrintStyle { get; set; }

    }   //  IPrinter

    /// <summary>
    /// Provides methods for printer form (i.e. paper) properties.
    /// </summary>
    public interface IPrinterForm
    {
        /// <summary>
        /// ActualName is stored separately from Name, and only Name is documented as unique per
        /// device.
        /// </summary>
        string ActualName { get; set; }

        /// <summary>
        /// Method used in resolving the automatic rotation requests for swapping width and height.
        /// </summary>
        OrthoRotation AutoRotateDirection { get; set; }

        /// <summary>
        /// This is the common default for the UpdatePrintDefinition API. It should stay there.
        /// </summary>
        double DefaultFormScale { get; set; }

        /// <summary>
        /// Can be either linear scale factor, or real world area.
        /// </summary>
        double LineStyleScale { get; set; }

        /// <summary>
        /// May be linear scale factor or real-world area.
        /// </summary>
        double LineWeightScale { get; set; }

        /// <summary>
        /// Name of this form. Must be unique for all forms for a device.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Index into the global table of paper sizes (object of PaperSizes class).
        /// </summary>
        int PaperSizeNumber { get; set; }

        /// <summary>
        /// Units that this form's size is expressed in.
        /// </summary>
        Units Units { get; set; }

        /// <summary>
        /// Returns the total size of a form.
        /// </summary>
        /// <remarks>
        /// TotalSize for this printer definition form.
        /// </remarks>
        DPoint2d GetTotalSize(Units units);

        /// <summary>
        /// Sets the total size of a form.
        /// </summary>
        /// <remarks>
        ///<para>
        /// Set location and dimension of the paper defined by PrinterDefinitionForm.
        ///</para> 
        /// </remarks>
        void SetTotalSize(DPoint2d totalSize, Units units);

        /// <summary>
        /// Gets the size of the printable area.
        /// </summary>
        DPoint2d GetPrintableSize(Units units);

        /// <summary>
        /// Sets the size of the printable area.
        /// </summary>
        void SetPrintableSize(DPoint2d printableSize, Units units);

        /// <summary>
        /// Gets the offset from the form's origin.
        /// </summary>
        DPoint2d GetPrintableOffset(Units units);

        /// <summary>
        /// Sets the offset from the form's origin.
        /// </summary>
        void SetPrintableOffset(DPoint2d printableOffset, Units units);

    }   //  IPrinterForm

    /// <summary>
    /// Describes a print project that resulted from pre-scanning of one or more source files, evaluating any filters or options chosen by the user
    /// (including print style selections) and building localized folder structure and print definitions each describing a case of drawing/sheet printing.
    /// </summary>
    public interface IQueryPrintDefinition : IPrintDefinition
    {
        /// <summary>
        /// The model within the design file described by the SourceFspec member that the print definition represents
        /// </summary>
        string ModelName { get; set; }

        /// <summary>
        /// This is a string name, whereas AssociatePrintStyle below takes an IPrintStyle object.
        /// </summary>
        string PrintStyleName { get; set; }

        /// <summary>
        /// This is read-only. ICadPrintStyleSection.ModelNames is the list that the Query style
        /// type is documented to require.
        /// </summary>
        IList<string> DGNFileModelNames { get; }

        bool AssociatePrintStyle(IPrintStyle inputStyle);
        /// <summary>
        /// This produces a definition of the DummyCadPrintDefinition type. The
        /// PreInitializePrintDefinitionDelegate remarks say that type may be passed to the
        /// callback.
        /// </summary>
        IPrintDefinition CreateDummyPrintDefinition(string masterModelName, string sheetName);

    }   //  IQueryPrintDefinition

    /// <summary>
    /// This is the section type used by Query print styles. Model selection here is a single
    /// ModelName string, not the list that the CAD section uses.
    /// </summary>
    public interface IQueryPrintStyleSection : IPrintStyleSection
    {
        /// <summary>
        /// The same rule applies here as on the CAD section: after adding or removing entries, call
        /// SetCustomPropertiesModified before applying the style.
        /// </summary>
        IList<SettingsCustomProperty> CustomProperties { get; }
        bool IsCustomPropertiesDefined { get; set; }
        void SetCustomPropertiesModified();

        /// <summary>
        /// ModelName and PrintStyleName each have a defined flag, so a section can carry one
        /// without the other.
        /// </summary>
        bool IsModelNameDefined { get; set; }
        string ModelName { get; set; }

        string PrintStyleName { get; set; }
        bool IsPrintStyleNameDefined { get; set; }

    }   //  IQueryPrintStyleSection

    /// <summary>
    /// LevelOverrideInfo is a struct, so reading LevelOverrides[i] gives a copy. Changing IsOn or
    /// either regex on that copy leaves the list untouched until it is written back with
    /// LevelOverrides[i] = info. That in-place value change is the case the
    /// SetLevelOverridesModified remarks exempt from the call; adding or removing elements is not.
    /// A default(LevelOverrideInfo) has both regex fields null and IsOn false.
    /// </summary>
    public struct LevelOverrideInfo
    {
        public string LevelNameRegex;
        public string FileNameRegex;
        public bool IsOn;
    }

    /// <summary>
    /// Names of the properties of a level override.
    /// </summary>
    public struct LevelOverridePropertyName
    {
        /// <summary>
        /// Each constant's text equals the matching field name in LevelOverrideInfo. Keep the two
        /// identical if either is renamed.
        /// </summary>
        public const string LevelNameRegex = "LevelNameRegex";
        public const string FileNameRegex = "FileNameRegex";
        public const string IsOn = "IsOn";
    }


    /// <summary>
    /// Denotes the line capping style.
    /// </summary>

    public enum LineCap
    {
        /// <summary>
        /// Undefined is the zero value, so an unassigned LineCap reads as Undefined. Flat and Butt
        /// below share 0x001 and are one value at run time. They cannot both be case labels in one
        /// switch, and ToString on that value may print either name. The values are sequential
        /// codes, not bit flags: Triangle (0x003) equals Flat | Square, so combining members with |
        /// yields another member rather than a set.
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Line ends at end vertex.
        /// </summary>
        Flat = 0x001,

        /// <summary>
        /// Line ends at end vertex.
        /// </summary>
        Butt = 0x001,

        /// <summary>
        /// Line and butt cap style extended by half the line width beyond the endpoint.
        /// </summary>
        Square = 0x002,

        /// <summary>
        /// Line ends at endpoint.
        /// </summary>
        Triangle = 0x003,

        /// <summary>
        /// Line and end point are rounded; line width equals diameter of circle.
        /// </summary>
        Round = 0x004
    }

    /// <summary>
    /// Denotes the line joining style.
    /// </summary>

    public enum LineJoin
    {
        /// <summary>
        /// Codes run 0 to 6 in sequence and are not bit flags. The names Triangle and Butt also
        /// appear in LineCap, where Butt is 0x001 against 0x0006 here. Never convert between
        /// LineCap and LineJoin through the underlying integer.
        /// </summary>
        Undefined = 0x0000,

        /// <summary>
        /// Line corners pointed.
        /// </summary>
        Miter = 0x0001,

        /// <summary>
        /// Same as miter line join when angle is less then 135°, beveled when angle larger.
        /// </summary>
        MiterBevel = 0x0002,

        /// <summary>
        /// Miter line join when outside of corners, clipped junction when inside corners.
        /// </summary>
        Triangle = 0x0003,

        /// <summary>
        /// Line corners rounded; line width equals diameter of circle.
        /// </summary>
        Round = 0x0004,

        /// <summary>
        /// Line corners filled to fill triangle between edges.
        /// </summary>
        Bevel = 0x0005,

        /// <summary>
        /// Line corners cut off, but line ends at vertex.
        /// </summary>
        Butt = 0x0006
    }

    /// <summary>
    /// Determines what point on the source file is used as an offset and gets the output placed in the desired
    /// location on the destination (print) file ( both manual, fence and automatic).
    /// </summary>

    public enum ManualOrginCode
    {
        /// <summary>
        /// Undefined is zero and is what an unassigned field of this type holds.
        /// </summary>
        Undefined = 0,
        P1 = 0x0001,
        P2 = 0x0002,
        /// <summary>
        /// Both equals P1 | P2 (1 | 2 = 3), so these values do combine as bits even though the enum
        /// has no Flags attribute. A test such as (code &amp; P1) != 0 is true for both P1 and
        /// Both.
        /// </summary>
        Both = 0x0003
    }

    /// <summary>
    /// Determines how a given design file model is (or should be) interpreted (filtered).
    /// </summary>

    public enum ModelType
    {
        /// <summary>
        /// Design is 0, so a ModelType that was never assigned reads as Design rather than as an
        /// unknown state.
        /// </summary>
        Design       =    0,
        Sheet        =    1,
        Extraction   =    2
    }

    /// <summary>
    /// Shows the relative or absolute moves relative to north and east for latitude and longitude
    /// </summary>

    public enum MoveMode
    {
        /// <summary>
        /// No member has the value 0. default(MoveMode) and any unassigned field of this type
        /// therefore hold a value that matches no name, and ToString prints it as "0". Set the mode
        /// explicitly.
        /// </summary>
        Absolute = 0x0001,
        Relative = 0x0002
    }

    /// <summary>
    /// Default delegate to receive resume/cancel message in the case where enableUserMessageEvent is false.
    /// </summary>
    public delegate void OperationCancelledDelegate();

    /// <params>
    /// <param name="status">Status of the operation.</param>
    /// </params>
    public delegate void OperationStatusDelegate(OperationStatus status);

    /// <summary>
    /// Orientation of printing.
    /// </summary>

    public enum Orientation
    {
        /// <summary>
        /// Portrait is 0 and therefore the default for an unassigned Orientation.
        /// </summary>
        Portrait = 0,
        Landscape = 1
    }

    /// <summary>
    /// Method used in resolving the automatic rotation requests for swapping width and height.
    /// </summary>

    public enum OrthoRotation
    {
        /// <summary>
        /// The numeric values do not follow the angle: Rot90 is 0, Rot270 is 1, Rot0 is 2 and
        /// Rot180 is 3. Do not turn a value into degrees by multiplying by 90; Rot180 would give 3
        /// * 90 = 270. Do not order or compare members by their values either.
        /// </summary>
        Rot0 = 0x0002,
        /// <summary>
        /// Rot90 is the zero value, so default(OrthoRotation) and any field of this type that is
        /// never assigned read as Rot90, not Rot0. Assign IPrinterForm.AutoRotateDirection
        /// explicitly when no rotation is meant.
        /// </summary>
        Rot90 = 0x0000,
        Rot180 = 0x0003,
        Rot270 = 0x0001
    }

    /// <params>
    /// <param name="printDefinition">The printDefinition to initialize from sourceFspec.Can be a DummyCadPrintDefinition or CadPrintDefinition.</param>
    /// <param name="sourceFspec">The full path of the source file.</param>
    /// <returns>
    /// Return true to add this print definition to a print set, or false to not add it.
    /// </returns>
    ///<para>
    /// The intent of this callback is to allow a client to set an Cad print definition properties
    /// prior to the initialize function. Currently, only Query types are using this callback before
    /// creating CAD print definition types.
    ///</para>
    ///<para> For any non-query definition, this callback is called before print style with
    /// printDefinition set as an empty CadPrintDefinition and sourceFspec set.
    ///</para>
    /// 
    /// <para>The callback is set before an Cad print definition is returned to the client. So printDefinitions
    /// is empty. If you don't check the printStyle settings in the callback, you have to wait until
    /// the full local vairable or a broker object initialized in the callback has the icpd style properties
    /// set so you can just query the printDefinition and decide whether to create a cpd.</para>
    /// 
    /// <para>All these properties will be automatically obtainable via PTPrintDefinition::GetSetting method
    /// after the initialize function is called. in the callback, the only thing you need to do is to
    /// assign the local variable or broker object in the callback with printDefinition values that
    /// correspond to a print style type. Then, when you come back for the callback, you take the broker
    /// object from a key you used (SourceFspec.Basename for example) then use the values to judge
    /// whether this cpd is what you want to create.</para>
    /// </params>
    public delegate bool PreInitializePrintDefinitionDelegate(IPrintDefinition printDefinition, FileSpec sourceFspec);

    /// <params>
    /// <param name="graphics">byte buffer containing graphics metafile to display</param>
    /// </params>
    public delegate void PreviewGraphicsDelegate(byte[] graphics);

    /// <summary>
    /// Names of all of the allowed properties of a Bentley.MicroStation.Print.IPrintDefinition.
    /// Each of these properties conforms with the property access string syntax.
    /// </summary>
    public struct PrintDefinitionPropertyName
    {
        /// <summary>
        /// These are property access strings of the kind GetPropertyValue and SetPropertyValue
        /// take. SetPropertyValue returns false when a name is not found, so a misspelled constant
        /// fails silently rather than throwing.
        /// </summary>
        public const string ParentFolderName = "ParentFolderName";
        public const string FolderPrintDefNumber = "FolderPrintDefNumber";
        public const string FolderPrintDefCount = "FolderPrintDefCount";
        public const string FolderPrintDefCountR = "FolderPrintDefCountR";
        public const string SetPrintDefNumber = "SetPrintDefNumber";
        public const string SourceFile = "SourceFile";
        public const string SourceFspec = "SourceFspec";
        public const string ProjectWorkspace = "ProjectWorkspace";
        public const string UserWorkspace = "UserWorkspace";
        /// <summary>
        /// CreatePrintDefinition sets this custom property to the definition's position in its
        /// folder, so that sorting can keep the current order.
        /// </summary>
        public const string Sequence = "Sequence";
    }

    /// <summary>
    /// Identifies the type of a print definition.
    /// </summary>

    public enum PrintDefinitionType
    {
        /// <summary>
        /// Undefined is 0, and it is the default for any unassigned field of this type.
        /// </summary>
        Undefined = 0,
        CadPrintDefinition = 1,
        QueryPrintDefinition = 2,
        /// <summary>
        /// The PreInitializePrintDefinitionDelegate remarks say the definition passed to it may be
        /// of this type as well as CadPrintDefinition.
        /// </summary>
        DummyCadPrintDefinition = 3
    }

    /// <summary>
    /// Defines the ways a job can have its print definitions derived from a dgn file's models.
    /// </summary>

    public enum PrintDefsCreationFromModelMode
    {
        /// <summary>
        /// PreferSheetModels is 0 and therefore the default. Casting an int to this enum never
        /// fails, so a value such as 7 becomes an unnamed member rather than an error.
        /// </summary>
        PreferSheetModels = 0,
        AllModels = 1,
        AllSheetModels = 2,
        AllDesignModels = 3,
        ListedModels = 4
    }

    /// <summary>
    /// Names of the properties of a print folder.
    /// </summary>
    public struct PrintFolderPropertyName
    {
        /// <summary>
        /// These are folder access strings in the same syntax as PrintDefinitionPropertyName.
        /// </summary>
        public const string PrintDefCount = "PrintDefCount";
        public const string PrintDefCountR = "PrintDefCountR";
    }

    /// <summary>
    /// Names of all of the allowed properties of a Bentley.MicroStation.Print.IPrintSetItem.
    /// Each of these properties conforms with the property access string syntax.
    /// </summary>
    public struct PrintSetItemPropertyName
    {
        /// <summary>
        /// These are access strings that every IPrintSetItem shares. IPrintSetItem.Key itself has
        /// no setter.
        /// </summary>
        public const string Name = "Name";
        public const string Key = "Key";
        public const string CustomProperties = "CustomProperties";
    }

    /// <summary>
    /// An IPrintSet also satisfies an 'is IFolder' type test, because it derives from IFolder.
    /// Branch on ItemType, or test for IPrintSet before IFolder, to tell the two apart. Undefined
    /// is 0 and is the default.
    /// </summary>
    public enum PrintSetItemType
    {
        Undefined = 0,
        PrintSet = 1,
        Folder = 2,
        PrintDefinition = 3
    }
}
