/*
 * Animates a lottery draw on a UI text. While the draw is open it loops short strings of random
 * letters; at the finish it types the winner's name over the given duration and then shows the
 * finish objects. Each fake tween's completion starts the next one, so the loop runs until the
 * tween is killed. The random strings reuse one lazily created StringBuilder and one character
 * array.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Text;
using PrinoNo.CoreLib.Utils.UnityBased;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Activities.Modules.Lottery.Components
{
  public class LotteryVisualizer : MonoBehaviour
  {
    [SerializeField] private float _tweenFakeDuration = 0.25f;
    [SerializeField] private int _fakeLength = 3;
    [SerializeField] private int _stringBuilderCapacity = 50;
    [SerializeField] private string _randomLetters = "qwertyuiopasdfghjklzxcvbnmQWERTYUIOPASDFGHJKLZXCVBNMйцукенгшщзхїфивапролджєґячсмітьбюЙЦУКЕНГШЩЗХЇФИВАПРОЛДЖЄЯЧСМІТЬБЮ";
    [SerializeField] private Text _text;
    [SerializeField] private List<GameObject> _gameObjectsToShowWhenFinish;

    private char[] _randomChars;
    private StringBuilder _stringBuilder;

    public void VisualizeStartLottery()
    {
      gameObject.SetActive(true);
      PlayFakeText();
    }

    public void VisualizeFinishLottery(string playerName, float finishDuration)
    {
      // The fake-text loop must be killed first; otherwise its completion would keep replacing the
      // text.
      _text.DOKill();
      // Starting from a random string as long as the name lets the tween change an equal-length
      // string into the name.
      _text.text = GetFakeText(playerName.Length);
      
      PlayText(playerName, finishDuration, () =>
      {
        ShowHideFinish(true);
      });
    }

    public void HideVisualization()
    {
      _text.DOKill();
      
      gameObject.SetActive(false);
      ShowHideFinish(false);
    }
    
    private void PlayFakeText()
    {
      var fakeText = GetFakeText(_fakeLength);
      PlayText(fakeText, _tweenFakeDuration, PlayFakeText);
    }
    
    private void PlayText(string text, float duration, System.Action onComplete)
    {
      _text.DOText(text, duration, false, ScrambleMode.None, _randomLetters)
        .SetEase(Ease.Linear)
        .OnComplete(onComplete.Invoke);
    }

    private string GetFakeText(int fakeLength)
    {
      StringBuilder.Clear();
      
      for (var i = 0; i < fakeLength; i++)
        StringBuilder.Append(RandomChars.GetRandomFrom());

      return StringBuilder.ToString();
    }

    private void ShowHideFinish(bool toShow) => _gameObjectsToShowWhenFinish.SetState(toShow);

    private StringBuilder StringBuilder
    {
      get
      {
        // Created on first use with the configured capacity; after that, GetFakeText clears and
        // reuses it.
        _stringBuilder = _stringBuilder ?? new StringBuilder(_stringBuilderCapacity);
        return _stringBuilder;
      }
    }

    private char[] RandomChars
    {
      get
      {
        // Built once from _randomLetters, so later changes to that field are not picked up.
        _randomChars = _randomChars ?? _randomLetters.ToCharArray();
        return _randomChars;
      }
    }
  }
}
