/*
 * Answer button that reports its own position in the answer list to the callback given in Set, as
 * well as showing content.
 */
using System;
using SelviVio.Activities.Modules.Questions.Model.Data;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Activities.Modules.Questions.Components
{
  public class AnswerContentItem : ContentItem
  {
    [SerializeField]
    protected Button _button;

    private Action<int> _onClick;
    private int _index;

    public void Set(ContentData contentData, int index, Action<int> onClick)
    {
      _onClick = onClick;
      _index = index;
      Set(contentData);
    }

    private void OnEnable()
    {
      _button.onClick.AddListener(ClickHandler);
    }

    private void OnDisable()
    {
      _button.onClick.RemoveListener(ClickHandler);
      // Clearing the callback means a disabled and re-enabled item ignores clicks until Set is
      // called again.
      _onClick = null;
    }

    private void ClickHandler()
    {
      _onClick?.Invoke(_index);
    }
  }
}
