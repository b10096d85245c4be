using System.Collections.Generic;

namespace Core.Authentication.Model
{
    /// <summary>
    /// The signed-in user as the token-info endpoint describes the token's owner, with every
    /// company membership.
    /// </summary>
    public class RequestLoggedInfoResult
    {
        public string UUID { get; set; }

        public string UserName { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public bool IsStaff { get; set; }

        public List<PlatformUsers> PlatformUsers { get; set; }
    }
}
