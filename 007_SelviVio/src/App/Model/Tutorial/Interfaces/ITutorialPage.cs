/*
 * Contract for a tutorial page: its conditions, a priority, whether it was shown, and Show and
 * Hide operations.
 */
using PrinoNo.CoreLib.Components.Conditions;

namespace SelviVio.App.Model.Tutorial.Interfaces
{
    public interface ITutorialPage
    {
        ConditionsContainer Conditions { get; }
        int Priority { get; }
        bool WasShown { get; }

        void Show();
        void Hide();
    }
}
