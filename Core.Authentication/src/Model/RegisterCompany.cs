namespace Core.Authentication.Model
{
    /// <summary>
    /// The sign-up form: a new user who either creates a company (IsOwner) or joins the company
    /// with CompanyID. The server answers with one of the quoted company codes of GTConstant.
    /// </summary>
    public class RegisterCompany
    {
        public string Email { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string ConfirmPassword { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Phone { get; set; }

        public string CompanyName { get; set; }

        public string CompanyID { get; set; }

        public string Country { get; set; }

        public bool IsOwner { get; set; }
    }
}
