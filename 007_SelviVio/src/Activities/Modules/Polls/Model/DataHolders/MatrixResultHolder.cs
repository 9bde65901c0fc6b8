/*
 * Component form of MatrixResultData for the DataHolder pattern.
 */
using PrinoNo.CoreLib.Patterns.DataHolder;

namespace SelviVio.Activities.Modules.Polls.Model.DataHolders
{
    public class MatrixResultHolder : DataHolder<MatrixResultData> { }
}
