/*
 * Sends prescription, cancellation and notification messages to an adapter service through a
 * generated WCF client, which CreateErxClient binds to the given server and port over
 * BasicHttpBinding. Each public call creates its own client and formats an XML message with
 * string.Format. It sends the message with a message type code and a fresh GUID, then closes the
 * client in a finally block whose errors are ignored. Service failures caught inside the try
 * blocks come back as strings: the payload, an empty string, a stored-for-later marker or the
 * exception text. DoctorGetScidFromErx instead rethrows. A prescription is sent in two steps:
 * DoctorSendScriptToErx fills the SCID, then DoctorSendScriptToErxBackground queues
 * DoctorSendScriptAndUpdateScriptErrors on the thread pool, which sends the message and saves the
 * outcome through DrugRepository.
 */
using System;
using System.Globalization;
using System.ServiceModel;
using Renmera.Common;
using RenleRio.Common;
using RenleRio.DB;

namespace RenleRio.WebService
{
    // ReSharper disable once InconsistentNaming
    public class Erx
    {
        /// <summary>
        /// PRESCRIBE_SCRIPT is the message type for new scripts sent through the background path.
        /// CANCEL_SCRIPT is used by both cancel methods.
        /// </summary>
        private const string PRESCRIBE_SCRIPT = "ERX001";
        private const string CANCEL_SCRIPT = "ERX023";

        /// <summary>
        /// Builds a buffered BasicHttpBinding with a 1 MiB message limit and a 15 second open
        /// timeout. receiveTimeoutSeconds changes only the receive timeout.
        /// </summary>
        private static eRxService.ScriptExchangeAdapterOutboundClient CreateErxClient(string server, string port, int receiveTimeoutSeconds = 15)
        {
            var binding = new BasicHttpBinding
            {
                Name = "BasicHttpBinding_IScriptExchangeAdapterOutbound",
                AllowCookies = false,
                BypassProxyOnLocal = false,
                MaxBufferSize = 1048576,
                MaxBufferPoolSize = 524288
            };
            // In buffered mode, WCF requires MaxReceivedMessageSize to equal MaxBufferSize, so it
            // is copied from that value rather than set separately.
            binding.MaxReceivedMessageSize = binding.MaxBufferSize;
            binding.UseDefaultWebProxy = true;
            // These quota values are parsed from strings into Int16, so each must stay within
            // 32767; 32183 and 4096 fit.
            binding.ReaderQuotas.MaxDepth = Convert.ToInt16("32", CultureInfo.InvariantCulture);
            binding.ReaderQuotas.MaxStringContentLength = binding.MaxBufferSize;
            binding.ReaderQuotas.MaxArrayLength = Convert.ToInt16("32183", CultureInfo.InvariantCulture);
            binding.ReaderQuotas.MaxBytesPerRead = Convert.ToInt16("4096", CultureInfo.InvariantCulture);
            binding.ReaderQuotas.MaxNameTableCharCount = Convert.ToInt16("32183", CultureInfo.InvariantCulture);
            binding.OpenTimeout = new TimeSpan(0, 0, 15);
            // TimeSpan takes hours, minutes, seconds: 15 gives 15 seconds, 120 gives 2 minutes.
            binding.ReceiveTimeout = new TimeSpan(0, receiveTimeoutSeconds / 60, receiveTimeoutSeconds % 60);

            // The endpoint path is fixed. Only the host and port come from the caller, and the
            // scheme is plain http.
            var endpointAdress = new EndpointAddress(
                    "http://" + server + ":" + port + "/StandardAdapterService.svc/outbound/basic");

            return new eRxService.ScriptExchangeAdapterOutboundClient(binding, endpointAdress);
        }

        // consent xml element when the value is not blank
        private static string GetConsentXmlWhenNotEmpty(string consentFlag, String elementName)
        {
            // A blank or whitespace flag produces no element, so that placeholder in the XML
            // template stays empty. A value of Y with ViewConsent gives
            // <ViewConsent>Y</ViewConsent>. The flag must not be null.
            return consentFlag.Trim() != "" ? "<" + elementName + ">" + consentFlag + "</"+ elementName + ">" : "";
        }

        /// <summary>
        /// Failures are logged and rethrown, so callers such as DoctorSendScriptToErx must catch
        /// them. Close errors in the finally block are swallowed, so they never replace the result
        /// or the original exception.
        /// </summary>
        public string DoctorGetScidFromErx(string entityId, string server, string port)
        {
            var client = CreateErxClient(server, port);
            
            string retScid = string.Empty;
            try
            {
                client.Open();
                retScid = client.GenerateSCIDWithSenderId(entityId);
            }
            catch (Exception ex)
            {
                ZedLog.LogError(ex, "DoctorGetScidFromErx");
                retScid = "";
                throw ex;
            }
            finally
            {
                try
                {
                    client.Close();
                }
                catch
                {
                }
            }

            return retScid;
        }

