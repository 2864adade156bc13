/*
 * Maps presentation-aspect sequence tags to aspect type names and back, and reads or writes aspect
 * data objects stored under those tags in a presentation state. The Get accessors go through
 * GetFirstPresentationAspect, which takes the first item of the root sequence and otherwise falls
 * back to a nested data object that carries the tag. The Set accessors replace the whole root
 * sequence with a one-element array. IsTopLevelTag builds its tag set from the dictionary on its
 * first call and reuses it afterwards.
 */
using System;

using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;

using Zentevik.EvvaVex.Private.Base.Utilities.Collections;

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
public static class PresentationAspectUtil
{
  //Data dictionary to identify a tag is present at the top level or not
  private static GenericSet<uint> topLevelTags = null;

  /// <summary>
  /// Returns null for any tag not listed, so callers must handle an unknown tag as a null type
  /// name. Example: PS_MixingSequenceTag gives MIXING_TYPE.
  /// </summary>
  public static string GetObjectType(uint tag)
  {
    string objectType = null;
    // Case labels must be distinct constant values, so each listed tag maps to exactly one type
    // name.
    switch (tag)
    {
      case PIMConstants.PS_DisplayedAreaSequenceTag:
        objectType = PIMConstants.DISPLAY_AREA_TYPE;
        break;
      case PIMConstants.PS_GraphicAnnotationSequenceTag:
        objectType = PIMConstants.GRAPHIC_ANNOTATION_TYPE;
        break;
      case PIMConstants.PS_GraphicLayerSequenceTag:
        objectType = PIMConstants.GRAPHIC_LAYER_TYPE;
        break;
      case PIMConstants.PS_ModalityLUTSequenceTag:
        objectType = PIMConstants.MODALITY_LUT_TYPE;
        break;
      case PIMConstants.PS_PresentationLUTSequenceTag:
        objectType = PIMConstants.PRESENTATION_LUT_TYPE;
        break;
      case PIMConstants.PS_SoftCopyVOILUTSequenceTag:
        objectType = PIMConstants.VOI_LUT_TYPE;
        break;
      case PIMConstants.PS_DisplayShutterSequenceTag:
        objectType = PIMConstants.SHUTTER_TYPE;
        break;
      case PIMConstants.PS_EdgeEnhancementSequenceTag:
        objectType = PIMConstants.EDGE_ENHANCEMENT_TYPE;
        break;
      case PIMConstants.PS_HarmonizationTransformationSequenceTag:
        objectType = PIMConstants.HARMONIZATION_TYPE;
        break;
      case PIMConstants.PS_MixingSequenceTag:
        objectType = PIMConstants.MIXING_TYPE;
        break;
      case PIMConstants.PS_ImageReferenceSequenceTag:
        objectType = PIMConstants.IMAGE_REFERENCE_TYPE;
        break;
      case PIMConstants.PS_LinearModalityGLTrafoSequenceTag:
        objectType = PIMConstants.MODALITY_GL_TRAFO_TYPE;
        break;
      case PIMConstants.PS_OverlayPlaneSequenceTag:
        objectType = PIMConstants.OVERLAY_PLANE_TYPE;
        break;
      case PIMConstants.PS_SpatialTransHeadSequenceTag:
        objectType = PIMConstants.SPATIALTRANSFORMATION_TYPE;
        break;
      case PIMConstants.PS_ColorScaleSequenceTag:
        objectType = PIMConstants.COLORSCALE_TYPE;
        break;
      case PIMConstants.PS_BlendingSequenceTag:
        objectType = PIMConstants.BLENDING_TYPE;
        break;
      case PIMConstants.PS_DrawProtocolSequenceTag:
        objectType = PIMConstants.DRAWPROTOCOL_TYPE;
        break;
      case PIMConstants.PS_XRayEdgeEnhancementSequenceTag:
        objectType = PIMConstants.XRAY_EDGE_ENHANCEMENT_TYPE;
        break;
      //oncology
      case PIMConstants.VR_SceneSequenceTag:
        objectType = PIMConstants.SCENE_TYPE;
        break;
      case PIMConstants.VR_GeometrySequenceTag:
        objectType = PIMConstants.GEOMETRY_TYPE;
        break;
      case PIMConstants.VR_LightSequenceTag:
        objectType = PIMConstants.LIGHT_TYPE;
        break;
      case PIMConstants.VR_VisualSequenceTag:
        objectType = PIMConstants.VISUAL_TYPE;
        break;
      case PIMConstants.VR_ColorMapSequenceTag:
        objectType = PIMConstants.COLORMAP_TYPE;
        break;
      case PIMConstants.VR_OpacityMapSequenceTag:
        objectType = PIMConstants.OPACITYMAP_TYPE;
        break;
      case PIMConstants.VR_IntensityMapSequenceTag:
        objectType = PIMConstants.INTENSITYMAP_TYPE;
        break;
      case PIMConstants.VR_CutSequenceTag:
        objectType = PIMConstants.CUT_TYPE;
        break;
      case PIMConstants.VR_VolumeMaskSequenceTag:
	    objectType = PIMConstants.VOLUMEMASK_TYPE;
	    break;
      default:
        break;
    }
    return objectType;
  }

