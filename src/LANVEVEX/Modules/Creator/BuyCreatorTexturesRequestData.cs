/*
 * Serializable request payload carrying a list of texture ids, built on the base request data.
 */
using System.Collections.Generic;
using LANVEVEX.Model.Request;

namespace LANVEVEX.Modules.Creator
{
    [System.Serializable]
    public class BuyCreatorTexturesRequestData : BaseRequestData
    {
        public List<string> textureIds;
    }
}
