/*
 * The signed-in user's profile, as DetailsAsync returns it to UserProfileService. Any field may be
 * null.
 */
namespace DALVINOR.Inbox.Mobile.Infrastructure
{
    public partial class UserProfileDetailsDto
    {
        public string? EmployeeNumber { get; set; }

        public string? Seniority { get; set; }

        public string? Base { get; set; }

        public string? Equipment { get; set; }

        public string? Position { get; set; }

        public string? Division { get; set; }
    }
}
