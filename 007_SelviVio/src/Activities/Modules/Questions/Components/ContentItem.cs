/*
 * Shows a ContentData through whichever of the text localizer, raster image and SVG image fields
 * are assigned, and skips any field left null.
 */
using SelviVio.Activities.Modules.Questions.Model.Data;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using UnityEngine;
using UnityEngine.UI;
using Unity.VectorGraphics;

namespace SelviVio.Activities.Modules.Questions.Components
{
  public class ContentItem : MonoBehaviour
  {
    [SerializeField]
    protected BaseTextLocalizer _text;
    [SerializeField]
    protected Image _image;
    [SerializeField]
    protected SVGImage _svgImage;

    public void Set(ContentData contentData)
    {
      SetText(contentData._textId);
      SetImage(contentData._spriteRaster);
      SetSvgImage(contentData._spriteVector);
    }

    private void SetText(string textId)
    {
      if (_text != null)
      {
        // A null or empty id resets the localizer instead of changing its id.
        if (string.IsNullOrEmpty(textId))
        {
          _text.ResetText();
        }
        else
        {
          _text.ChangeId(textId);
        }
      }
    }

    private void SetImage(Sprite spriteRaster)
    {
      if (_image != null)
      {
        _image.sprite = spriteRaster;
        // A null sprite disables the image component, so no empty graphic is drawn.
        _image.enabled = spriteRaster != null;
        _image.preserveAspect = true;
      }
    }
    
    private void SetSvgImage(Sprite spriteVector)
    {
      if (_svgImage != null)
      {
        _svgImage.sprite = spriteVector;
        _svgImage.enabled = spriteVector != null;
        _svgImage.preserveAspect = true;
      }
    }
  }
}
