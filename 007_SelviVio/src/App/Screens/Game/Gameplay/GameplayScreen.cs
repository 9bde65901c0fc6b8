/*
 * Runs the main gameplay HUD, where five buttons and matching keyboard shortcuts open the
 * wardrobe, the map, the selfie view, the question panel and the tutorial. Awake starts gameplay
 * and schedules a microphone request, and OnDestroy stops gameplay, so the gameplay session lasts
 * as long as this object. While enabled, the screen keeps a head spin mode on the input module's
 * list, keyed by its own game object. Shortcuts are read in Update only while the input module
 * reports HUD UI mode.
 */
using SelviVio.App.Modules.Character;
using SelviVio.App.Modules.Character.Model.Enumerations;
using SelviVio.App.Screens.Common.Utils;
using SelviVio.App.Screens.Game.Gameplay.Subviews.Question;
using SelviVio.App.Screens.Game.Gameplay.Subviews.Selfie;
using SelviVio.App.Screens.Game.Gameplay.Subviews.Tutorial;
using SelviVio.App.Screens.Game.Popups.Game;
using SelviVio.App.Screens.Wardrobe.Popups;
using SelviVio.App.Systems.Gameplay;
using SelviVio.Libs.InputLib.Modules.Input;
using SelviVio.Libs.InputLib.Modules.Input.Model.Enumerations;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace SelviVio.App.Screens.Game.Gameplay
{
    public class GameplayScreen : BaseGameScreen
    {
        /// <summary>
        /// Seconds after Awake before the microphone is requested.
        /// </summary>
        private const float DelayBeforeMicrophoneRequest = 3;
        
        [SerializeField] private SelfieMiddleSubview _selfieSubview;
        [SerializeField] private QuestionTopSubview _questionSubview;
        [SerializeField] private TutorialPopupSubview _tutorialSubview;
        
        [SerializeField] private Button _buttonAvatar;
        [SerializeField] private Button _buttonQuestion;
        [SerializeField] private Button _buttonLocation;
        [SerializeField] private Button _buttonPhoto;
        [SerializeField] private Button _buttonTutorial;

        private static void HandleAvatarClick()
        {
            WardrobePopups.Wardrobe.Show();
        }

        private static void HandleLocationClick()
        {
            // The character module's teleport method is the map's selection callback, so the
            // location id picked on the map goes straight to it.
            GamePopups.Map.Show(CharacterModule.TeleportMe);
        }

        private void Awake()
        {
            InitButtons();
            
            RequestMicrophoneAfterDelay();

            GameplaySystem.StartGameplay();
        }

        private void OnEnable()
        {
            // Pushed on every enable and popped on every disable with the same game object as key,
            // so the two calls must stay paired.
            InputModule.PushToSpinModeList(gameObject, SpinMode.Head);
        }

        private void OnDisable()
        {
            InputModule.PopFromSpinModeList(gameObject);
        }

        private void OnDestroy()
        {
            GameplaySystem.StopGameplay();
        }

        private void Update()
        {
            if (InputModule.IsHudUiMode)
            {
                ProcessKeysInput();
            }
        }

        private void InitButtons()
        {
            _buttonAvatar.onClick.AddListener(HandleAvatarClick);
            _buttonQuestion.onClick.AddListener(HandleQuestionClick);
            _buttonLocation.onClick.AddListener(HandleLocationClick);
            _buttonPhoto.onClick.AddListener(HandlePhotoClick);
            _buttonTutorial.onClick.AddListener(HandleTutorialClick);
        }

        private void RequestMicrophoneAfterDelay()
        {
            // The coroutine runs on this component, and no success or failure callback is passed
            // to the request.
            CoroutinesUtil.CallAfter(DelayBeforeMicrophoneRequest, this, () => MicrophoneUtil.TryRequest(null, null));
        }

        private void ProcessKeysInput()
        {
            // Because this is an else-if chain, at most one shortcut fires per frame, checked in
            // the order B, P, L, T, Q.
            if (Input.GetKeyDown(KeyCode.B))
            {
                HandleAvatarClick();
            }
            else if (Input.GetKeyDown(KeyCode.P))
            {
                HandlePhotoClick();
            }
            else if (Input.GetKeyDown(KeyCode.L))
            {
                HandleLocationClick();
            }
            else if (Input.GetKeyDown(KeyCode.T))
            {
                HandleTutorialClick();
            }
            else if (_buttonQuestion.gameObject.activeSelf && Input.GetKeyDown(KeyCode.Q))
            {
                HandleQuestionClick();
            }
        }

        private void HandleQuestionClick()
        {
            _questionSubview.gameObject.SetActive(true);
        }

        private void HandleTutorialClick()
        {
            _tutorialSubview.gameObject.SetActive(true);
        }

        private void HandlePhotoClick()
        {
            // The selfie feature is activated on the character before the selfie subview is shown.
            CharacterModule.ActivateFeature(FeatureKind.Selfie);
        
            _selfieSubview.gameObject.SetActive(true);
        }
    }
}
