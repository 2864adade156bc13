namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
	/// <summary>
	/// Constants of the PIIM presentation model: the tags of the presentation aspect
	/// sequences of a presentation state (PS_*) and of a volume rendering scene (VR_*),
	/// the object type names of the aspects they hold (*_TYPE), and a few tags and
	/// values used to navigate the patient/examination/series hierarchy.
	/// </summary>
	/// <remarks>
	/// Every tag and every type name is distinct: they are used as switch case labels
	/// (see <see cref="PresentationAspectUtil"/>). Where DICOM defines the attribute the
	/// DICOM tag is used; the PIIM specific sequences live in the private group 2001.
	/// </remarks>
	public static class PIMConstants
	{
		#region Presentation state aspect sequence tags
		/// <summary>(0070,005A) Displayed Area Selection Sequence.</summary>
		public const uint PS_DisplayedAreaSequenceTag = 0x0070005Au;
		/// <summary>(0070,0001) Graphic Annotation Sequence.</summary>
		public const uint PS_GraphicAnnotationSequenceTag = 0x00700001u;
		/// <summary>(0070,0060) Graphic Layer Sequence.</summary>
		public const uint PS_GraphicLayerSequenceTag = 0x00700060u;
		/// <summary>(0028,3000) Modality LUT Sequence.</summary>
		public const uint PS_ModalityLUTSequenceTag = 0x00283000u;
		/// <summary>(2050,0010) Presentation LUT Sequence.</summary>
		public const uint PS_PresentationLUTSequenceTag = 0x20500010u;
		/// <summary>(0028,3110) Softcopy VOI LUT Sequence.</summary>
		public const uint PS_SoftCopyVOILUTSequenceTag = 0x00283110u;
		/// <summary>(0070,0402) Blending Sequence.</summary>
		public const uint PS_BlendingSequenceTag = 0x00700402u;
		/// <summary>Display shutter sequence (PIIM).</summary>
		public const uint PS_DisplayShutterSequenceTag = 0x2001F001u;
		/// <summary>Edge enhancement sequence (PIIM).</summary>
		public const uint PS_EdgeEnhancementSequenceTag = 0x2001F002u;
		/// <summary>Harmonization transformation sequence (PIIM).</summary>
		public const uint PS_HarmonizationTransformationSequenceTag = 0x2001F003u;
		/// <summary>Mixing (subtraction) sequence (PIIM).</summary>
		public const uint PS_MixingSequenceTag = 0x2001F004u;
		/// <summary>Image reference sequence (PIIM).</summary>
		public const uint PS_ImageReferenceSequenceTag = 0x2001F005u;
		/// <summary>Linear modality grey level transformation sequence (PIIM).</summary>
		public const uint PS_LinearModalityGLTrafoSequenceTag = 0x2001F006u;
		/// <summary>Overlay plane sequence (PIIM).</summary>
		public const uint PS_OverlayPlaneSequenceTag = 0x2001F007u;
		/// <summary>Spatial transformation head sequence (PIIM).</summary>
		public const uint PS_SpatialTransHeadSequenceTag = 0x2001F008u;
		/// <summary>Color scale sequence (PIIM).</summary>
		public const uint PS_ColorScaleSequenceTag = 0x2001F009u;
		/// <summary>Draw protocol sequence (PIIM).</summary>
		public const uint PS_DrawProtocolSequenceTag = 0x2001F00Au;
		/// <summary>X-ray edge enhancement sequence (PIIM).</summary>
		public const uint PS_XRayEdgeEnhancementSequenceTag = 0x2001F00Bu;
		#endregion

		#region Volume rendering aspect sequence tags
		/// <summary>Scene sequence (PIIM).</summary>
		public const uint VR_SceneSequenceTag = 0x2001F021u;
		/// <summary>Geometry sequence (PIIM).</summary>
		public const uint VR_GeometrySequenceTag = 0x2001F022u;
		/// <summary>Light sequence (PIIM).</summary>
		public const uint VR_LightSequenceTag = 0x2001F023u;
		/// <summary>Visual sequence (PIIM).</summary>
		public const uint VR_VisualSequenceTag = 0x2001F024u;
		/// <summary>Color map sequence (PIIM).</summary>
		public const uint VR_ColorMapSequenceTag = 0x2001F025u;
		/// <summary>Opacity map sequence (PIIM).</summary>
		public const uint VR_OpacityMapSequenceTag = 0x2001F026u;
		/// <summary>Intensity map sequence (PIIM).</summary>
		public const uint VR_IntensityMapSequenceTag = 0x2001F027u;
		/// <summary>Cut sequence (PIIM).</summary>
		public const uint VR_CutSequenceTag = 0x2001F028u;
		/// <summary>Volume mask sequence (PIIM).</summary>
		public const uint VR_VolumeMaskSequenceTag = 0x2001F029u;
		#endregion

		#region Other tags
		/// <summary>(0070,0052) Displayed Area Top Left Hand Corner.</summary>
		public const uint PS_DisplayedAreaTopLeftHandCornerTag = 0x00700052u;
		/// <summary>(0070,0053) Displayed Area Bottom Right Hand Corner.</summary>
		public const uint PS_DisplayedAreaBottomRightHandCornerTag = 0x00700053u;
		/// <summary>(0020,000E) Series Instance UID, as referenced from the Referenced Series Sequence of a presentation state.</summary>
		public const uint PS_ReferencedSeriesInstanceUIDTag = 0x0020000Eu;
		/// <summary>(0008,0060) Modality.</summary>
		public const uint MODALITY_Tag = 0x00080060u;
		/// <summary>(0020,000E) Series Instance UID of a series.</summary>
		public const uint SERIES_SeriesInstanceUIDTag = 0x0020000Eu;
		#endregion

		#region Presentation state aspect types
		public const string DISPLAY_AREA_TYPE = "DisplayedArea";
		public const string GRAPHIC_ANNOTATION_TYPE = "GraphicAnnotation";
		public const string GRAPHIC_LAYER_TYPE = "GraphicLayer";
		public const string MODALITY_LUT_TYPE = "ModalityLUT";
		public const string PRESENTATION_LUT_TYPE = "PresentationLUT";
		public const string VOI_LUT_TYPE = "VOILUT";
		public const string SHUTTER_TYPE = "DisplayShutter";
		public const string EDGE_ENHANCEMENT_TYPE = "EdgeEnhancement";
		public const string HARMONIZATION_TYPE = "Harmonization";
		/// <summary>The generic mixing aspect; "Subtraction", "LinearSubtraction" and "LogSubtraction" are its specialisations.</summary>
		public const string MIXING_TYPE = "Mixing";
		public const string IMAGE_REFERENCE_TYPE = "ImageReference";
		public const string MODALITY_GL_TRAFO_TYPE = "ModalityGLTrafo";
		public const string OVERLAY_PLANE_TYPE = "OverlayPlane";
		public const string SPATIALTRANSFORMATION_TYPE = "SpatialTransformation";
		public const string COLORSCALE_TYPE = "ColorScale";
		public const string BLENDING_TYPE = "Blending";
		public const string DRAWPROTOCOL_TYPE = "DrawProtocol";
		public const string XRAY_EDGE_ENHANCEMENT_TYPE = "XRayEdgeEnhancement";
		#endregion

		#region Volume rendering aspect types
		public const string SCENE_TYPE = "Scene";
		public const string GEOMETRY_TYPE = "Geometry";
		public const string FRAME_GEOMETRY_TYPE = "FrameGeometry";
		public const string CONE_GEOMETRY_TYPE = "ConeGeometry";
		public const string LIGHT_TYPE = "Light";
		public const string PARALLEL_LIGHT_TYPE = "ParallelLight";
		public const string DIVERGING_LIGHT_TYPE = "DivergingLight";
		public const string AMBIENT_LIGHT_TYPE = "AmbientLight";
		public const string VISUAL_TYPE = "Visual";
		public const string AVERAGE_INTENSITY_TYPE = "AverageIntensity";
		public const string MAXIMUM_INTENSITY_TYPE = "MaximumIntensity";
		public const string MINIMUM_INTENSITY_TYPE = "MinimumIntensity";
		public const string SUMMED_INTENSITY = "SummedIntensity";
		public const string MESH_VISUAL_TYPE = "MeshVisual";
		public const string ISO_SURFACE_TYPE = "IsoSurface";
		public const string SHADED_OPACITY_BLEND_TYPE = "ShadedOpacityBlend";
		public const string OPACITY_BLEND_TYPE = "OpacityBlend";
		public const string COLORMAP_TYPE = "ColorMap";
		public const string OPACITYMAP_TYPE = "OpacityMap";
		public const string INTENSITYMAP_TYPE = "IntensityMap";
		public const string CUT_TYPE = "Cut";
		public const string CUT_PLANE_TYPE = "CutPlane";
		public const string CUT_SET_TYPE = "CutSet";
		public const string VOLUMEMASK_TYPE = "VolumeMask";
		#endregion

		#region Hierarchy
		/// <summary>The object type of an examination.</summary>
		public const string EXAMINATION = "Examination";
		/// <summary>The modality value of a presentation state series.</summary>
		public const string PRESENTATIONSTATE_ModalityType = "PR";
		#endregion
	}
}
