/*
 * Response from creator-addItem, holding the item the server reports as added.
 */
using LANVEVEX.Modules.VirtualItems;

namespace LANVEVEX.Modules.Creator
{
    [System.Serializable]
    public class CreatorSubmitItemResponseData
    {
        public VirtualItem addedItem;
    }
}
