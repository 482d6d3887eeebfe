/*
 * Payload for creator-addItem that carries the full VirtualItem on top of the base migration
 * fields.
 */
using LANVEVEX.Model.Request;
using LANVEVEX.Modules.VirtualItems;

namespace LANVEVEX.Modules.Creator
{
    [System.Serializable]
    public class CreatorSubmitItemRequestData : BaseMigrationRequestData
    {
        public VirtualItem customizedItem;
    }
}
