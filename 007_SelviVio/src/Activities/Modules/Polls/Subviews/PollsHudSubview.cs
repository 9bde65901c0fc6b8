/*
 * Connects the polls module to its popups. On enable it hides all seven popups and subscribes each
 * one's StartWith to the matching PollsModule start event. On disable it removes the same
 * handlers. A poll popup therefore opens only while this HUD is enabled, and stays hidden until
 * its event fires.
 */
using SelviVio.Activities.Modules.Polls.Model.Data.Common;
using SelviVio.App.Screens.Common;
using UnityEngine;

namespace SelviVio.Activities.Modules.Polls.Subviews
{
    public class PollsHudSubview : BaseHudSubview
    {
        [SerializeField] private PicturesPollPopupSubview _picturesPollPopupSubview;
        [SerializeField] private MatrixPollPopupSubview _matrixPollPopupSubview;
        [SerializeField] private DiagramPollPopupSubview _diagramPollPopupSubview;
        [SerializeField] private FinalPollPopupSubview _finalPollPopupSubview;
        [SerializeField] private TablePollPopupSubview _tablePollPopupSubview;

        [SerializeField] private FigureColorPollPopupSubview _figureColorPollPopupSubview;
        [SerializeField] private ThemePopupSubview _themePopupSubview;

        protected override void OnEnable()
        {
            base.OnEnable();
            
            // Popups are hidden before subscribing, so each starts closed and is opened only by
            // its StartWith.
            _picturesPollPopupSubview.gameObject.SetActive(false);
            _matrixPollPopupSubview.gameObject.SetActive(false);
            _diagramPollPopupSubview.gameObject.SetActive(false);
            _finalPollPopupSubview.gameObject.SetActive(false);
            _tablePollPopupSubview.gameObject.SetActive(false);
            _figureColorPollPopupSubview.gameObject.SetActive(false);
            _themePopupSubview.gameObject.SetActive(false);

            PollsModule.OnStartPicturesPoll += _picturesPollPopupSubview.StartWith;
            PollsModule.OnStartMatrixPoll += _matrixPollPopupSubview.StartWith;
            PollsModule.OnStartDiagramPoll += _diagramPollPopupSubview.StartWith;
            PollsModule.OnStartFinalPoll += _finalPollPopupSubview.StartWith;
            PollsModule.OnStartTablePoll += _tablePollPopupSubview.StartWith;
            PollsModule.OnStartFigureColorPoll += _figureColorPollPopupSubview.StartWith;
            PollsModule.OnStartTheme += _themePopupSubview.StartWith;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            
            // Method-group delegates with the same target and method compare equal, so each -=
            // removes the handler added in OnEnable. Without this pairing, every enable would add
            // another subscription, and one event would call StartWith several times.
            PollsModule.OnStartPicturesPoll -= _picturesPollPopupSubview.StartWith;
            PollsModule.OnStartMatrixPoll -= _matrixPollPopupSubview.StartWith;
            PollsModule.OnStartDiagramPoll -= _diagramPollPopupSubview.StartWith;
            PollsModule.OnStartFinalPoll -= _finalPollPopupSubview.StartWith;
            PollsModule.OnStartTablePoll -= _tablePollPopupSubview.StartWith;
            PollsModule.OnStartFigureColorPoll -= _figureColorPollPopupSubview.StartWith;
            PollsModule.OnStartTheme -= _themePopupSubview.StartWith;
        }
    }
}
