/*
 * Parses a cross-app message string into a handler. Create first runs ProcessMessage, which stores
 * the message type and parameter in instance fields, and then reads those fields. Only the
 * StoreSabrePassword type yields a handler, built with services resolved from the provider; any
 * other message returns null.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Infrastructure.Authorization;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;

namespace DALVINOR.Inbox.Mobile.UI.CrossAppMessageHandlers
{
    public class CrossAppMessageHandlerFactory : ICrossAppMessageHandlerFactory
    {
        private string _messageParam;
        private CrossAppMessageType _messageType;
        private IServiceProvider _provider;

        public CrossAppMessageHandlerFactory(IServiceProvider provider)
        {
            _provider = provider;
        }

        public ICrossAppMessageHandler Create(string message)
        {
            ProcessMessage(message);

            if (_messageType is CrossAppMessageType.StoreSabrePassword)
            {
                var userAccountService = _provider.GetService<IUserAccountService>();
                var logger = _provider.GetService<ILogger>();
                var sabreDecService = _provider.GetService<ISabreDecResService>();

                return new StoreSabrePasswordHandler(_messageParam, userAccountService, sabreDecService, logger);
            }
            return null;
        }

        private void ProcessMessage(string message)
        {
            var applicationMessageComponent = message.Split('=');
            var commandRoute = applicationMessageComponent[0];

            if (commandRoute is string)
            {
                var route = commandRoute.Split('/');
                // For example, "x/storeSabrePassword/?pass=abc" splits into "x",
                // "storeSabrePassword" and "?pass", so the type matches. The route segment must
                // sit exactly between the first and second slash.
                if (route.Length >= 2 && route[1] == "storeSabrePassword")
                {
                    _messageType = CrossAppMessageType.StoreSabrePassword;
                }
            }
            var paramSeparator = "?pass=";

            if (applicationMessageComponent is not null && applicationMessageComponent.Length >= 2)
            {
                // The parameter is everything after the last "?pass=", so any '=' characters
                // inside the value are kept. The example above gives "abc".
                var messageStartIndex = message.LastIndexOf(paramSeparator) + paramSeparator.Length;

                _messageParam = message[messageStartIndex..];
            }
        }
    }
}
