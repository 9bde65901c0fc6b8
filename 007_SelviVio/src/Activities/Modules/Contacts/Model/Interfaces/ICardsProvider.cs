/*
 * Supplies a number of card prefabs and returns the prefab at a given index.
 */
using SelviVio.Activities.Modules.Contacts.Components.Items;

namespace SelviVio.Activities.Modules.Contacts.Model.Interfaces
{
    public interface ICardsProvider
    {
        int CardsCount { get; }
        CardItem GetCardPrefab(int index);
    }
}