  /// <summary>
  /// The reverse lookup is not one-to-one, because several type names share a tag. Examples are
  /// MIXING_TYPE and the three subtraction names for the mixing sequence, or the eight visual names
  /// for the visual sequence. The geometry, light, visual and cut cases list the specific names,
  /// not GEOMETRY_TYPE, LIGHT_TYPE, VISUAL_TYPE or CUT_TYPE, which GetObjectType returns.
  /// </summary>
  public static uint GetAspectSequence(string aspectType)
  {
    uint sequenceTag = 0;
    // A string switch compares ordinally and case-sensitively, and a null aspectType matches no
    // case, so both an unknown name and null leave the result at 0.
    switch (aspectType)
    {
      case PIMConstants.DISPLAY_AREA_TYPE:
        sequenceTag = PIMConstants.PS_DisplayedAreaSequenceTag;
        break;
      case PIMConstants.SHUTTER_TYPE:
        sequenceTag = PIMConstants.PS_DisplayShutterSequenceTag;
        break;
      case PIMConstants.EDGE_ENHANCEMENT_TYPE:
        sequenceTag = PIMConstants.PS_EdgeEnhancementSequenceTag;
        break;
      case PIMConstants.XRAY_EDGE_ENHANCEMENT_TYPE:
        sequenceTag = PIMConstants.PS_XRayEdgeEnhancementSequenceTag;
        break;
      case PIMConstants.GRAPHIC_ANNOTATION_TYPE:
        sequenceTag = PIMConstants.PS_GraphicAnnotationSequenceTag;
        break;
      case PIMConstants.GRAPHIC_LAYER_TYPE:
        sequenceTag = PIMConstants.PS_GraphicLayerSequenceTag;
        break;
      case PIMConstants.HARMONIZATION_TYPE:
        sequenceTag = PIMConstants.PS_HarmonizationTransformationSequenceTag;
        break;
      case PIMConstants.MODALITY_GL_TRAFO_TYPE:
        sequenceTag = PIMConstants.PS_LinearModalityGLTrafoSequenceTag;
        break;
      case PIMConstants.VOI_LUT_TYPE:
        sequenceTag = PIMConstants.PS_SoftCopyVOILUTSequenceTag;
        break;
      case PIMConstants.MIXING_TYPE:
      // These names are plain literals, so a caller's type name must match their spelling and case
      // exactly, or the lookup returns 0.
      case "Subtraction":
      case "LinearSubtraction":
      case "LogSubtraction":
        sequenceTag = PIMConstants.PS_MixingSequenceTag;
        break;
      case PIMConstants.IMAGE_REFERENCE_TYPE:
        sequenceTag = PIMConstants.PS_ImageReferenceSequenceTag;
        break;
      case PIMConstants.MODALITY_LUT_TYPE:
        sequenceTag = PIMConstants.PS_ModalityLUTSequenceTag;
        break;
      case PIMConstants.OVERLAY_PLANE_TYPE:
        sequenceTag = PIMConstants.PS_OverlayPlaneSequenceTag;
        break;
      case PIMConstants.PRESENTATION_LUT_TYPE:
        sequenceTag = PIMConstants.PS_PresentationLUTSequenceTag;
        break;
      case PIMConstants.SPATIALTRANSFORMATION_TYPE:
        sequenceTag = PIMConstants.PS_SpatialTransHeadSequenceTag;
        break;
      case PIMConstants.COLORSCALE_TYPE:
        sequenceTag = PIMConstants.PS_ColorScaleSequenceTag;
        break;
      case PIMConstants.BLENDING_TYPE:
        sequenceTag = PIMConstants.PS_BlendingSequenceTag;
        break;
      case PIMConstants.DRAWPROTOCOL_TYPE:
        sequenceTag = PIMConstants.PS_DrawProtocolSequenceTag;
        break;
        //Oncology
      case PIMConstants.SCENE_TYPE:
        sequenceTag = PIMConstants.VR_SceneSequenceTag;
        break;
      case PIMConstants.FRAME_GEOMETRY_TYPE:
      case PIMConstants.CONE_GEOMETRY_TYPE:
        sequenceTag = PIMConstants.VR_GeometrySequenceTag;
        break;
      case PIMConstants.PARALLEL_LIGHT_TYPE:
      case PIMConstants.DIVERGING_LIGHT_TYPE:
      case PIMConstants.AMBIENT_LIGHT_TYPE:
        sequenceTag = PIMConstants.VR_LightSequenceTag;
        break;
      case PIMConstants.AVERAGE_INTENSITY_TYPE:
      case PIMConstants.MAXIMUM_INTENSITY_TYPE:
      case PIMConstants.MINIMUM_INTENSITY_TYPE:
      case PIMConstants.MESH_VISUAL_TYPE:
      case PIMConstants.ISO_SURFACE_TYPE:
      case PIMConstants.SHADED_OPACITY_BLEND_TYPE:
      case PIMConstants.OPACITY_BLEND_TYPE:
      case PIMConstants.SUMMED_INTENSITY:
        sequenceTag = PIMConstants.VR_VisualSequenceTag;
        break;
      case PIMConstants.COLORMAP_TYPE:
        sequenceTag = PIMConstants.VR_ColorMapSequenceTag;
        break;
      case PIMConstants.OPACITYMAP_TYPE:
        sequenceTag = PIMConstants.VR_OpacityMapSequenceTag;
        break;
      case PIMConstants.INTENSITYMAP_TYPE:
        sequenceTag = PIMConstants.VR_IntensityMapSequenceTag;
        break;
      case PIMConstants.CUT_PLANE_TYPE:
      case PIMConstants.CUT_SET_TYPE:
        sequenceTag = PIMConstants.VR_CutSequenceTag;
        break;
      case PIMConstants.VOLUMEMASK_TYPE:
        sequenceTag = PIMConstants.VR_VolumeMaskSequenceTag;
        break;
    }
    return sequenceTag;
  }

