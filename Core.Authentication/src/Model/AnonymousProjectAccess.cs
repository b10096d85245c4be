namespace Core.Authentication.Model
{
    /// <summary>
    /// A person without an account asks the project's company for access to it. The server
    /// answers "Access requested" (quoted) on success.
    /// </summary>
    public class AnonymousProjectAccess
    {
        public string Email { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string ProjectUUID { get; set; }
    }
}
