/*
 * Serializable request payload carrying a list of creator item ids, built on the base request
 * data.
 */
using System.Collections.Generic;
using LANVEVEX.Model.Request;

namespace LANVEVEX.Modules.Creator
{
    [System.Serializable]
    public class BuyCreatorItemsRequestData : BaseRequestData
    {
        public List<string> itemIds;
    }
}