        //ERX465. scid is being generated only when doing Prescribe. This method should call the webservice and the result returned. 
        public string DoctorSendScriptToErx(ErxScript erxScript)
        {
            var ret = "";
            
            try
            {
                // A SCID is requested only when the script has none. It must be set before queuing
                // because the background message embeds it.
                if (string.IsNullOrEmpty(erxScript.Scid))
                    erxScript.Scid = DoctorGetScidFromErx(erxScript.EntityId, erxScript.Server, erxScript.ServerPort);

                // ERX-500&ERX-499 : Send the prescription details to eRx in the background
                string threadFail = DoctorSendScriptToErxBackground(erxScript);

                // Success here only means the work item was queued. The service outcome is stored
                // later by the background method through DrugRepository and is not returned.
                if (threadFail.Trim().Equals(""))
                    ret = "Success:" + erxScript.Scid;
                else
                {
                    ZedLog.LogError("DoctorSendScriptToErx threadFail:" + threadFail);
                    ret = threadFail;
                }
            }
            catch (Exception ex)
            {
                ZedLog.LogError(ex, "DoctorSendScriptToErx");
                // Any exception, including one rethrown by DoctorGetScidFromErx, is returned as
                // its message text.
                ret = ex.Message + "";
            }
            return ret;
        }

        private void DoctorSendScriptAndUpdateScriptErrors(object erxScriptInfo)
        {
            // The PrescriptionConsent and MedicationViewAccessConsent values are added to the xml string
            string scriptError = "";
            ErxScript erxScript = erxScriptInfo as ErxScript;
            eRxService.ErxAdapterMessage result = null;

            // This runs on a thread pool thread. It first sets the database session from DbPort,
            // ahead of the repository update at the end.
            SessionContext.SetDatabaseSessionAndServerPort(erxScript.DbPort);

            var client = CreateErxClient(erxScript.Server, erxScript.ServerPort, 15);

            try
            {
                // Placeholders: 0 is a fresh GUID, 1 the SCID, 2 the created date, 3 the prepared
                // content items inserted as raw XML, and 4 and 5 the consent elements, which may
                // be empty.
                string erxDetails = string.Format(@"<?xml version=""1.0"" encoding=""UTF-8""?>
                  <ePrescription xmlns:i=""http://www.w3.org/2001/XMLSchema-instance""  
                    xmlns=""http://erx.com.au/integration/v1"">
                    <SCID>{1}</SCID>
                    <GUID>{0}</GUID>
                    <CreatedDate>{2}</CreatedDate>
                    {4}  
                    {3}                    
                    {5}                                
                  </ePrescription>", Guid.NewGuid(), erxScript.Scid, erxScript.CreatedDate, erxScript.ContentItems, 
                        GetConsentXmlWhenNotEmpty(erxScript.NotificationConsent, "NotificationConsentFlag"), 
                        GetConsentXmlWhenNotEmpty(erxScript.MedViewConsent, "ViewConsent"));


                Renmera.Common.ZedLog.Log(Renmera.Common.LogCategory.Debug, "ERX.DoctorSendScriptToErxXML=" + erxDetails);


                result = client.SendErxMessageWithSenderId(erxDetails, erxScript.MessageType, Guid.NewGuid(),
                        erxScript.EntityId, "00000");

                string xml = result.Payload;

                // The payload decides the stored error text. A leading <xml or a success
                // OperationResult means no error. A leading stored for later delivery, in any
                // case, becomes Success: plus the payload. Anything else is kept whole as the
                // error.
                if (xml.StartsWith("<xml"))
                {
                    scriptError = "";
                }
                else if (xml.StartsWith("stored for later delivery",StringComparison.CurrentCultureIgnoreCase))
                    scriptError = "Success: " + xml;
                else if (xml.Contains("<OperationResult><Status>Success</Status>"))
                    scriptError = "";
                else
                    scriptError = xml;

            }
            catch (Exception ex)
            {
                ZedLog.LogError(ex, "DoctorSendScriptAndUpdateScriptErrors");
                // With no response, the exception message is used. The one exception is the
                // stored-for-later delivery failure, which becomes stored for later delivery|
                // followed by the SCID. If a response did arrive, its payload is used.
                if (result == null)
                {
                    if (ex.Message.Equals("The Message could not be delivered. It will be stored for later delivery."))
                    {
                        scriptError = "stored for later delivery|" + erxScript.Scid;
                    }
                    else
                        scriptError = ex.Message;
                }
                else
                    scriptError = result.Payload;
            }
            finally
            {
                try
                {
                    client.Close();
                }
                catch
                {
                }
            }
            // Runs after both a successful send and a caught failure, so the script's row receives
            // the outcome, with an empty string when nothing went wrong.
            DrugRepository.UpdateErxErrorsByScid(erxScript, scriptError);
        }

