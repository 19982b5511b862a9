namespace Ixdaria.Rexcel.Copernic.Dto
{
    /// <summary>
    /// The user information for the copernic universe owner.
    /// </summary>
    public class UserInfo
    {
        /// <summary>
        /// The user copernic login.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// The client usage settings.
        /// </summary>
        public bool FullClient { get; set; }
    }
}
