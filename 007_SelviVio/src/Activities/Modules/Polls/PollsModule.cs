/*
 * Routes poll start requests to static event subscribers. Picture, matrix, final poll and theme
 * requests are forwarded at once. Diagram and table data marked for teams, and all figure-colour
 * data, are kept in static fields until the matching team start method replays the last stored
 * value. Each event starts with an empty handler, so raising it with no subscribers does nothing.
 * Stored values are replaced by each newer one and are not cleared here, so a team start can
 * replay the same data more than once.
 */
using System;
using SelviVio.Activities.Modules.Polls.Model.Data.Common;

namespace SelviVio.Activities.Modules.Polls
{
    public class PollsModule : BaseActivitiesModule<PollsModule>
    {
        public static event Action<PicturesPollData> OnStartPicturesPoll = _ => { };
        public static event Action<MatrixQuestionsPollData> OnStartMatrixPoll = _ => { };
        public static event Action<QuestionsPollData> OnStartDiagramPoll = _ => { };
        public static event Action<QuestionsPollData> OnStartFinalPoll = _ => { };
        public static event Action<QuestionsPollData> OnStartTablePoll = _ => { };
        public static event Action<FigureColorPollData> OnStartFigureColorPoll = _ => { };
        public static event Action<ThemeData> OnStartTheme = _ => { };
        /// <summary>
        /// Holds the last team-targeted diagram poll. It is null until HandleDiagramPollStarted
        /// receives one, and while it is null StartTeamDiagramPoll does nothing.
        /// </summary>
        private static QuestionsPollData _lastDiagramPollData;
        private static QuestionsPollData _lastTablePollData;
        private static FigureColorPollData _lastFigureColorPollData;
        
        public static void StartPicturesPoll(PicturesPollData data)
        {
            OnStartPicturesPoll?.Invoke(data);
        }
        
        public static void StartMatrixPoll(MatrixQuestionsPollData data)
        {
            OnStartMatrixPoll?.Invoke(data);
        }

        public static void StartFinalPoll(QuestionsPollData data)
        {
            OnStartFinalPoll?.Invoke(data);
        }
        
        /// <summary>
        /// A team poll is stored rather than shown. A non-team poll goes straight to subscribers
        /// and leaves the stored value as it was.
        /// </summary>
        public static void HandleDiagramPollStarted(QuestionsPollData data)
        {
            if (data.IsForTeam)
            {
                _lastDiagramPollData = data;
            }
            else
            {
                OnStartDiagramPoll?.Invoke(data);
            }
        }

        public static void HandleTablePollStarted(QuestionsPollData data)
        {
            if (data.IsForTeam)
            {
                _lastTablePollData = data;
            }
            else
            {
                OnStartTablePoll?.Invoke(data);
            }
        }
        
        /// <summary>
        /// There is no team check here, unlike diagram and table polls: the data is always stored
        /// and is only shown when StartTeamFigureColorPoll is called.
        /// </summary>
        public static void HandleFigureColorStarted(FigureColorPollData data)
        {
            _lastFigureColorPollData = data;
        }
        
        /// <summary>
        /// Replays the stored team diagram poll. Calling it before any team poll has arrived has no
        /// effect.
        /// </summary>
        public static void StartTeamDiagramPoll()
        {
            if (_lastDiagramPollData != null)
            {
                OnStartDiagramPoll?.Invoke(_lastDiagramPollData);
            }
        }
        
        public static void StartTeamTablePoll()
        {
            if (_lastTablePollData != null)
            {
                OnStartTablePoll?.Invoke(_lastTablePollData);
            }
        }
        
        public static void StartTeamFigureColorPoll()
        {
            if (_lastFigureColorPollData != null)
            {
                OnStartFigureColorPoll?.Invoke(_lastFigureColorPollData);
            }
        }
        
        public static void StartTheme(ThemeData data)
        {
            OnStartTheme?.Invoke(data);
        }
    }
}
