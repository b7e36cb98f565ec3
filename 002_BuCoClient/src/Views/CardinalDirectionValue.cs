/*
 * Pairs a display text with a GroupDirection value and holds no logic.
 */
using ZalnoTo.DomainModel;

namespace BuCoClient.Views
{
    public class CardinalDirectionValue
    {
        public string DisplayName { get; set; }
        public GroupDirection Value { get; set; }
    }
}
