/*
 * Reads the given-name and family-name claims from a JWT access token without validating it. It
 * stores them as user preferences, together with an abbreviation built from both.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Utilities;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services;

public class UserInfoService : IUserInfoService
{
    private const string GIVEN_USER_NAME_CLAIM_TYPE = "given_name";
    private const string FAMILY_USER_NAME_CLAIM_TYPE = "family_name";
    private readonly IPreferencesService _preferencesService;
    private readonly ILogger _logger;
    /// <summary>
    /// Filled by GetUserDetailsFromToken and kept between calls, so a token that cannot be parsed
    /// leaves the names from the previous call in place.
    /// </summary>
    private string? _givenName;
    private string? _familyName;

    public UserInfoService(IPreferencesService preferencesService, ILogger logger)
    {
        _preferencesService = preferencesService;
        _logger = logger;
    }
        
    public void SetUserDetails(string accessToken)
    {

        if (string.IsNullOrWhiteSpace(accessToken))
        {
            return;
        }
        
        GetUserDetailsFromToken(accessToken);

        // Preferences are written when at least one name is present; if both are missing, nothing
        // is changed.
        if (string.IsNullOrEmpty(_givenName) && string.IsNullOrEmpty(_familyName))
        {
            return;
        }
        
        var abbreviation = StringUtilities.GetAbbreviation(_givenName, _familyName);
        
        _preferencesService.SetToDefault<string>("userAbbreviation", abbreviation);
        _preferencesService.SetToDefault<string>("userFirstName", _givenName);
        _preferencesService.SetToDefault<string>("userLastName", _familyName);
    }

    private void GetUserDetailsFromToken(string token)
    {
        var tokenHandler = new JwtSecurityTokenHandler();
            
        try
        {
            var securityToken = tokenHandler.ReadJwtToken(token);
            // Takes the first claim of each type; a missing claim gives null.
            _givenName = securityToken.Claims.FirstOrDefault(claim => claim.Type == GIVEN_USER_NAME_CLAIM_TYPE)?.Value;
            _familyName = securityToken.Claims.FirstOrDefault(claim => claim.Type == FAMILY_USER_NAME_CLAIM_TYPE)?.Value;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error reading user details from token", nameof(GetUserDetailsFromToken));
        }
    }
}
