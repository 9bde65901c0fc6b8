/*
 * Inspector-editable content for a question or an answer: a localization text id and optional
 * raster and vector sprites.
 */
using System;
using UnityEngine;

namespace SelviVio.Activities.Modules.Questions.Model.Data
{
  [Serializable]
  public class ContentData
  {
    [SerializeField]
    public string _textId;
    [SerializeField]
    public Sprite _spriteRaster;
    [SerializeField]
    public Sprite _spriteVector;
  }
}
