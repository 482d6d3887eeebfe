/*
 * Serializable shape of what the creator-getCreatorData call returns: unclaimed currency amounts
 * plus running totals for each sale item.
 */
using System.Collections.Generic;
using LANVEVEX.Modules.Currency;

namespace LANVEVEX.Modules.Creator
{
    [System.Serializable]
    public class CreatorData
    {
        /// <summary>
        /// Both lists start empty rather than null.
        /// </summary>
        public List<Currency.Currency> unclaimedCurrencies = new List<Currency.Currency>();
        public List<CreatorSaleItem> creatorSaleItems = new List<CreatorSaleItem>();
    }

    [System.Serializable]
    public class CreatorSaleItem
    {
        public string id;
        public string name;
        public int totalUnit;
        /// <summary>
        /// Unlike the lists above, this one has no initializer and stays null until it is set.
        /// </summary>
        public List<Currency.Currency> totalCurrencies;
    }
}