  /// <summary>
  /// Caches its set in topLevelTags on the first call; later calls only test membership and never
  /// read the dictionary again. If there is no "PresentationState" definition, the empty set is
  /// still cached, so every later call returns false.
  /// </summary>
  public static bool IsTopLevelTag(uint tag)
  {
    if (topLevelTags == null)
    {
      topLevelTags = new GenericSet<uint>(101);
      //Get the data dictionary corresponding to the dictionary
      IDataObjectTypeDefinition dot = DAIDictionaryUtil.GetObjectTypeDefinition("PresentationState", DAIDictionaryUtil.PIIMDictionary);
      if (dot != null)
      {
        foreach (IDataAttributeDefinition currentAttrDef in dot.AttributeDefinitions)
        {
          // Only attributes whose representation is neither Sequence nor EmbeddedDataObject are
          // counted as top level.
          if (currentAttrDef.Representation != (int)Representation.Sequence && currentAttrDef.Representation != (int)Representation.EmbeddedDataObject)
            topLevelTags.Add(currentAttrDef.Tag);
        }
      }
    }
    return topLevelTags.Contains(tag);
  }

  /// <summary>
  /// Returns null when presentationState is null, or when neither the root nor any nested object
  /// holds the tag. An empty root array counts as absent and also starts the nested search.
  /// </summary>
  public static IDataObject GetFirstPresentationAspect(IDataObject presentationState, uint tag)
  {
    IDataObject presAspect = null;
    if(presentationState != null)
    {
      // check in root
      IDataObject[] aspects = DAIUtil.GetDataObjectArrayValue(presentationState, tag);
      if(aspects != null && 0 < aspects.Length)
      {
        presAspect = aspects[0];
      }
      else
      {
        // look for it in a nested sequence (Spatial Transformation or Display Areas can currently come
        // from up to 3 different sequences)
        IDataObject nestedPresAspectSequenceHolder = DAIUtil.FindFirstTagInNestedDataObjects(presentationState, tag);
        if(nestedPresAspectSequenceHolder != null)
        {
          // Unlike the root branch, the nested branch reads the tag as a single data object rather
          // than as an array.
          presAspect = DAIUtil.GetDataObjectValue(nestedPresAspectSequenceHolder, tag);
        }
      }
    }
    return presAspect;
  }

