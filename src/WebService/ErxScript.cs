/*
 * Holds the details of one electronic prescription record as public fields, all strings except the
 * database port.
 */
namespace RenleRio.WebService
{
    public class ErxScript
    {
        public int DbPort;
        public string EntityId = "";
        public string ContentItems = "";
        public string CreatedDate = "";
        public string Server = "";
        public string ServerPort = "";
        public string MedViewConsent = "";
        public string NotificationConsent = "";
        public string Scid = "";
        public string MessageType = "";
    

        
        
        /// <summary>
        /// The constructor fills every field except DbPort and MessageType, which keep 0 and an
        /// empty string; Scid is empty when omitted.
        /// </summary>
        public ErxScript(string entityId, string contentItems, string createdDate, string server, string serverPort, string medViewConsent, string notificationConsent, string scid = "")
        {
            EntityId = entityId;
            ContentItems = contentItems;
            CreatedDate = createdDate;
            Server = server;
            ServerPort = serverPort;
            MedViewConsent = medViewConsent;
            NotificationConsent = notificationConsent;
            Scid = scid;
        }

        
    }

}
