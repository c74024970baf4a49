/*
 * Handles a cross-app request that carries an encrypted password. It saves the encrypted value to
 * secure storage and asks the decryption service for the plain value. If one comes back, it writes
 * that value into the user account, saves the account and logs a custom event. Any exception is
 * logged rather than rethrown.
 */
using DALVINOR.Inbox.Mobile.Infrastructure.Authorization;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;

namespace DALVINOR.Inbox.Mobile.UI.CrossAppMessageHandlers
{
    public class StoreSabrePasswordHandler : ICrossAppMessageHandler
    {
        private readonly string _encryptedSabrePassword;
        private readonly IUserAccountService _userAccountService;
        private readonly ISabreDecResService _sabreDecResService;
        private readonly ILogger _logger;

        public StoreSabrePasswordHandler(string encriptedSabrePassword, IUserAccountService userAccountService, ISabreDecResService sabreDecResService, ILogger logger)
        {
            _encryptedSabrePassword = encriptedSabrePassword;
            _userAccountService = userAccountService;
            _sabreDecResService= sabreDecResService;
            _logger = logger;
        }

        public async Task HandleAsync()
        {
            try
            {
                // Null or empty input skips every step. Otherwise the encrypted value is written
                // to SecureStorage under "sabre-pass" before decryption, so it stays stored even
                // if decryption throws or returns empty.
                if (!string.IsNullOrEmpty(this._encryptedSabrePassword))
                {
                    // store new password to secured storage
                    await Microsoft.Maui.Storage.SecureStorage.Default.SetAsync("sabre-pass", _encryptedSabrePassword);

                    // decrypt new decs password
                    var newDecriptedSabrePassword = await _sabreDecResService.GetDecryptedDecsPasswordAsync(_encryptedSabrePassword);

                    if (!string.IsNullOrEmpty(newDecriptedSabrePassword))
                    {
                        // update userAccount and store it
                        var ua = await _userAccountService.GetUserAccountAsync();
                        // Without an existing account, the decrypted value is discarded and no
                        // event is logged.
                        if (ua != null)
                        {
                            ua.DecsPassword = newDecriptedSabrePassword;
                            await _userAccountService.SetUserAccountAsync(ua);

                            _logger.LogCustomEventToAppInsights($"Store new Decs password from {nameof(StoreSabrePasswordHandler)}");
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // The method name is passed along as the log context.
                _logger.LogError(exc, "Error when handle cross app message", nameof(HandleAsync));
            }
        }
    }
}
