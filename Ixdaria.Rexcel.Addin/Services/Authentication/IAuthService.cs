using Ixdaria.Rexcel.Common.Config;

namespace Ixdaria.Rexcel.Addin.Services.Authentication
{
    /// <summary>
    /// Authentication service delegate event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="authHeader"></param>
    public delegate void AuthenticationUpdateEventHandler(IAuthService sender, AuthHeader authHeader);

    /// <summary>
    /// Handlers receive the service itself as sender, so one handler can serve several instances
    /// and tell them apart; each update also carries the new AuthHeader.
    /// </summary>
    public interface IAuthService
    {
        /// <summary>
        /// Authentication updated event
        /// </summary>
        event AuthenticationUpdateEventHandler AuthenticationUpdated;

        /// <summary>
        /// Initializes the service with a valid authentication and saves a refresh token for later use
        /// </summary>
        void Initialize();

        /// <summary>
        /// Releases the authentication and any stored refresh token
        /// </summary>
        void Release();
    }
}
