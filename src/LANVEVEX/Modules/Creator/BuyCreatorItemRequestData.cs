/*
 * Serializable request payload naming one creator item by its id.
 */
using LANVEVEX.Model.Request;

namespace LANVEVEX.Modules.Creator
{
    [System.Serializable]
    public class BuyCreatorItemRequestData : BaseRequestData
    {
        public string itemId;
    }
}
