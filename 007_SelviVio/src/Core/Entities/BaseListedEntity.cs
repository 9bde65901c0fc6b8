/*
 * Abstract ListedMonoBehaviour base whose type parameter must be the deriving class.
 */
using PrinoNo.CoreLib.Patterns.Listing;

namespace SelviVio.Core.Entities
{
    public abstract class BaseListedEntity<T> : ListedMonoBehaviour<T> where T : BaseListedEntity<T>
    {
    }
}
