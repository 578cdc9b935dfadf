/*
 * Contract for the factory that produces the current login object.
 */
namespace Symenex.DocumentAnalysis.AnalysisClient.Authorization
{
    public interface IAuthorizationService
    {
        IUserLogin CreateUserLoginObject();
    }
}
