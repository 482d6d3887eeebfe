/*
 * Result of creator-signup: a success flag and a server message.
 */
namespace LANVEVEX.Modules.Creator
{
    [System.Serializable]
    public class CreatorSignupResponseData
    {
        public string message;
        public bool success;
    }
}