  /// <summary>
  /// Works like GetFirstPresentationAspect but prefers an item whose Type equals the given type,
  /// ignoring case. At the root the first item is the default: for item types "A" and "B", type "b"
  /// returns the second item and type "c" returns the first.
  /// </summary>
  public static IDataObject GetFirstPresentationAspectOfGivenType(IDataObject presentationState, string type, uint tag)
  {
    IDataObject presAspect = null;
    if (presentationState != null)
    {
      // check in root
      IDataObject[] aspects = DAIUtil.GetDataObjectArrayValue(presentationState, tag);
      if (aspects != null && 0 < aspects.Length)
      {
        presAspect = aspects[0];
        foreach (IDataObject tempPresAspect in aspects)
        {
          if(string.Equals(tempPresAspect.Type, type, StringComparison.OrdinalIgnoreCase))
          {
            presAspect = tempPresAspect;
            break;
          }
        }
      }
      else
      {
        // look for it in a nested sequence (Spatial Transformation or Display Areas can currently come
        // from up to 3 different sequences)
        IDataObject nestedPresAspectSequenceHolder = DAIUtil.FindFirstTagInNestedDataObjects(presentationState, tag);
        if (nestedPresAspectSequenceHolder != null)
        {
          IDataObject[] presAspectsFromSequence = DAIUtil.GetDataObjectArrayValue(nestedPresAspectSequenceHolder, tag);
          // The nested sequence is searched by type only when it holds more than one item. With
          // one item, or with no match, presAspect is still null here, and the single-object read
          // below supplies the result.
          if (presAspectsFromSequence != null && presAspectsFromSequence.Length > 1)
          {
            foreach (IDataObject tempPresAspect in presAspectsFromSequence)
            {
              if(string.Equals(tempPresAspect.Type, type, StringComparison.OrdinalIgnoreCase))
              {
                presAspect = tempPresAspect;
                break;
              }
            }
          }
          if(presAspect == null)
          {
            presAspect = DAIUtil.GetDataObjectValue(nestedPresAspectSequenceHolder, tag);
          }
        }
      }
    }
    return presAspect;
  }

  /// <summary>
  /// Looks only at the root, without the nested fallback, and returns the whole array as DAIUtil
  /// gives it; the result is null when presentationState is null.
  /// </summary>
  public static IDataObject[] GetPresentationAspects(IDataObject presentationState, uint tag)
  {
    IDataObject[] presAspect = null;
    if(presentationState != null)
    {
      presAspect = DAIUtil.GetDataObjectArrayValue(presentationState, tag);
    }
    return presAspect;
  }

  public static IDataObject GetDisplayedAreaAspect(IDataObject presentationState)
  {
    return GetFirstPresentationAspect(presentationState, PIMConstants.PS_DisplayedAreaSequenceTag);
  }

  /// <summary>
  /// Overwrites any existing displayed-area items with this single one. There is no null check
  /// here, so presentationState and displayedArea go straight to DAIUtil.
  /// </summary>
  public static void SetDisplayedAreaAspect(IDataObject presentationState, IDataObject displayedArea)
  {
    DAIUtil.SetDataObjectArrayValue(presentationState, PIMConstants.PS_DisplayedAreaSequenceTag, new IDataObject[]{displayedArea});
  }

  /// <summary>
  /// Returns null when no displayed-area aspect is found; otherwise the corner comes from whichever
  /// object the root-then-nested lookup finds.
  /// </summary>
  public static int[] GetDisplayedAreaTopLeft(IDataObject presentationState)
  {
    int[] tL = null;
    IDataObject da = GetDisplayedAreaAspect(presentationState);
    if(da != null)
    {
      tL = DAIUtil.GetInt32ArrayValue(da, PIMConstants.PS_DisplayedAreaTopLeftHandCornerTag);
    }
    return tL;
  }

  /// <summary>
  /// Changes the corner only in a displayed-area aspect that already exists; with none, or with a
  /// null argument, nothing is written and no error is raised. The value goes into the object that
  /// was found, which may be nested rather than at the root.
  /// </summary>
  public static void SetDisplayedAreaTopLeft(IDataObject presentationState, int[] topLeft)
  {
    if(presentationState != null && topLeft != null)
    {
      IDataObject da = GetDisplayedAreaAspect(presentationState);
      if(da != null)
      {
        DAIUtil.SetInt32ArrayValue(da, PIMConstants.PS_DisplayedAreaTopLeftHandCornerTag, topLeft);
      }
    }
  }

  public static int[] GetDisplayedAreaBottomRight(IDataObject presentationState)
  {
    int[] brC = null;
    IDataObject da = GetDisplayedAreaAspect(presentationState);
    if(da != null)
    {
      brC = DAIUtil.GetInt32ArrayValue(da, PIMConstants.PS_DisplayedAreaBottomRightHandCornerTag);
    }
    return brC;
  }

