/*
 * A login form model validated with data annotations. Both fields are required, each with its own
 * error message, and the password is marked as a password field.
 */
using System.ComponentModel.DataAnnotations;

namespace DALVINOR.Inbox.Mobile.Core.Models
{
    public class UserCredentials
    {
        [Required(ErrorMessage = "Please enter an employee number")]
        [Display(Name = "Employee Number")]
        public string EmployeeNumber { get; set; }

        [Required(ErrorMessage = "Please enter a password")]
        [DataType(DataType.Password)]
        [Display(Name = "Password")]
        public string Password { get; set; }
    }
}
