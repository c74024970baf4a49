/*
 * Logs in to DECS and decrypts a stored DECS password through the inbox API, returning either an
 * error message or a value to the caller. DecsLoginAsync saves the encrypted password it receives
 * under the secure-storage key "sabre-pass" and removes that key when the server reports an error.
 * GetDecryptedDecsPasswordAsync sends such an encrypted password back to get the plain one. Both
 * calls pin API version "1.0" and catch every exception, turning it into a return value.
 */
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.Authorization;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.UI.ViewModels;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services.SabreDecRes
{
    public class SabreDecResService : ISabreDecResService
    {
        private readonly InboxApiSpecClientService _inboxApiSpecClientService;
        /// <summary>
        /// Static, so every instance writes to the logger passed to the most recently constructed
        /// one.
        /// </summary>
        private static ILogger _logger;

        public SabreDecResService(InboxApiSpecClientService inboxApiSpecClientService, ILogger logger)
        {
            _inboxApiSpecClientService = inboxApiSpecClientService;
            _logger = logger;
        }

        /// <summary>
        /// Returns null on success, on Unauthorized or Forbidden, and on any other outcome. An
        /// error text comes back only for an Error response or an exception, so a null result means
        /// there is nothing to show the user.
        /// </summary>
        public async Task<string> DecsLoginAsync(string decPassword)
        {
            try
            {
                var request = new DecsLoginRequest { DecsPassword = decPassword };
                var response = await _inboxApiSpecClientService.DecsLoginAsync("1.0", request);

                switch (response.Type)
                {
                    case ResponseType.Success:
                        if (response.Data != null)
                        {
                            // Only the encrypted form from the server is stored.
                            // GetDecryptedDecsPasswordAsync can later turn it back into the plain
                            // password.
                            await SecureStorage.Default.SetAsync("sabre-pass", response.Data.EncryptedPassword);
                            return null;
                        }

                        break;
                    case ResponseType.Error:
                        _logger.LogError(response.Message, nameof(DecsLoginAsync));
                        // A rejected login removes any password saved by an earlier success, so
                        // the key no longer holds that older value.
                        SecureStorage.Default.Remove("sabre-pass");
                        return response.Message;
                    case ResponseType.Unauthorized:
                    case ResponseType.Forbidden:
                        return null;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error when performing Decs login", nameof(DecsLoginAsync));
                return "Error when performing Decs login";
            }
        
            return null;
        }

        /// <summary>
        /// Returns the plain password only for a Success response that carries data. Every other
        /// outcome, including an exception, yields null. Of these, only Error responses and
        /// exceptions are logged.
        /// </summary>
        public async Task<string> GetDecryptedDecsPasswordAsync(string encryptedPassword)
        {
            try
            {
                var request = new DecryptDecsPasswordRequest { EncodedDecsPassword = encryptedPassword };
                var response = await _inboxApiSpecClientService.DecsDecryptAsync("1.0", request);

                switch (response.Type)
                {
                    case ResponseType.Success:
                        if (response.Data != null)
                        {
                            return response.Data.Password;
                        }
                        break;
                    case ResponseType.Error:
                        _logger.LogError(response.Message, nameof(GetDecryptedDecsPasswordAsync));
                        return null;
                    case ResponseType.Unauthorized:
                    case ResponseType.Forbidden:
                        return null;
                }

                return null;
            }
            catch (Exception)
            {
                _logger.LogError("Error when performing decrypted Decs password", nameof(GetDecryptedDecsPasswordAsync));
                return null;
            }
        }
    }
}
