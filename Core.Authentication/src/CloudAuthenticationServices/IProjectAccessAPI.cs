namespace Core.Authentication.CloudAuthenticationServices
{
    using System.Threading.Tasks;
    using System.Threading;
    using Core.Authentication.Model;
    using Refit;

    /// <summary>
    /// To access the anonymous projects
    /// </summary>
    public interface IProjectAccessAPI
    {
        /// <summary>
        /// To request to access the anonymous project.
        /// </summary>
        /// <param name="projectAccess">Project access details</param>
        /// <param name="cancellationToken">To cancel the request</param>
        /// <returns>Status of the request</returns>
        [Post("/backend/api/platform/anonymous-project-access/")]
        Task<string> RequestAnonymousProjectAccess(AnonymousProjectAccess projectAccess, CancellationToken cancellationToken = new CancellationToken());
    }
}