        public string DoctorSendScriptToErxBackground(ErxScript erxScript)
        {
            // The worker reads MessageType from this same script object, so it is set to the
            // prescribe code before queuing. This changes the caller's object.
            erxScript.MessageType = PRESCRIBE_SCRIPT;
            bool success = System.Threading.ThreadPool.QueueUserWorkItem(DoctorSendScriptAndUpdateScriptErrors, erxScript);
            
            if(success)
            {
                return "";
            }

            return "Error: Queuing ERX Script";
        }

        public string DoctorCancelScriptDrugToErx(string entityId, string createdDate, string scid, int sequence, string server, string port, 
            string medViewConsent, string notificationConsent)

        {
            string callResult;
            var client = CreateErxClient(server, port, 15);
            eRxService.ErxAdapterMessage result = null;

            // The cancel message carries a single item with the given sequence number and state
            // Cancelled. Consent elements are added only when non-blank.
            string erxDetails =
                string.Format(@"<?xml version=""1.0"" encoding=""UTF-8""?>
              <ePrescription xmlns:i=""http://www.w3.org/2001/XMLSchema-instance"" 
                    xmlns=""http://erx.com.au/integration/v1"">                                
                    <SCID>{1}</SCID>
                    <GUID>{0}</GUID> 
                    <CreatedDate>{2}</CreatedDate>
                    {4}
                    <Items>
                        <Item>
                           <Sequence>{3}</Sequence>
                           <State>Cancelled</State>
                        </Item>
                    </Items>                              
                    {5}
              </ePrescription>", Guid.NewGuid(), scid, createdDate, sequence,
                GetConsentXmlWhenNotEmpty(notificationConsent, "NotificationConsentFlag"), 
                GetConsentXmlWhenNotEmpty(medViewConsent, "ViewConsent"));

            try
            {
                Renmera.Common.ZedLog.Log(Renmera.Common.LogCategory.Debug, "ERX.DoctorCancelScriptDrugToErxXML=" + erxDetails);
                client.Open();
                result = client.SendErxMessageWithSenderId(erxDetails, CANCEL_SCRIPT, Guid.NewGuid(), entityId, "00000");
                // A null response is returned as an empty string. On an exception, the message
                // text is returned unless a response had already arrived.
                callResult = result != null ? result.Payload : "";
            }
            catch (Exception ex)
            {
                ZedLog.LogError(ex, "DoctorCancelScriptDrugToErx");
                callResult = result == null ? ex.Message : result.Payload;
            }
            finally
            {
                try
                {
                    client.Close();
                }
                catch
                {
                }
            }

            return callResult;

        }

        /// <summary>
        /// Unlike DoctorCancelScriptDrugToErx, this takes the whole script and sends its prepared
        /// content items instead of one cancelled sequence.
        /// </summary>
        public string DoctorCancelScriptDrugToNPDR(ErxScript erxScript)
        {
            // Uses the cancel code with the same template as the prescribe message, so the item
            // content comes entirely from ContentItems.
            erxScript.MessageType = CANCEL_SCRIPT;
            string callResult;
            eRxService.ErxAdapterMessage result = null;
            var client = CreateErxClient(erxScript.Server, erxScript.ServerPort, 15);

            try
            {
                string erxDetails = string.Format(@"<?xml version=""1.0"" encoding=""UTF-8""?>
                  <ePrescription xmlns:i=""http://www.w3.org/2001/XMLSchema-instance""  
                    xmlns=""http://erx.com.au/integration/v1"">
                    <SCID>{1}</SCID>
                    <GUID>{0}</GUID>
                    <CreatedDate>{2}</CreatedDate>
                    {4}  
                    {3}                    
                    {5}                                
                  </ePrescription>", Guid.NewGuid(), erxScript.Scid, erxScript.CreatedDate, erxScript.ContentItems,
                        GetConsentXmlWhenNotEmpty(erxScript.NotificationConsent, "NotificationConsentFlag"),
                        GetConsentXmlWhenNotEmpty(erxScript.MedViewConsent, "ViewConsent"));

                Renmera.Common.ZedLog.Log(Renmera.Common.LogCategory.Debug, "ERX.DoctorCancelScriptDrugToNPDR=" + erxDetails);
                result = client.SendErxMessageWithSenderId(erxDetails, erxScript.MessageType,
                    Guid.NewGuid(), erxScript.EntityId, "00000");
                callResult = result != null ? result.Payload : "";
            }
            catch (Exception ex)
            {
                ZedLog.LogError(ex, "DoctorCancelScriptDrugToNPDR");
                callResult = result == null ? ex.Message : result.Payload;
            }
            finally
            {
                try
                {
                    client.Close();
                }
                catch
                {
                }
            }

            return callResult;
        }

