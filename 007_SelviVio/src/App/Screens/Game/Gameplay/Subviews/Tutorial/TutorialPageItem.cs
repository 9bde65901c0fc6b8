/*
 * Represents one tutorial page whose content object stays hidden until the tutorial model asks to
 * show it. Awake hides the content, copies the serialized conditions and priority into public
 * properties, and registers the page with TutorialModel; OnDestroy unregisters it. The
 * ITutorialPage methods switch the content on and off.
 */
using SelviVio.App.Model.Tutorial;
using SelviVio.App.Model.Tutorial.Interfaces;
using PrinoNo.CoreLib.Components.Conditions;
using UnityEngine;
using UnityEngine.Serialization;

namespace SelviVio.App.Screens.Game.Gameplay.Subviews.Tutorial
{
    [RequireComponent(typeof(ConditionsContainer))]
    public sealed class TutorialPageItem : MonoBehaviour, ITutorialPage
    {
        [SerializeField]
        private ConditionsContainer _conditionsContainer;
        
        [SerializeField]
        private GameObject _gameObjectContent;

        [SerializeField]
        private int _priority = 100;


        public ConditionsContainer Conditions { get; private set; }
        public int Priority { get; private set; }
        public bool WasShown { get; private set; }


        void ITutorialPage.Show()
        {
            _gameObjectContent.SetActive(true);
            // WasShown is set to true only here and back to false only in Awake; Hide leaves it
            // true.
            WasShown = true;
        }

        void ITutorialPage.Hide()
        {
            _gameObjectContent.SetActive(false);
        }


        private void Awake()
        {
            _gameObjectContent.SetActive(false);

            Conditions = _conditionsContainer;
            Priority = _priority;
            WasShown = false;

            TutorialModel.RegisterPage(this);
        }

        private void OnDestroy()
        {
            TutorialModel.UnregisterPage(this);
        }
    }
}
