/*
 * Plain mutable holder of six string properties for an account's profile contact details and its
 * user's name and country.
 */
namespace ThermoAppDekstop.Pages.Profile
{
    public class Profile
    {
        public string ProfileName { get; set; }
        public string ProfileTelephoneNumber { get; set; }
        public string ProfileMail { get; set; }
        public string UserName { get; set; }
        public string UserSurname { get; set; }
        public string UserCountry { get; set; }
    }
}
