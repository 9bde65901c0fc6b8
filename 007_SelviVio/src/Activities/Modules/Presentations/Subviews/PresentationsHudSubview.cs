/*
 * While enabled, routes PresentationsModule.OnStartPresentationControl to the top subview's
 * StartWith, which fills in and shows that subview.
 */
using SelviVio.App.Screens.Common;
using UnityEngine;

namespace SelviVio.Activities.Modules.Presentations.Subviews
{
  public class PresentationsHudSubview : BaseHudSubview
  {
    [SerializeField]
    private PresentationsTopSubview _presentationsTopSubview;
    
    protected override void OnEnable()
    {
      base.OnEnable();
      // The top subview stays hidden until a control start arrives.
      _presentationsTopSubview.gameObject.SetActive(false);
      PresentationsModule.OnStartPresentationControl += _presentationsTopSubview.StartWith;
    }

    protected override void OnDisable()
    {
      base.OnDisable();
      PresentationsModule.OnStartPresentationControl -= _presentationsTopSubview.StartWith;
    }
  }
}
