/*
 * Component form of QuestionData for the DataHolder pattern.
 */
using PrinoNo.CoreLib.Patterns.DataHolder;

namespace SelviVio.Activities.Modules.Polls.Model.DataHolders
{
    public class QuestionHolder : DataHolder<QuestionData> { }
}