  /// <summary>
  /// Follows the same rules as SetDisplayedAreaTopLeft, for the bottom-right corner.
  /// </summary>
  public static void SetDisplayedAreaBottomRight(IDataObject presentationState, int[] bottomRight)
  {
    if(presentationState != null && bottomRight != null)
    {
      IDataObject da = GetDisplayedAreaAspect(presentationState);
      if(da != null)
      {
        DAIUtil.SetInt32ArrayValue(da, PIMConstants.PS_DisplayedAreaBottomRightHandCornerTag, bottomRight);
      }
    }
  }

  public static IDataObject GetSoftCopyVOILUTAspect(IDataObject presentationState)
  {
    return GetFirstPresentationAspect(presentationState, PIMConstants.PS_SoftCopyVOILUTSequenceTag);
  }

  /// <summary>
  /// Replaces the whole VOI LUT sequence at the root with one item, so any other LUT items there
  /// are dropped.
  /// </summary>
  public static void SetSoftCopyVOILUTAspect(IDataObject presentationState, IDataObject voiLUT)
  {
    DAIUtil.SetDataObjectArrayValue(presentationState, PIMConstants.PS_SoftCopyVOILUTSequenceTag, new IDataObject[]{voiLUT});
  }

  /// <summary>
  /// Writes at the root only. Because GetBlendingAspect checks the root first, a value set here is
  /// returned ahead of any nested blending item.
  /// </summary>
  public static void SetBlendingAspect(IDataObject presentationState, IDataObject blending)
  {
    DAIUtil.SetDataObjectArrayValue(presentationState, PIMConstants.PS_BlendingSequenceTag, new IDataObject[] { blending });
  }

  public static IDataObject GetModalityLUTAspect(IDataObject presentationState)
  {
    return GetFirstPresentationAspect(presentationState, PIMConstants.PS_ModalityLUTSequenceTag);
  }

  public static IDataObject GetGraphicAnnotationAspect(IDataObject presentationState)
  {
    return GetFirstPresentationAspect(presentationState, PIMConstants.PS_GraphicAnnotationSequenceTag);
  }

  public static IDataObject GetGraphicLayerAspect(IDataObject presentationState)
  {
    return GetFirstPresentationAspect(presentationState, PIMConstants.PS_GraphicLayerSequenceTag);
  }

  public static IDataObject GetSpatialTransformationAspect(IDataObject presentationState)
  {
    return GetFirstPresentationAspect(presentationState, PIMConstants.PS_SpatialTransHeadSequenceTag);
  }

  /// <summary>
  /// Replaces the root spatial-transformation sequence with one item. Since the root is read first,
  /// GetSpatialTransformationAspect then returns this item instead of any nested one.
  /// </summary>
  public static void SetSpatialTransformationAspect(IDataObject presentationState, IDataObject spatialTransformation)
  {
    DAIUtil.SetDataObjectArrayValue(presentationState, PIMConstants.PS_SpatialTransHeadSequenceTag, new IDataObject[]{spatialTransformation});
  }

  public static IDataObject GetMixingAspect(IDataObject presentationState)
  {
    return GetFirstPresentationAspect(presentationState, PIMConstants.PS_MixingSequenceTag);
  }

  public static IDataObject GetDisplayShutterAspect(IDataObject presentationState)
  {
    return GetFirstPresentationAspect(presentationState, PIMConstants.PS_DisplayShutterSequenceTag);
  }

  public static IDataObject GetEdgeEnhancementAspect(IDataObject presentationState)
  {
    return GetFirstPresentationAspect(presentationState, PIMConstants.PS_EdgeEnhancementSequenceTag);
  }

  /// <summary>
  /// Reads the harmonization-transformation sequence; this class has no matching setter.
  /// </summary>
  public static IDataObject GetHarmonisationAspect(IDataObject presentationState)
  {
    return GetFirstPresentationAspect(presentationState, PIMConstants.PS_HarmonizationTransformationSequenceTag);
  }

  public static IDataObject GetOverlayPlaneAspect(IDataObject presentationState)
  {
    return GetFirstPresentationAspect(presentationState, PIMConstants.PS_OverlayPlaneSequenceTag);
  }
  /// <summary>
  /// Returns the first blending item, which is the root item written by SetBlendingAspect when one
  /// was set.
  /// </summary>
  public static IDataObject GetBlendingAspect(IDataObject presentationState)
  {
    return GetFirstPresentationAspect(presentationState, PIMConstants.PS_BlendingSequenceTag);
  }
}
}
