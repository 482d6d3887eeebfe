/*
 * Signup payload that adds a brand name to the base migration request fields.
 */
using LANVEVEX.Model.Request;

namespace LANVEVEX.Modules.Creator
{
    [System.Serializable]
    public class CreatorSignupRequestData : BaseMigrationRequestData
    {
        public string brandName;
    }
}
