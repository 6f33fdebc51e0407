using TortaTor.BusinessLogic.Code;

namespace TortaTor.BusinessLogic.Interfaces
{
    /// <summary>
    /// Supplied by the library's caller: where the server is and the saved credentials.
    /// </summary>
    public interface IApplicationSettingsService
    {
        string GetServerUrl();

        void SaveCredentials(Credential credential);

        /// <summary>
        /// Null while no credentials are saved.
        /// </summary>
        Credential GetCredentials();
    }
}