        //ERX-535 Implement the call to retreive the Notification list from eRx
        public string DoctorRequestNotificationListFromErx(string entityId, string server, string port)
        {
            string retVal;
            
            // This call alone waits up to 120 seconds for a reply; the other calls use 15.
            var client = CreateErxClient(server, port, 120);

            eRxService.ErxAdapterMessage result = null;
            string retScid = string.Empty;
            try
            {
                client.Open();
                // The SCID is used only in the stored-for-later return value below. It stays empty
                // if this call itself failed.
                retScid = client.GenerateSCIDWithSenderId(entityId);
                string erxDetails =
                    string.Format(@"<?xml version=""1.0"" encoding=""UTF-8""?>
                    <ePrescriptionNotificationRequest xmlns=""http://erx.com.au/integration/v1"">
                    <BatchSize>{0}</BatchSize>
                    </ePrescriptionNotificationRequest>", 10);

                Renmera.Common.ZedLog.Log(Renmera.Common.LogCategory.Debug, "ERX.DoctorRequestNotificationListFromErx Request=" + erxDetails);

                // Message type ERX007 carries the request with a BatchSize of 10.
                result = client.SendErxMessageWithSenderId(erxDetails, "ERX007",
                    Guid.NewGuid(), entityId, "00000");

                retVal = result.Payload;
                Renmera.Common.ZedLog.Log(Renmera.Common.LogCategory.Debug, "ERX.DoctorRequestNotificationListFromErx Response=" + retVal);
            }
            catch (Exception ex)
            {
                ZedLog.LogError(ex, "DoctorRequestNotificationListFromErx");
                // Unlike the cancel methods, exception text is returned with an Error: prefix. A
                // stored-for-later failure returns stored for later delivery| followed by the
                // SCID.
                if (result == null)
                {
                    if (ex.Message.Equals("The Message could not be delivered. It will be stored for later delivery."))
                    {
                        retVal = "stored for later delivery|" + retScid;
                    }
                    else
                        retVal = "Error:" + ex.Message.ToString();
                }
                else
                    retVal = result.Payload;
            }
            finally
            {
                try
                {
                    client.Close();
                }
                catch
                {
                }
            }

            return retVal;

        }

        //ERX-536 Implement the call to acknowledge to eRx that the PI has read the notifications
        public string DoctorSendNotificationAcknowledgementToErx(string entityId, string server, string port, string notificationBatchToken, string status)
        {
           
            string retVal;

            var client = CreateErxClient(server, port, 15);

            eRxService.ErxAdapterMessage result = null;
            string retScid = string.Empty;
            try
            {
                client.Open();
                retScid = client.GenerateSCIDWithSenderId(entityId);
                // The batch token is inserted as given inside NotificationBatchToken, and the
                // message is sent with type ERX047.
                string erxDetails =
                    string.Format(@"<?xml version=""1.0"" encoding=""UTF-8""?>
                    <ePrescriptionNotificationAck xmlns:i=""http://www.w3.org/2001/XMLSchema-instance"" xmlns=""http://erx.com.au/integration/v1"">
                        <NotificationBatchToken>{0}</NotificationBatchToken>
                    </ePrescriptionNotificationAck>", notificationBatchToken);

                Renmera.Common.ZedLog.Log(Renmera.Common.LogCategory.Debug, "ERX.DoctorSendNotificationAcknowledgementToErx=" + erxDetails);

                result = client.SendErxMessageWithSenderId(erxDetails, "ERX047",
                    Guid.NewGuid(), entityId, "00000");

                retVal  = result.Payload;
            }
            catch (Exception ex)
            {
                ZedLog.LogError(ex, "DoctorSendNotificationAcknowledgementToErx");
                if (result == null)
                {
                    // Failures map to return values in the same way as in
                    // DoctorRequestNotificationListFromErx.
                    if (ex.Message.Equals("The Message could not be delivered. It will be stored for later delivery."))
                    {
                        retVal = "stored for later delivery|" + retScid;
                    }
                    else
                        retVal = "Error:" + ex.Message.ToString();
                }
                else
                    retVal = result.Payload;
            }
            finally
            {
                try
                {
                    client.Close();
                }
                catch
                {
                }
            }
            return retVal;
        }
    }
}
