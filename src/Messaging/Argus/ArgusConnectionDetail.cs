/*
 * Holds the Argus login name, password and service URI.
 */
namespace RenleRio.Messaging.Argus
{
    public class ArgusConnectionDetail
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string Uri { get; set; }
    }
}
