/*
 * Wraps four server callable functions for the creator feature. Each method looks up an HTTPS
 * callable by name through the inherited core's ReadyMasterFunction. It sends a request object and
 * returns the deserialized response, passing the cancellation token through. Signup and item
 * submission send their own request types. The data fetch and the currency claim send
 * BaseMigrationRequestData.Default because they need nothing beyond the base payload. No state is
 * kept between calls except the core reference from the base module.
 */
using LANVEVEX.ImplDependencies.Core.Functions;
using LANVEVEX.Modules.Currency;
using LANVEVEX.Modules.VirtualItems;
using LANVEVEX.Model.Request;
using System.Threading;
using System.Threading.Tasks;

namespace LANVEVEX.Modules.Creator
{
    public class CreatorModule : BaseModule<CreatorModule>, IRGNModule
    {
        /// <summary>
        /// The callable is looked up by these strings, so each one must match the server function's
        /// name exactly.
        /// </summary>
        private const string FUNCTION_NAME_CREATOR_SIGNUP = "creator-signup";
        private const string FUNCTION_NAME_CREATOR_ADD_ITEM = "creator-addItem";
        private const string FUNCTION_NAME_CREATOR_GET = "creator-getCreatorData";
        private const string FUNCTION_NAME_CREATOR_CLAIM_CURRENCY = "creator-claimCurrency";

        /// <summary>
        /// Sends brandName to creator-signup and returns the server's success flag and message
        /// without checking them.
        /// </summary>
        public async Task<CreatorSignupResponseData> BecomeACreatorAsync(string brandName, CancellationToken cancellationToken = default)
        {
            var function = _lanvevexCore.ReadyMasterFunction.GetHttpsCallable(FUNCTION_NAME_CREATOR_SIGNUP, false);
            var result = await function.CallAsync<CreatorSignupRequestData, CreatorSignupResponseData>(new CreatorSignupRequestData
            {
                brandName = brandName
            }, cancellationToken);

            return result;
        }

        /// <summary>
        /// Sends the whole VirtualItem to creator-addItem and returns the item the server reports
        /// in addedItem.
        /// </summary>
        public async Task<CreatorSubmitItemResponseData> SubmitItemAsync(VirtualItem customizedItem,
            CancellationToken cancellationToken = default)
        {
            var function = _lanvevexCore.ReadyMasterFunction.GetHttpsCallable(FUNCTION_NAME_CREATOR_ADD_ITEM, false);
            var result = await function.CallAsync<CreatorSubmitItemRequestData, CreatorSubmitItemResponseData>(new CreatorSubmitItemRequestData
            {
                customizedItem = customizedItem
            }, cancellationToken);

            return result;
        }

        /// <summary>
        /// Needs only the default base payload, and the response maps directly onto CreatorData.
        /// </summary>
        public async Task<CreatorData> GetCreatorDataAsync(CancellationToken cancellationToken = default)
        {
            var function = _lanvevexCore.ReadyMasterFunction.GetHttpsCallable(FUNCTION_NAME_CREATOR_GET, false);
            var result = await function.CallAsync<BaseMigrationRequestData, CreatorData>(BaseMigrationRequestData.Default, cancellationToken);

            return result;
        }

        /// <summary>
        /// Uses the default payload. Errors from the call are not caught here and reach the caller.
        /// </summary>
        public async Task<ClaimCurrencyResponseData> ClaimCurrenciesAsync(CancellationToken cancellationToken = default)
        {
            var function = _lanvevexCore.ReadyMasterFunction.GetHttpsCallable(FUNCTION_NAME_CREATOR_CLAIM_CURRENCY, false);
            var result = await function.CallAsync<BaseMigrationRequestData, ClaimCurrencyResponseData>(BaseMigrationRequestData.Default, cancellationToken);

            return result;
        }
    }
}
