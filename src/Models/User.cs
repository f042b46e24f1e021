/*
 * Login details together with the outcome of authentication and its token.
 */
namespace AttendProLite.Models
{
    class User
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public bool IsAuthenticated { get; set; }
        public string AuthToken { get; set; }
    }
}
