/*
 * Data holder component wrapping a QuestionData.
 */
using PrinoNo.CoreLib.Patterns.DataHolder;

namespace SelviVio.Activities.Modules.Questions.Model.DataHolders
{
  public class QuestionHolder : DataHolder<QuestionData>
  {
  }
}
