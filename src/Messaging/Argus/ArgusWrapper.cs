/*
 * Wraps a generated SOAP client for a secure messaging web service. Constructing the wrapper opens
 * a session, and every later call except GetErrorDetail and InvokeSendReceive sends that session
 * id; Dispose ends the session and closes the channel. Address lookups run from an HPI-O through
 * ListAddresses to an address-book key, then through GetAddress, which deserializes the reply XML
 * into ArgusService objects. The QueueHL7Document and QueueCdaPackage methods first check each
 * given address-book key with GetAddress, then parse the reply as a message identifier or an
 * error, and throw ArgusSendException when no identifier is found. GetMessageStatus turns a status
 * reply into one ArgusSMDMessageStatus per message element.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Xml.XPath;
using RenleRio.WebService;
using Renmera.Common;
using RenleRio.ArgusWebService;

// ReSharper disable InconsistentNaming

namespace RenleRio.Messaging.Argus 
{
    /// <summary>
    /// Holds one server session per instance. The session id is set once in Init and never changes
    /// afterwards, so an instance is only usable once its constructor has returned.
    /// </summary>
    public class ArgusWrapper : IDisposable
    {

        /// <summary>
        /// Session token from initialise, with the sessionid tags stripped and the text lowercased
        /// and trimmed. It is the first argument of most service calls.
        /// </summary>
        private string _sessionId;
        /// <summary>
        /// Typed as the service interface but built as the generated client class, so Init and
        /// Dispose cast it to ICommunicationObject to close or abort the channel.
        /// </summary>
        private RenleRio.ArgusWebService.ArgusWebServiceAPI _argus = null;

     
        /// <summary>
        /// Takes only the username, password and URI from the connection detail. It connects
        /// immediately, so construction itself can throw.
        /// </summary>
        public ArgusWrapper(ArgusConnectionDetail connectionDetail)
        {
            Init(connectionDetail.Username, connectionDetail.Password, connectionDetail.Uri);
        }

        /// <summary>
        /// Behaves like the other constructor. Only an empty uri takes the local default endpoint;
        /// a null uri is passed on as given.
        /// </summary>
        public ArgusWrapper(string username, string password, string uri)
        {
            Init(username, password, uri);
        }

        /// <summary>
        /// Builds the binding and client, then opens a session. On any failure the client is
        /// aborted before the exception leaves, so no half-open channel is kept.
        /// </summary>
        private void Init(string username, string password, string uri)
        {
            // Only the exact empty string triggers the default; whitespace or null is used
            // unchanged.
            if (string.Empty == uri)
                uri = "http://localhost:60000/ArgusWebServiceAPI/ArgusWebServiceAPI";

            var basicHttpBinding = new BasicHttpBinding
            {
                Name = "ArgusWebServiceAPIPortBinding"
            };

            var endpointAddress = new EndpointAddress(uri);

            // Opening the connection may take up to 30 seconds. SendTimeout bounds each whole call
            // at 5 minutes, including queue calls that carry large documents.
            basicHttpBinding.OpenTimeout = new TimeSpan(0, 0, 30);
            basicHttpBinding.SendTimeout = new TimeSpan(0, 5, 0);
            // Lets reply strings up to 1,048,576 characters (1024 × 1024) be read; a longer string
            // content in a reply fails to be read.
            basicHttpBinding.ReaderQuotas.MaxStringContentLength = 1048576; // 1 meg

            // The client is created before the try block, so the catch blocks below can always
            // abort it.
            _argus = new RenleRio.ArgusWebService.ArgusWebServiceAPIClient(basicHttpBinding, endpointAddress);

            try
            {
                var args = new initialiseRequest(new initialiseRequestBody(username, password));
                _sessionId = _argus.initialise(args).Body.@return;
                // Lowercasing first makes the tag removal case-insensitive, but the id itself is
                // lowercased too: "<SessionId>AB12</SessionId>" becomes "ab12".
                _sessionId = _sessionId.ToLower().Replace("<sessionid>", "").Replace("</sessionid>", "").Trim();
            }
            catch (EndpointNotFoundException ee)
            {
                // Only EndpointNotFoundException is translated here. Other failures, including a
                // null return from initialise, escape unwrapped; either way the client is aborted.
                ((ICommunicationObject)_argus).Abort();
                throw new ArgusConnectionFailureException(string.Format("Could not connect to Argus at {0}\n", uri), ee);
            }
            catch
            {
                ((ICommunicationObject)_argus).Abort();
                throw;
            }
        }

        /// <summary>
        /// Disconnects, then closes the client's channel, or aborts it when the disconnect fails.
        /// </summary>
        public void Dispose()
        {
            var channel = _argus as ICommunicationObject;
            try
            {
                // Disconnect runs before Close because it needs the open channel. If either call
                // throws, the channel is aborted and the exception is rethrown, so Dispose itself
                // can throw.
                Disconnect();
                if (channel != null) channel.Close();
            }
            catch
            {
                if (channel != null) channel.Abort();
                throw;
            }
        }

        public bool Disconnect()
        {
            // Sends the stored session id. The field is not cleared afterwards.
            var args = new disconnectFromAPIRequest(new disconnectFromAPIRequestBody(_sessionId));
            var r = _argus.disconnectFromAPI(args);
            return r.Body.@return;
        }

        /// <summary>
        /// Turns a numeric error code, such as the non-zero result of InvokeSendReceive, into the
        /// service's text. No session id is sent.
        /// </summary>
        public string GetErrorDetail(int error)
        {
            var args = new getErrorDetailRequest(new getErrorDetailRequestBody(error));
            var r = _argus.getErrorDetail(args);
            return r.Body.@return;
        }

        /// <summary>
        /// Returns the raw XML list of address fields. ArgusFieldXmlToPipeString can flatten it
        /// into a pipe-joined string.
        /// </summary>
        public string GetAddressFieldList()
        {
            var args = new getAddressFieldListRequest(new getAddressFieldListRequestBody(_sessionId));
            var r = _argus.getAddressFieldList(args);
            return r.Body.@return;
        }

        /// <summary>
        /// Registers four service categories in one call. It returns true only if there are exactly
        /// four result elements and each of them reports "registered OK" or "already registered".
        /// Every failure, exceptions included, is logged and returns false instead of throwing.
        /// </summary>
        public bool UpdateArgusServiceCategories()
        {
            // Categories are sent pipe-separated, as A|B|C|D. The count of four here must match
            // the result count checked below.
            string categoriesName = MessagingServiceCategory.Hl7MdmCdaDischargeSummary + "|" +
                                    MessagingServiceCategory.Hl7MdmCdaEreferral + "|" +
                                    MessagingServiceCategory.Hl7MdmCdaSpecialistLetter + "|" +
                                    MessagingServiceCategory.Hl7SecureMessageAcknowledgement;

            string xmlResult = "";
            try
            {
                var updateCategories = new updateArgusServiceCategoriesRequest(new updateArgusServiceCategoriesRequestBody(_sessionId, categoriesName, true, ""));

                xmlResult = _argus.updateArgusServiceCategories(updateCategories).Body.@return;

                // An <error> tag found after the first character counts as a service-level
                // failure. The reply is logged before any XML parsing.
                if (xmlResult.IndexOf("<error>", StringComparison.Ordinal) > 0)
                {
                    ZedLog.Log(LogCategory.Application, string.Format("ERROR UpdateArgusServiceCategories result XML: {0}", xmlResult));
                    return false;
                }
                
                // Malformed XML throws here; the catch below logs it and returns false.
                XDocument doc = XDocument.Parse(xmlResult);
                string[] results = doc.Descendants("result").Select(field => field.Value).ToArray();
            
                // One result element is expected per category sent, so any other count, including
                // zero, is treated as failure.
                if (results.Length != 4)
                {
                    ZedLog.Log(LogCategory.Application, string.Format("ERROR UpdateArgusServiceCategories result XML: {0}", xmlResult));
                    return false;
                }

                bool sucess = true;
                for (int i = 0; i < results.Length; i++)
                {
                    // The text is uppercased before comparing, so case in the reply does not
                    // matter, but wording and punctuation must match exactly, final full stop
                    // included.
                    if (!results[i].ToUpper().Equals("SUCCESS: SERVICE CATEGORY REGISTERED OK.") &&
                        !results[i].ToUpper().Equals("SUCCESS: SERVICE CATEGORY IS ALREADY REGISTERED."))
                    {
                        sucess = false;
                    }
                }

                if (!sucess)
                {
                    ZedLog.Log(LogCategory.Application, string.Format("ERROR Adding service categorie(s) {0}", xmlResult));
                }
                
                return sucess;

            }
            catch (Exception e)
            {
                // xmlResult is still empty here when the service call itself threw.
                ZedLog.Log(LogCategory.Application, string.Format("UpdateArgusServiceCategories result XML: {0} ERROR:{1}", xmlResult, e));
                return false;
            }
        }

        public string GetAddressXml(string addressBookId, string[] returnFields)
        {
            if (returnFields != null && returnFields.Length > 0)
            {
                string fields = string.Join("|", returnFields);
            }
            else
            {
                //Get a list of all fields if we are not sent a list.
                ArgusFieldXmlToPipeString(GetAddressFieldList());
            }

            // Fixed pipe-separated field list sent with every getAddress request: the service
            // foreign key and the ELS interaction URL, type and service category.
            string _returnFields = "service_foreign_key|interaction_els_url|interaction_els_type|interaction_service_category"; 
            
            var args = new getAddressRequest(new getAddressRequestBody(_sessionId, addressBookId, _returnFields, ""));
            var r = _argus.getAddress(args);
            string result = r.Body.@return;

            return result;
        }

        /// <summary>
        /// Looks up one entry with an empty field list. It returns the first deserialized service
        /// or null, and throws ArgumentException when the reply contains an error tag.
        /// </summary>
        public ArgusService GetAddress(string addressBookId)
        {
            var arr = new string[] { };
            return GetAddress(addressBookId, arr);
        }


        public ArgusService GetAddress(string addressBookId, string[] returnFields)
        {
            string result = GetAddressXml(addressBookId, returnFields);
      
            // The substring "<error" at any position marks a failed lookup. The raw reply is kept
            // as the message of the inner exception.
            if (result.IndexOf("<error", StringComparison.Ordinal) >= 0)
                throw new ArgumentException(string.Format("Address {0} not found.", addressBookId), new Exception(result));

            var services = DeserializeArgusAddressXml(result);
            // Only the first service is returned. The result is null when the reply held no
            // service element.
            return services.Services != null && services.Services.Length > 0 ? services.Services[0] : null;

        }

        /// <summary>
        /// Deserializes address XML into ArgusServices with XmlSerializer. Malformed or unexpected
        /// XML makes Deserialize throw InvalidOperationException. ListAddresses and GetAddress both
        /// use it.
        /// </summary>
        internal static ArgusServices DeserializeArgusAddressXml(string xml)
        {
    
            ArgusServices services;
            using (var reader = new StringReader(xml))
            {
                var serializer = new XmlSerializer(typeof(ArgusServices));
                services = (ArgusServices)serializer.Deserialize(reader);
            }

            return services;
        }

  

        /// <summary>
        /// Joins the text of every field element in document order with pipes:
        /// "&lt;fields&gt;&lt;field&gt;a&lt;/field&gt;&lt;field&gt;b&lt;/field&gt;&lt;/fields&gt;"
        /// gives "a|b". No field elements give an empty string.
        /// </summary>
        private static string ArgusFieldXmlToPipeString(string fieldList)
        {
            if (fieldList == null) throw new ArgumentNullException(nameof(fieldList));

            XDocument doc = XDocument.Parse(fieldList);
            string[] results = doc.Descendants("field").Select(field => field.Value).ToArray();
            string concatenated = string.Join("|", results);

            return concatenated;
        }
    
        /// <summary>
        /// Passes each search argument straight through and returns the raw XML reply without
        /// checking it for errors.
        /// </summary>
        public string ListAddressesRaw(string searchOrgName, string searchSuburbsAndPostcodes, bool searchSurroundingSuburbs, 
            string searchServiceCategoryName, string searchPracLastName, string searchPracFirstName, string searchPracSpeciality, bool searchSimilarName, 
            string searchHsdId, string searchEIdType, string searchEIdValue, string returnLastUpdatedSince, bool searchOnline, int returnMaxResults, int startPosition)
        {

            var r = _argus.listAddresses(new listAddressesRequest(
                new listAddressesRequestBody(_sessionId, searchOrgName, searchSuburbsAndPostcodes, searchSurroundingSuburbs,
                    searchServiceCategoryName, searchPracLastName, searchPracFirstName, searchPracSpeciality, searchSimilarName,
                    searchHsdId, searchEIdType, searchEIdValue, returnLastUpdatedSince, searchOnline, returnMaxResults,
                    startPosition, "")));

            return r.Body.@return;
        }

        /// <summary>
        /// Makes the same call as ListAddressesRaw, with the arguments taken from a parameter
        /// object. The reply is not checked for errors either.
        /// </summary>
        public string ListAddressesToXmlString(ArgusListAddressesParameters param)
        {
            var r = _argus.listAddresses(new listAddressesRequest(
                new listAddressesRequestBody(_sessionId,
                    param.SearchOrgName,
                    param.SearchSuburbsAndPostcodes,
                    param.SearchSurroundingSuburbs,
                    param.SearchServiceCategoryName,
                    param.SearchPracLastName,
                    param.SearchPracFirstName,
                    param.SearchPracSpeciality,
                    param.SearchSimilarName,
                    param.SearchHsdId,
                    param.SearchEIdType,
                    param.SearchEIdValue,
                    param.ReturnLastUpdatedSince,
                    param.SearchOnline,
                    param.ReturnMaxResults,
                    param.StartPosition,
                    "")));

            return r.Body.@return;
        }

        /// <summary>
        /// Unlike the raw variants, this overload throws ArgusAddressNotFoundException when the
        /// reply contains "&lt;error". Otherwise it returns the deserialized services, or an empty
        /// array when there are none, never null.
        /// </summary>
        public ArgusService[] ListAddresses(string searchOrgName, string searchSuburbsAndPostcodes, bool searchSurroundingSuburbs,
        string searchServiceCategoryName, string searchPracLastName, string searchPracFirstName, string searchPracSpeciality, bool searchSimilarName,
        string searchHsdId, string searchEIdType, string searchEIdValue, string returnLastUpdatedSince, bool searchOnline, int returnMaxResults, int startPosition)
        {
            //Prepare the parameters
            var r = _argus.listAddresses(new listAddressesRequest(
                new listAddressesRequestBody(_sessionId,
                    searchOrgName,
                    searchSuburbsAndPostcodes,
                    searchSurroundingSuburbs,
                    searchServiceCategoryName,
                    searchPracLastName,
                    searchPracFirstName,
                    searchPracSpeciality,
                    searchSimilarName,
                    searchHsdId,
                    searchEIdType,
                    searchEIdValue,
                    returnLastUpdatedSince,
                    searchOnline,
                    returnMaxResults,
                    startPosition,
                    "")));

            var result = r.Body.@return;
            // Any error reply, not only a missing address, is reported as not found.
            if (result.IndexOf("<error", StringComparison.Ordinal) >= 0)
                throw new ArgusAddressNotFoundException("Address not found." );

            var services = DeserializeArgusAddressXml(result);
            return services.Services ?? new ArgusService[0];
        }

        /// <summary>
        /// Identifier kinds accepted by the EID search. GetSearchEidType maps each kind to the text
        /// the service receives.
        /// </summary>
        public enum EidSearchType
        {
            HpiO,
            HpiI
        }

        /// <summary>
        /// Maps HpiO to "HPI-O" and HpiI to "HPI-I". A value outside the enum yields an empty
        /// string, not an error.
        /// </summary>
        string GetSearchEidType(EidSearchType searchEIdType)
        {
            string result = "";
            switch (searchEIdType)
            {
                case EidSearchType.HpiO:
                    result = "HPI-O";
                    break;
                case EidSearchType.HpiI:
                    result = "HPI-I";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Searches by one electronic identifier, with every other text filter null and the name
        /// and suburb flags false. A not-found error is rethrown with the identifier type and value
        /// in its message, and the original is kept as the inner exception.
        /// </summary>
        internal ArgusService[] ListAddresses(EidSearchType searchEIdType, string searchEIdValue, bool searchOnline, int returnMaxResults, int startPosition)
        {
            try
            {
                var result = ListAddresses(null, null, false, null, null, null, null, false, null,
                                            GetSearchEidType(searchEIdType), searchEIdValue, null,
                                            searchOnline, returnMaxResults, startPosition);

                return result;
            }
            catch (ArgusAddressNotFoundException e )
            {
                // The enum prints by name, e.g. "HpiO Address '123' not found".
                throw new ArgusAddressNotFoundException(searchEIdType + " Address '" + searchEIdValue + "' not found", e);
            }
        }


        /// <summary>
        /// Pulls a bare identifier out of a composite value that carries "^ISO" after its first
        /// character. Any other value comes back unchanged.
        /// </summary>
        public string ExtractHPIO(string recipientHpiO)
        {
            if (recipientHpiO.IndexOf("^ISO") > 0)
            {
                // Keeps the text after the last dot. For "a.b.123^X^ISO" that is "123^X^ISO",
                // which the return below cuts to "123".
                string hpio = recipientHpiO.Substring(recipientHpiO.LastIndexOf(".") + 1);
                // A value that ends in a dot leaves nothing after it, so the input is returned
                // whole.
                if (hpio.Length.Equals(0))
                {
                    return recipientHpiO;
                }
                // The identifier ends at the first component separator. This throws if "^ISO"
                // appears only before the last dot.
                return hpio.Substring(0, hpio.IndexOf('^'));
            }
            else
            {
                return recipientHpiO;
            }
        }

        /// <summary>
        /// Resolves the recipient to an address-book key after ExtractHPIO, checking the service
        /// category. The sender, if given, is resolved by HPI-O alone without a category check. The
        /// line endings are then normalized and the document is queued.
        /// </summary>
        public ArgusMessageIdentifier QueueHL7DocumentByHpiO(string recipientHpiO, string senderHpiO, string recipientServiceCategory, string attachment)
        {
            string recipientAddressBookId = GetArgusAddressBookIdByHpiOAndServiceCategory(ExtractHPIO(recipientHpiO), recipientServiceCategory);

            // With no sender HPI-O the key stays null and is sent as null.
            string senderAddressBookId = null;
            if (!string.IsNullOrEmpty(senderHpiO))
                senderAddressBookId = GetArgusAddressBookIdByHpiO(senderHpiO);

            // Turns each bare LF into CRLF and leaves existing CRLF pairs alone: "A\nB\r\nC"
            // becomes "A\r\nB\r\nC".
            string clean = Regex.Replace(attachment, @"(?<!\r)\n", "\r\n");

            return QueueHL7DocumentByAddressBookId(recipientAddressBookId, senderAddressBookId, recipientServiceCategory, clean);
        }

        /// <summary>
        /// Each non-empty key is checked first with GetAddress, which throws ArgumentException on
        /// an error reply. A bad key therefore fails before anything is queued.
        /// </summary>
        public ArgusMessageIdentifier QueueHL7DocumentByAddressBookId(string recipientAddressBookId, string senderAddressBookId, string recipientServiceCategory, string attachment)
        {
            if (!string.IsNullOrEmpty(recipientAddressBookId))
                GetAddress(recipientAddressBookId);
            if (!string.IsNullOrEmpty(senderAddressBookId))
                GetAddress(senderAddressBookId);

            ArgusMessageIdentifier result = null;
            ArgusError error = null;
            // The attachment is sent as UTF-8 bytes.
            var r = _argus.queueHL7Document(new queueHL7DocumentRequest(new queueHL7DocumentRequestBody(_sessionId, recipientAddressBookId, recipientServiceCategory, senderAddressBookId, Encoding.UTF8.GetBytes(attachment), null)));
     
            // The finally block makes sure every unparsable reply throws. When neither an
            // identifier nor an error can be parsed, the generic "can't parse" exception is
            // raised; a parsed error keeps its own error-description exception.
            try
            {
                // A reply that parses as a message identifier is returned as is. Only otherwise is
                // it tried as an error.
                result = ArgusMessageIdentifier.TryParseArgusMessageIdentifier(r.Body.@return);
                if (result == null)
                {
                    error = ArgusError.TryParseArgusError(r.Body.@return);
                    if (error != null)
                        throw new ArgusSendException("Error sending HL7 via ArgusSMD - " + error.Description);
                }
            }
            finally
            {
                if (result == null && error == null)
                    throw new ArgusSendException("Error sending HL7 via Argus SMD - can't parse response " + r.Body.@return);
            }
            return result;
        }

        /// <summary>
        /// Queues a CDA package after the same key checks as the HL7 path. Dates are written
        /// day/month/year in the invariant culture, so 3 March 1980 becomes "03/03/1980", and a
        /// missing report date is sent as an empty string.
        /// </summary>
        public ArgusMessageIdentifier QueueCdaPackage(string patientTitle, string patientFirstName, string patientLastName, DateTime patientDob,
                                                        string packageDocumentId, string packageDocumentType, string packageSegmentLabels, DateTime? packageReportDate, bool wrapCdaPackageInHl7, byte[] documentCdaPackage,
                                                        string recipientAddressBookId, string recipientOrganisationName,
                                                        string recipientServiceCategory, string recipientName, string senderName, string senderAddressBookId)
        {
            if (!string.IsNullOrEmpty(recipientAddressBookId))
                GetAddress(recipientAddressBookId);
            if (!string.IsNullOrEmpty(senderAddressBookId))
                GetAddress(senderAddressBookId);

            // The arguments follow the request body's positional order. Note that recipientName
            // comes before recipientServiceCategory there, the reverse of this method's parameter
            // order.
            var request = new queueCDAPackageRequest { Body = new queueCDAPackageRequestBody(
                _sessionId, 
                patientTitle, patientFirstName, patientLastName, patientDob.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture), 
                packageDocumentId, packageDocumentType, packageSegmentLabels, packageReportDate.HasValue ? packageReportDate.Value.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) : "",
                wrapCdaPackageInHl7, 
                documentCdaPackage, 
                recipientAddressBookId, recipientOrganisationName, 
                recipientName, 
                recipientServiceCategory, 
                senderName, senderAddressBookId,
                null)};

            var r =  _argus.queueCDAPackage(request);

            ArgusMessageIdentifier result = null;
            ArgusError error = null;
            // Reply handling matches QueueHL7DocumentByAddressBookId. A parsed identifier is
            // returned; a parsed error or an unparsable reply throws ArgusSendException.
            try
            {
                result = ArgusMessageIdentifier.TryParseArgusMessageIdentifier(r.Body.@return);
                if (result == null)
                {
                    error = ArgusError.TryParseArgusError(r.Body.@return);
                    if (error != null)
                        throw new ArgusSendException("Error sending CDA via ArgusSMD - " + error.Description);
                }
            }
            finally
            {
                if (result == null && error == null)
                    throw new ArgusSendException("Error sending CDA via Argus SMD - can't parse response " + r.Body.@return);
            }
            return result;
        }

        /// <summary>
        /// Unpacks the parameter object into the positional overload. Unset fields go through as
        /// their defaults: null, false, or DateTime.MinValue for the date of birth.
        /// </summary>
        public ArgusMessageIdentifier QueueCdaPackage(ArgusCdaSendParameters param)
        {
            return QueueCdaPackage(
                param.PatientTitle,
                param.PatientFirstName,
                param.PatientLastName,
                param.PatientDob,
                param.PackageDocumentId,
                param.PackageDocumentType,
                param.PackageSegmentLabels,
                param.PackageReportDate,
                param.WrapCdaPackageInHl7,        
                param.DocumentCdaPackage,        
                param.RecipientAddressBookId,
                param.RecipientOrganisationName,
                param.RecipientServiceCategory,
                param.RecipientName,
                param.SenderName,
                param.SenderAddressBookId);
        }

        /// <summary>
        /// Shortcut that always wraps the package in HL7. Title, document id, segment labels,
        /// report date, organisation, recipient and sender names and the sender key are left unset.
        /// </summary>
        public ArgusMessageIdentifier QueueCdaPackage(string patientFirstName, string patientLastName, DateTime patientDOB,
          string packageDocumentType, byte[] cdaPackage, string recipientAddressBookId, string recipientServiceCategory)
        {
            ArgusCdaSendParameters pms = new ArgusCdaSendParameters()
            {
                PatientFirstName = patientFirstName,
                PatientLastName = patientLastName,
                PatientDob = patientDOB,
                PackageDocumentType = packageDocumentType,
                WrapCdaPackageInHl7 = true,
                DocumentCdaPackage = cdaPackage,
                RecipientAddressBookId = recipientAddressBookId,
                RecipientServiceCategory = recipientServiceCategory
            };
            return QueueCdaPackage(pms);
        } 

        /// <summary>
        /// Asks the service to run a send/receive cycle, sending no session id. A non-zero return
        /// code is turned into text through GetErrorDetail; an empty string means zero.
        /// </summary>
        public string InvokeSendReceive()
        {
            var result = _argus.invokeSendReceive(new invokeSendReceiveRequest());
            var error = result.Body.@return;
            if (error != 0)
                return GetErrorDetail(error);
            return string.Empty;
        }


        /// <summary>
        /// Searches online entries for the HPI-O, asking for one result starting at position 1. It
        /// returns that entry's service foreign key, or null when nothing matched. An error reply
        /// throws ArgusAddressNotFoundException instead.
        /// </summary>
        public string GetArgusAddressBookIdByHpiO(string hpiO)
        {
            string addressId = null;

            var services = ListAddresses(EidSearchType.HpiO, hpiO, true, 1, 1);
            if (services.Length > 0)
            {
                addressId = services[0].ServiceForeignKey;
            }
               
            return addressId;
        }

        /// <summary>
        /// Turns an HPI-O into an address-book key. When serviceCategory is given, one of the
        /// organisation's ELS interactions must offer that category.
        /// </summary>
        public string GetArgusAddressBookIdByHpiOAndServiceCategory(string hpiO, string serviceCategory)
        {
            string addressId = null;

            var argusAddressBookId = GetArgusAddressBookIdByHpiO(hpiO);
            var organisation = GetAddress(argusAddressBookId);

            // A null organisation means the lookup reply held no service, and it is reported as
            // lacking the category.
            if (organisation == null)
            {
                throw new ArgusAddressNotFoundException("HPI-O " + hpiO + " does not support ServiceCategory '" + serviceCategory + "'");
            }

            // An organisation without Ids has no interactions to match against.
            if (organisation == null || organisation.Ids == null || organisation.Ids.Length <= 0)
            {
                throw new ArgusAddressNotFoundException("HPI-O " + hpiO + " does not have ELS interactions");
            }

            // An empty serviceCategory skips the check and returns the organisation key.
            if (!string.IsNullOrEmpty(serviceCategory))
            {
                // Within one id the inner loop stops at the first hit. The addressId check keeps
                // later ids from matching again. The key returned is the organisation's, not the
                // interaction's.
                foreach (var id in organisation.Ids)
                {
                    if (id != null && id.Interactions != null && id.Interactions.Length > 0)
                    {
                        //each one may have many interactions
                        foreach (ArgusInteraction interaction in id.Interactions)
                        {
                            //Check interaction.ServiceCategory, if it matches then set addressBookID=organisation.ServiceForeignKey
                            //We want the first one that matches; a "%" in serviceCategory stands for any text (e.g. "GP %").
                            if (addressId == null && Regex.IsMatch(interaction.ServiceCategory, Regex.Escape(serviceCategory).Replace("%", ".*"), RegexOptions.IgnoreCase))
                            {
                                // The pattern is not anchored and ignores case, so it matches
                                // anywhere in the category: "letter" matches "Specialist Letter",
                                // and "GP %" matches any category containing "GP ".
                                addressId = organisation.ServiceForeignKey; 
                                break;
                            }
                        }
                    }
                }

                if (addressId == null)
                {
                    throw new ArgusAddressNotFoundException("HPI-O " + hpiO + " does not support ServiceCategory '" + serviceCategory + "'");
                }
            }
            else
            {
                // Without a category filter, the organisation key is returned as long as it has at
                // least one id.
                addressId = organisation.ServiceForeignKey;
            }

            return addressId;
        }

        /// <summary>
        /// Joins the message ids with pipes, so ["a","b"] gives "a|b", and queries them in one
        /// call. The statuses come back as new objects and the passed list is not updated.
        /// </summary>
        public List<ArgusSMDMessageStatus> GetMessageStatusList(List<ArgusSMDMessageStatus> messagesStatus)
        {
            String messageIds = string.Join("|", messagesStatus.Select(s => s.MessageId).ToArray());
            return GetMessageStatus(messageIds);
        }

        /// <summary>
        /// Returns the text of the single message_messagestatus element, or "ERROR" when there are
        /// none or several. Malformed XML throws from Parse.
        /// </summary>
        private string parseArgusStatusFromXML(string messageDescXML)
        {
            XDocument doc = XDocument.Parse(messageDescXML);
            string[] results = doc.Descendants("message_messagestatus").Select(field => field.Value).ToArray();

            if (results.Length.Equals(1)) return results[0];
            return "ERROR";
        }

        /// <summary>
        /// Returns the single description element's text, or "UNDEFINED ERROR" for none or several.
        /// Parse runs before the try, so malformed XML still throws.
        /// </summary>
        private string parseArgusStatusErrorDesc(string messageDescXML)
        {
            string result;
            XDocument doc = XDocument.Parse(messageDescXML);
            try
            {
                string[] results = doc.Descendants("description").Select(field => field.Value).ToArray();

                if (results.Length.Equals(1)) result = results[0];
                else result = "UNDEFINED ERROR";
        
            }
            catch (Exception e)
            {
                ZedLog.Log(LogCategory.Application, string.Format("ERROR Retrieving status from Argus result XML: {0} Error:{1}", messageDescXML, e.Data));
                result = "UNDEFINED ERROR";
            }
            return result;
       }


        /// <summary>
        /// Queries one or more pipe-separated message ids, passing "Simple" as the mode. It returns
        /// one status per message element directly under the reply's root. A blank id string or a
        /// blank reply gives an empty list.
        /// </summary>
        public List<ArgusSMDMessageStatus> GetMessageStatus(string messageId)
        {
            ArgusSMDMessageStatus messageStatusResult = null;
            List<ArgusSMDMessageStatus> messagesStatus = new List<ArgusSMDMessageStatus>();

            //If no messageIds return empty list
            if (messageId.Trim().Equals(string.Empty))
                return messagesStatus;

            //Call Argus
            var r = _argus.getMessageStatus(new getMessageStatusRequest(new getMessageStatusRequestBody(_sessionId, messageId, "Simple", "")));
            var result = r.Body.@return;

            //Parse result
            if (result.Trim() != "")
            {
                // Malformed reply XML throws here and is not caught.
                var doc = XDocument.Parse(result);
                //If there are no elements
                if (doc.Elements().Equals(null) || doc.Elements().Count() < 1)
                {
                    return messagesStatus;
                }
                // Only the first root element's direct children are read. Children with other
                // names are skipped.
                var root = doc.Elements().ElementAt(0);

                foreach (XElement messageStatus in root.Nodes())
                {
                    if (messageStatus.Name.LocalName.Equals("message"))
                    {
                        //Got a message            
                        messageStatusResult = new ArgusSMDMessageStatus();
                        // Each status carries its own message id; a reply without one gets the id string that was sent.
                        messageStatusResult.MessageId = (string)messageStatus.Element("message_messageid") ?? messageId;

                        //Get status code:
                        string statusFieldVal = parseArgusStatusFromXML(messageStatus.ToString());
                        // Maps the status text through setMessageStatusByDescription on
                        // ArgusSMDMessageStatus. The "ERROR" fallback from a missing or repeated
                        // status element goes through the same mapping.
                        messageStatusResult.setMessageStatusByDescription(statusFieldVal);
                        
                        // Only an ERROR status gets a reason, read from the message's description
                        // element.
                        if (messageStatusResult.MessageStatus.Equals(ArgusStatus.ERROR))
                        {
                            messageStatusResult.MessageStatusReason = parseArgusStatusErrorDesc(messageStatus.ToString());
                        }
                        if (messageStatusResult != null)
                            messagesStatus.Add(messageStatusResult);
                    }

                }
            }
            return messagesStatus;
        }

    }

    /// <summary>
    /// Field holder for the parameter-object QueueCdaPackage overload. Each field maps one-to-one
    /// to a positional argument of the full overload.
    /// </summary>
    public class ArgusCdaSendParameters
    {
        public string PatientTitle;
        public string PatientFirstName;
        public string PatientLastName;
        public DateTime PatientDob;
        public string PackageDocumentId;
        public string PackageDocumentType;
        public string PackageSegmentLabels;
        public DateTime? PackageReportDate;
        public bool WrapCdaPackageInHl7;
        public byte[] DocumentCdaPackage;
        public string RecipientAddressBookId;
        public string RecipientOrganisationName;
        public string RecipientServiceCategory;
        public string RecipientName;
        public string SenderName;
        public string SenderAddressBookId;
    }

    /// <summary>
    /// Field holder for ListAddressesToXmlString. Its fields are sent in the same order as
    /// ListAddressesRaw's parameters.
    /// </summary>
    public class ArgusListAddressesParameters
    {
        public string SearchOrgName;
        public string SearchSuburbsAndPostcodes;
        public bool SearchSurroundingSuburbs;
        public string SearchServiceCategoryName;
        public string SearchPracLastName;
        public string SearchPracFirstName;
        public string SearchPracSpeciality;
        public bool SearchSimilarName;
        public string SearchHsdId;
        public string SearchEIdType;
        public string SearchEIdValue;
        public string ReturnLastUpdatedSince;
        public bool SearchOnline;
        public int ReturnMaxResults;
        public int StartPosition;
    }

    /// <summary>
    /// Holds plain SMTP settings. Every field, the port included, is a string that starts out
    /// empty.
    /// </summary>
    internal class MailDetails
    {
        public string smtpServer = "";
        public string smtpServerPort = "";
        public string senderAddress =  "";
        public string subject = "";
        public string body = "";
        public string toAddresses = "";
    }   
}
