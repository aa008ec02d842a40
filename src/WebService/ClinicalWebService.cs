/*
 * Exposes the WCF service operations that plugins call for clinical work. They build CDA documents
 * and render them as HTML, queue documents for PCEHR upload, make prescription calls through Erx,
 * look up addresses and send HL7 through ArgusWrapper, and run PCEHR and ELS queries. Many
 * operations first select the database instance with
 * SessionContext.SetDatabaseSessionAndServerPort, then create a helper object for the call and
 * copy its result into a response type. Failures are mostly caught and written into the response's
 * error fields, though some operations let exceptions reach the caller. TransformCdaToHtml is both
 * a public operation and the shared step that turns each built or retrieved CDA into HTML.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.ServiceModel;
using System.Text;
using System.Xml;
using FirebirdSql.Data.FirebirdClient;
using Nehta.ELSv2010;
using Nehta.VendorLibrary.CDAPackage;
using Nehta.VendorLibrary.Common;
using Nehta.VendorLibrary.PCEHR.RegisterPCEHR;
using Nehta.Xsp;
using RenleRio;
using RenleRio.Common;
using RenleRio.DoesPCEHRExist;
using RenleRio.Messaging.Argus;
using RenleRio.ELS;
using RenleRio.Pcehr;
using RenleRio.Pcehr.Common;
using RenleRio.WebService;

namespace RenleRio.WebService
{
    // NOTE: The webservice namespace is used by WCF and must not be changed under any circumstance or it will break plugin access

    [ServiceBehaviorAttribute(Namespace = "http://www.renmera.com.au/RenmeraClinical")]
    public class ClinicalWebService : IClinicalWebService
    {
        /// <summary>
        /// Liveness probe that logs the call and returns the fixed text "Y" without touching the
        /// session or any database.
        /// </summary>
        public string AreYouThere()
        {
            Renmera.Common.ZedLog.Log(Renmera.Common.LogCategory.SERVICE_CALLS, "AreYouThere");

            return "Y";
        }

        /// <summary>
        /// Echoes the input back with an "Echo: " prefix; a null input returns just the prefix,
        /// because string concatenation treats null as empty.
        /// </summary>
        public string Echo(string something)
        {
            Renmera.Common.ZedLog.Log(Renmera.Common.LogCategory.SERVICE_CALLS, "Echo: " + something);

            return "Echo: " + something;
        }

        /// <summary>
        /// Renders CDA XML text as HTML. It trims the text, drops anything before the first '&lt;'
        /// when the text begins with the UTF-8 byte order mark character, and then hands the result
        /// to CdaTransform. The Build methods and GetDocument also call it, so the same cleanup
        /// applies to their output.
        /// </summary>
        public string TransformCdaToHtml(string xmlCda)
        {
            Renmera.Common.ZedLog.Log(Renmera.Common.LogCategory.SERVICE_CALLS, "TransformCdaToHtml");

            // Trimming first means leading and trailing whitespace never reaches the byte order
            // mark check or the XML parser.
            xmlCda = xmlCda.Trim();

            // strip the leading handling instructions on request from plugin developer
            if (xmlCda.StartsWith(Encoding.UTF8.GetString(Encoding.UTF8.GetPreamble())) && xmlCda.IndexOf('<') > 0)
            {
                // Both conditions must hold: the text starts with the mark and a '<' appears after
                // position 0. For a mark, two stray characters and then "<ClinicalDocument",
                // IndexOf('<') is 3 and the first three characters are removed. Text without the
                // mark is left as it is, even if other characters come before the '<'.
                xmlCda = xmlCda.Remove(0, xmlCda.IndexOf('<'));
            }

            // All parsing and rendering happens inside CdaTransform, so malformed XML surfaces as
            // whatever that class or ToHtml throws; nothing here catches it.
            var transformation = new CdaTransform(xmlCda);

            return transformation.ToHtml();
        }

        /// <summary>
        /// Import Shared Health Summary from a dump file as returned by PCEHR
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public string ImportShsDumpFile(string filename)
        {
            // Unlike the Build and Queue operations, this one sets no database session and takes
            // no server port; it passes the file name straight to the builder and returns its
            // string.
            var ssb = new SharedHealthSummaryBuilder();
            return ssb.ImportShsDumpFile(filename);
        }

        /// <summary>
        /// Builds a Shared Health Summary CDA, renders it to HTML and returns both, plus the
        /// builder's message. The session is set before any builder work, so the builder runs
        /// against the server instance the caller chose in ServerPort.
        /// </summary>
        public GenericCdaResponse BuildCdaSharedHealthSummary(CommonCdaParams commonParam, SharedHealthSummaryParams shsParam)
        {
            // set the session to use the desired server instance as indicated by the caller
            SessionContext.SetDatabaseSessionAndServerPort(commonParam.ServerPort);

            var response = new GenericCdaResponse();
            Renmera.Common.ZedLog.Log(Renmera.Common.LogCategory.PCEHR_TRANSACTIONS, "SharedHealthSummary");

            string message;
            var ssb = new SharedHealthSummaryBuilder();
            // The builder reports problems through the out message rather than by throwing, so
            // ErrorMessage can carry text even when CdaAsXml is filled in.
            response.CdaAsXml = ssb.BuildCdaSharedHealthSummary(commonParam, shsParam, out message);
            // The HTML comes from the XML the builder just produced, so the two fields of the
            // response always describe the same document.
            response.CdaAsHtml = TransformCdaToHtml(response.CdaAsXml);
            response.ErrorMessage = message;
            Renmera.Common.ZedLog.Log(Renmera.Common.LogCategory.PCEHR_TRANSACTIONS, "SharedHealthSummary Result XML");
            // The full XML is written to the PCEHR transaction log on every call.
            Renmera.Common.ZedLog.Log(Renmera.Common.LogCategory.PCEHR_TRANSACTIONS, response.CdaAsXml.ToString());

            return response;
        }

        /// <summary>
        /// Follows the same steps as BuildCdaSharedHealthSummary with ReferralBuilder: set the
        /// session, build the XML, render the HTML, copy the message, then log the result.
        /// </summary>
        public GenericCdaResponse BuildCdaReferral(CommonCdaParams commonParam, ReferralParams referralParam)
        {
            // set the session to use the desired server instance as indicated by the caller
            SessionContext.SetDatabaseSessionAndServerPort(commonParam.ServerPort);

            var response = new GenericCdaResponse();

            string message;
            var referralBuilder = new ReferralBuilder();
            // The builder's out message becomes ErrorMessage unchanged; the XML is kept and
            // returned whatever the message says.
            response.CdaAsXml = referralBuilder.BuildCdaReferral(commonParam, referralParam, out message);
            response.CdaAsHtml = TransformCdaToHtml(response.CdaAsXml);
            response.ErrorMessage = message;
            Renmera.Common.ZedLog.Log(Renmera.Common.LogCategory.PCEHR_TRANSACTIONS, "Referral Result XML");
            Renmera.Common.ZedLog.Log(Renmera.Common.LogCategory.PCEHR_TRANSACTIONS, response.CdaAsXml.ToString());

            return response;
        }

        /// <summary>
        /// Follows the same steps as BuildCdaSharedHealthSummary with EventSummaryBuilder in place
        /// of the summary builder.
        /// </summary>
        public GenericCdaResponse BuildCdaEventSummary(CommonCdaParams commonParam, EventSummaryParams esParam)
        {
            // set the session to use the desired server instance as indicated by the caller
            SessionContext.SetDatabaseSessionAndServerPort(commonParam.ServerPort);

            var response = new GenericCdaResponse();

            string message;
            var esb = new EventSummaryBuilder();
            // Both the XML and its HTML rendering are returned, and the XML is also logged in full
            // below.
            response.CdaAsXml = esb.BuildEventSummary(commonParam, esParam, out message);
            response.CdaAsHtml = TransformCdaToHtml(response.CdaAsXml);
            response.ErrorMessage = message;
            Renmera.Common.ZedLog.Log(Renmera.Common.LogCategory.PCEHR_TRANSACTIONS, "EventSummary Result XML");
            Renmera.Common.ZedLog.Log(Renmera.Common.LogCategory.PCEHR_TRANSACTIONS, response.CdaAsXml.ToString());

            return response;
        }

        /// <summary>
        /// Queue multiple cda documents for upload to the PCEHR.
        /// </summary>
        /// <param name="commonParam"></param>
        /// <param name="fromDoctorCode"></param>
        /// <param name="fromStaffCode"></param>
        /// <param name="fromClinicCode"></param>
        /// <returns></returns>
        public GenericCdaResponse QueueCDADocument(CommonCdaParams commonParam, string fromDoctorCode, string fromStaffCode, string fromClinicCode)
        {
            // set the session to use the desired server instance as indicated by the caller
            SessionContext.SetDatabaseSessionAndServerPort(commonParam.ServerPort);

            // Only ErrorMessage is filled in; CdaAsXml and CdaAsHtml stay unset, because queueing
            // produces no document text here.
            var response = new GenericCdaResponse();

            string message;
            var qcd = new QueueCDADocument();
            // The empty final argument is the PCEHR user name slot; QueueCDADocumentForUser passes
            // a real user name there instead.
            qcd.Queue(commonParam, fromDoctorCode, fromStaffCode, fromClinicCode, out message, "");
            response.ErrorMessage = message;

            return response;
        }

        /// <summary>
        /// Same queueing as QueueCDADocument, but the caller identifies the PCEHR user by name
        /// instead of by doctor code.
        /// </summary>
        public GenericCdaResponse QueueCDADocumentForUser(CommonCdaParams commonParam, string PCEHR_UserName, string fromStaffCode, string fromClinicCode)
        {
            // set the session to use the desired server instance as indicated by the caller
            SessionContext.SetDatabaseSessionAndServerPort(commonParam.ServerPort);

            var response = new GenericCdaResponse();
            string message;
            var qcd = new QueueCDADocument();
            // The doctor code is the fixed string "???" and the user name goes in the last
            // argument, which Queue receives as an empty string when called from QueueCDADocument.
            qcd.Queue(commonParam, "???", fromStaffCode, fromClinicCode, out message, PCEHR_UserName);
            response.ErrorMessage = message;

            return response;
        }

        /// <summary>
        /// Copy a queued cda document for duplicate upload to target destination.
        /// </summary>
        /// <param name="port"></param>
        /// <param name="patientId"></param>
        /// <param name="documentId"></param>
        /// <param name="documentEntyty"></param>
        /// <param name="recipientCategory"></param>
        /// <returns></returns>
        public string DuplicateJobForDocument(int port, int patientId, int documentId, RenleRio.DB.DocumentEntity documentEntyty, RenleRio.DB.RecipientCategory recipientCategory)
        {
            // The port selects the session before the queue helper runs, so DuplicateJob works
            // against that server instance.
            SessionContext.SetDatabaseSessionAndServerPort(port);

            var qcd = new QueueCDADocument();
            // DuplicateJob returns an error message as a string; the operation passes it back
            // unchanged.
            var errorMsg = qcd.DuplicateJob(patientId, documentId, documentEntyty, recipientCategory);

            return errorMsg;
        }


        /// <summary>
        /// Find all queued cda documents for upload to the PCEHR.
        /// </summary>
        /// <param name="port"></param>
        /// <param name="patientId"></param>
        /// <param name="pcehrDocumentId"></param>
        /// <param name="pcehrRepositoryId"></param>
        /// <param name="documentEntyty"></param>
        /// <returns></returns>      
        public bool doesDocumentExist(int port, int patientId, string pcehrDocumentId, string pcehrRepositoryId, RenleRio.DB.DocumentEntity documentEntyty)
        {
            // Any id greater than zero counts as found, and zero or a negative id gives false. The
            // port is passed straight to the repository instead of being set as the session.
            return RenleRio.DB.PatientDocumentRepository.getDocumentId(port, patientId, pcehrDocumentId, pcehrRepositoryId, documentEntyty) > 0 ? true : false;
        }

        /// <summary>
        /// Like the other ParameterTest operations, this one echoes what arrived so a caller can
        /// see how a value crossed the service boundary; null and empty inputs get different texts.
        /// </summary>
        public string ParameterTestArray(int[] ints)
        {
            if (ints != null)
            {
                // The invariant culture keeps the count free of culture-specific digits or
                // separators, so {4, 5, 6} always comes back as "3".
                return ints.Length.ToString(CultureInfo.InvariantCulture);
            }

            return "param is null";
        }

        /// <summary>
        /// Reports both array lengths and the string as one space-separated line, with a null array
        /// replaced by a note.
        /// </summary>
        public string ParameterTestArrays(int[] ints1, int[] ints2, string aString)
        {
            string message = String.Empty;

            if (ints1 == null)
            {
                message = message + "ints1 is null";
            }
            else
            {
                message = message + ints1.Length.ToString(CultureInfo.InvariantCulture);
            }

            // For ints1 = {1, 2, 3}, ints2 = null and aString = "x", the result is "3 ints2 is
            // null x".
            message = message + " ";

            if (ints2 == null)
            {
                message = message + "ints2 is null";
            }
            else
            {
                message = message + ints2.Length.ToString(CultureInfo.InvariantCulture);
            }

            message = message + " " + aString;

            return message;           
        }

        /// <summary>
        /// Returns the first element, or separate texts for an empty array and a null array, so a
        /// caller can tell the three cases apart.
        /// </summary>
        public string ParameterTestStringArray(string [] strings)
        {
            if (strings != null)
            {
                if (strings.Length > 0)
                {
                    return strings[0];
                }
                else
                {
                    return "arrayList is empty (but not null)";
                }
                
            }

            return "arrayList is null";
        }


        /// <summary>
        /// A non-empty ArrayList is returned as the OuterXml produced by SerializeToXml, so the
        /// caller sees the element types as well as the values.
        /// </summary>
        public string ParameterTestArrayList(ArrayList arrayList)
        {
            if (arrayList == null)
            {                
                return "arrayList is null";
            }

            if (arrayList.Count > 0)
            {
                return arrayList.SerializeToXml().OuterXml;
            }
            else
            {
                return "arrayList is empty (but not null)";
            }
        }

        /// <summary>
        /// Returns the first element in invariant form, so a list of -5 and 7 gives "-5"; null and
        /// empty lists each get their own text.
        /// </summary>
        public string ParameterTestGenericList(List<int> intList)
        {
            if (intList == null)
            {
                return "intList is null";
            }

            if (intList.Count > 0)
            {
                return intList.ToArray()[0].ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                return "intList is empty (but not null)";
            }
        }


        /// <summary>
        /// Checks the object and then MyStr for null. For MyInt = 3 and MyStr = "a" the result is
        /// "MyInt=3, MyStr='a' ", including the trailing space.
        /// </summary>
        public string ParameterTestObjectProperties(HasProperties anObject)
        {
            if (anObject == null)
            {
                return "object parameter was null";
            }

            if (anObject.MyStr == null)
            {
                return "object.MyStr is null";
            }

            return String.Format("MyInt={0}, MyStr='{1}' ", anObject.MyInt, anObject.MyStr);
        }

        /// <summary>
        /// Checks the object and then both string fields for null in order, so the first null found
        /// decides the message. Only when all are present are both the inherited and the added
        /// fields formatted.
        /// </summary>
        public string ParameterTestDescendentObjectProperties(ChildHasMoreProperties anObject)
        {
            if (anObject == null)
            {
                return "object parameter was null";
            }

            if (anObject.MyStr == null)
            {
                return "object.MyStr is null";
            }

            if (anObject.AnotherStr == null)
            {
                return "object.AnotherStr is null";
            }

            return String.Format("MyInt={0}, MyStr='{1}' AnotherInt={2}, AnotherStr='{3}' ", anObject.MyInt, anObject.MyStr, anObject.AnotherInt, anObject.AnotherStr);
        }

        /// <summary>
        /// Returns the length of the array inside the wrapper, with separate texts for a null
        /// wrapper and a null array.
        /// </summary>
        public string ParameterTestObjectWithArray(ArrayParameter arrayParam)
        {
            if (arrayParam == null)
            {
                return "param is null";
            }

            if (arrayParam.IntArray == null)
            {
                return "IntArray is null";
            }

            return arrayParam.IntArray.Length.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns the length of the array inside the nested object; separate texts cover a null
        /// parameter and a null nested object.
        /// </summary>
        public string ParameterTestNestedObject(NestedObjectParameter nestedObjectParam)
        {
            if (nestedObjectParam == null)
            {
                return "param is null";
            }

            if (nestedObjectParam.NestedArrayParameter == null)
            {
                return "nested object is null";
            }

            return nestedObjectParam.NestedArrayParameter.IntArray.Length.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Runs caller-supplied SQL against the patient or clinical database of the given server
        /// port and returns the text that GetStringFrom* produces for the named field. Any failure
        /// is returned as text starting with "Exception!" instead of being thrown, so callers must
        /// check for that prefix.
        /// </summary>
        public string ExecSql(int serverPort, string field, string sql, bool useClinical)
        {
            try
            {
                using (RenleRio.DB.DatabaseAccess databaseAccess = new RenleRio.DB.DatabaseAccess(serverPort))
                {
                    // The caller's text runs in a transaction that is never committed (read-only on
                    // Firebird), so it can read the database but not change it.
                    DbConnection connection = useClinical ? databaseAccess.ClinicalConnection : databaseAccess.PatientConnection;
                    // With Read, Firebird opens the transaction as read-only, and ReadCommitted
                    // together with RecVersion lets it read the latest committed version of each
                    // row. Any other provider gets a default transaction from BeginTransaction.
                    using (DbTransaction readOnly = connection is FbConnection fbConnection
                               ? fbConnection.BeginTransaction(new FbTransactionOptions { TransactionBehavior = FbTransactionBehavior.Read | FbTransactionBehavior.ReadCommitted | FbTransactionBehavior.RecVersion })
                               : connection.BeginTransaction())
                    {
                        // The query runs inside the transaction opened above, and that transaction
                        // is disposed before DatabaseAccess is.
                        if (useClinical)
                            return databaseAccess.GetStringFromClinical(field, sql, readOnly);
                        else
                            return databaseAccess.GetStringFromPatient(field, sql, readOnly);
                    }
                }
            }
            catch (Exception e)
            {
                // Only the message goes back to the caller, not the stack trace.
                return "Exception!\n" + e.Message + "\n";
            }
        }

        /// <summary>
        /// NPDR version of get scid records
        /// </summary>
        /// <param name="entityId"></param>
        /// <param name="server"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        public string DoctorGetScidFromErx(string entityId, string server, string port)
        {
            // Gets SCID records for the entity from the given Erx server and port and returns the
            // string answer unchanged.
            Renmera.Common.ZedLog.Log(Renmera.Common.LogCategory.SERVICE_CALLS, "DoctorGetScidFromErx");

            var erx = new Erx();

            return erx.DoctorGetScidFromErx(entityId, server, port);
        }

        public string DoctorSendScriptToErx(int dbPort, string entityId, string contentItems, string createdDate, string server, string port, string medViewConsent, string notificationConsent)
        {
            Renmera.Common.ZedLog.Log(Renmera.Common.LogCategory.SERVICE_CALLS, "DoctorSendScriptToErx");
            
            // The empty final argument is the SCID slot; the background variant below passes a
            // caller-supplied SCID there instead.
            var erxScript = new ErxScript(entityId, contentItems, createdDate, server, port, medViewConsent, notificationConsent, "");

            var erx = new Erx();

            // DbPort is not a constructor argument, so it has to be set on the script before Erx
            // sends it.
            erxScript.DbPort = dbPort;

            return erx.DoctorSendScriptToErx(erxScript);
        }

        // Background handler to send the script to Erx
        public string DoctorSendScriptToErxBackgroundAndUpdateScriptErrors(int dbPort,string entityId, string contentItems, string createdDate, string server, string serverPort, string medViewConsent, string notificationConsent, string scid)
        {
            // Builds the script the same way as DoctorSendScriptToErx but with the caller's SCID,
            // then hands it to the background send in Erx.
            Renmera.Common.ZedLog.Log(Renmera.Common.LogCategory.SERVICE_CALLS, "DoctorSendScriptToErxBackground");

            var erxScript = new ErxScript(entityId, contentItems, createdDate, server, serverPort, medViewConsent, notificationConsent, scid);
            erxScript.DbPort = dbPort;

            var erx = new Erx();

            return erx.DoctorSendScriptToErxBackground(erxScript);
        }

        public string DoctorCancelScriptDrugToErx(string entityId, string createdDate, string scid, int sequence, string server, string port, string medViewConsent, string notificationConsent)
        {
            // Cancels one drug line, chosen by SCID and sequence number, by passing the arguments
            // straight to Erx without building an ErxScript.
            Renmera.Common.ZedLog.Log(Renmera.Common.LogCategory.SERVICE_CALLS, "DoctorCancelScriptDrugToErx");

            var erx = new Erx();

            return erx.DoctorCancelScriptDrugToErx(entityId, createdDate, scid, sequence, server, port, medViewConsent, notificationConsent);
        }

        public string DoctorCancelScriptDrugToNPDR(string entityId, string createdDate, string scid, int sequence, string server, string port, string medViewConsent, string notificationConsent, string contentItems)
        {
            Renmera.Common.ZedLog.Log(Renmera.Common.LogCategory.SERVICE_CALLS, "DoctorCancelScriptDrugToNPDR");

            // This cancel path wraps its arguments, including the content items, in an ErxScript
            // the same way the send operations do.
            var erxScript = new ErxScript(entityId, contentItems, createdDate, server, port, medViewConsent, notificationConsent, scid);

            var erx = new Erx();

            return erx.DoctorCancelScriptDrugToNPDR(erxScript);
        }

        // Future release - not supported
        public string DoctorRequestNotificationListFromErx(string entityId, string server, string port)
        {
            // Logs the call and always throws NotSupportedException, which reaches the WCF caller
            // as a fault rather than as a return value.
            Renmera.Common.ZedLog.Log(Renmera.Common.LogCategory.SERVICE_CALLS, "DoctorCancelScriptDrugToErx");

            throw new NotSupportedException();
        }

        // Future release - not supported
        public string DoctorSendNotificationAcknowledgementToErx(string entityId, string server, string port, string notificationBatchToken, string status)
        {
            // Logs the call and always throws NotSupportedException, exactly as
            // DoctorRequestNotificationListFromErx does.
            Renmera.Common.ZedLog.Log(Renmera.Common.LogCategory.SERVICE_CALLS, "DoctorCancelScriptDrugToErx");

            throw new NotSupportedException();
        }

        /// <summary>
        /// Looks up the address book id for an HPI-O using the connection details stored for the
        /// server instance. Errors never escape: a RenmeraException puts only its message in
        /// ErrorMessage, while any other exception puts its full text, stack trace included.
        /// </summary>
        public ArgusAddressResponse GetArgusAddressBookIdByHpiO(int serverPort, string hpiO)
        {
            var argusAddressResponse = new ArgusAddressResponse();
            try
            {
                // The session is set inside the try block, so a failure while selecting the
                // instance is reported in ErrorMessage like any other error.
                SessionContext.SetDatabaseSessionAndServerPort(serverPort);

                var connDetails = RenleRio.DB.SiteOptionsRepository.GetArgusConnectionDetail();

                // The wrapper is disposed when the block ends, whether the lookup succeeds or
                // throws.
                using (ArgusWrapper argusWrapper = new ArgusWrapper(connDetails))
                {                    
                    argusAddressResponse.AddressBookId = argusWrapper.GetArgusAddressBookIdByHpiO(hpiO);                    
                }                
            }
            catch (Renmera.Common.RenmeraException ex)
            {
                argusAddressResponse.ErrorMessage = ex.Message;
            }
            catch (Exception ex)
            {
                argusAddressResponse.ErrorMessage = ex.ToString();
            }

            return argusAddressResponse;
        }
        /// <summary>
        /// Works like GetArgusAddressBookIdByHpiO but narrows the lookup to one service category,
        /// with the same split between message-only and full-text errors.
        /// </summary>
        public ArgusAddressResponse GetArgusAddressBookIdByHpiOAndServiceCategory(int serverPort, string hpiO, string serviceCategory)
        {
            var argusAddressResponse = new ArgusAddressResponse();
            try
            {
                SessionContext.SetDatabaseSessionAndServerPort(serverPort);

                var connDetails = RenleRio.DB.SiteOptionsRepository.GetArgusConnectionDetail();

                using (ArgusWrapper argusWrapper = new ArgusWrapper(connDetails))
                {
                    argusAddressResponse.AddressBookId = argusWrapper.GetArgusAddressBookIdByHpiOAndServiceCategory(hpiO, serviceCategory);
                }
            }
            catch (Renmera.Common.RenmeraException ex)
            {
                argusAddressResponse.ErrorMessage = ex.Message;
            }
            catch (Exception ex)
            {
                argusAddressResponse.ErrorMessage = ex.ToString();
            }

            return argusAddressResponse;
        }        
        

        /// <summary>
        /// Queues a HL7 document for sending to HL7, accepts a recipient and sender hpio,
        /// which will be used to lookup a message id via Argus.
        /// </summary>
        /// <param name="serverPort"></param>
        /// <param name="recipientHpiO"></param>
        /// <param name="senderHpiO"></param>
        /// <param name="recipientServiceCategory">Must match Argus Service Category Description, eg Specialist (ecxactly) or GP %,
        /// Service Category description may contain a wildcard in the form of a "%". For example, since a GP subject area can encompass
        /// all GP categories you could use a Service Category description of GP % to find all their GP addresses in Argus. This
        /// can be useful where there are many options and you do not know the exact address category to understand where to send an
        /// email to. The plugin application is required to populate which category it wants.</param>
        /// <param name="attachment">An HL7 Attachment tab delimited string (a PCEHR CDA document).</param>
        /// <returns></returns>
        public ArgusSendResponse QueueHL7DocumentByHpiO(int serverPort, string recipientHpiO, string senderHpiO, string recipientServiceCategory, string attachment)
        {
            // Queues the attachment for the recipient HPI-O and returns the message id and
            // tracking id. If anything fails, both ids stay at their defaults and ErrorMessage
            // explains why.
            var argusSendResponse = new ArgusSendResponse();
            try
            {
                SessionContext.SetDatabaseSessionAndServerPort(serverPort);

                var connDetails = RenleRio.DB.SiteOptionsRepository.GetArgusConnectionDetail();
                
                using (ArgusWrapper argusWrapper = new ArgusWrapper(connDetails))
                {
                    // Recipient and sender are given only as HPI-Os; the wrapper resolves the
                    // addresses itself, using the service category pattern described above.
                    ArgusMessageIdentifier argusMessageIdentifier = argusWrapper.QueueHL7DocumentByHpiO(recipientHpiO, senderHpiO, recipientServiceCategory, attachment);
                    
                    argusSendResponse.MessageId = argusMessageIdentifier.MessageId;
                    argusSendResponse.TrackingId = argusMessageIdentifier.TrackingId;
                }
            }
            catch (Renmera.Common.RenmeraException ex)
            {
                argusSendResponse.ErrorMessage = ex.Message;
            }
            catch (Exception ex)
            {
                argusSendResponse.ErrorMessage = ex.ToString();
            }

            return argusSendResponse;
        }

        /// <summary>
        /// Does the specified HPIO Address number exist for the specified service provider and Renmera SMCode
        /// </summary>
        /// <param name="serverPort"> </param>
        /// <param name="hpiO"></param>
        /// <param name="serviceCategory">The Service Category for the HPIO Address Number, e.g. could be Imaging or Specialist</param>
        /// <returns></returns>
        public bool HpiOSupportsServiceCategory(int serverPort, string hpiO, string serviceCategory)
        {
            // Returns true if the address book has an entry for the HPI-O in the category, and
            // otherwise falls back to the SMD site option. A null or empty HPI-O returns false
            // before any session is set.
            var hpioSupportsServiceCategory = false;

            if (string.IsNullOrEmpty(hpiO))
            {
                return false;
            }

            SessionContext.SetDatabaseSessionAndServerPort(serverPort);

            try
            {
                // first we need to check the argus database
                var argusConnectionDetails = RenleRio.DB.SiteOptionsRepository.GetArgusConnectionDetail();

                // If no connection details are stored, the address book step is skipped and the
                // decision rests on the site option alone.
                if (argusConnectionDetails != null)
                {
                    using (ArgusWrapper argusWrapper = new ArgusWrapper(argusConnectionDetails))
                    {
                        // The HPI-O counts as supported when the lookup returns any non-empty id.
                        hpioSupportsServiceCategory = !string.IsNullOrEmpty(argusWrapper.GetArgusAddressBookIdByHpiOAndServiceCategory(hpiO, serviceCategory));
                    }
                }

                // now query renmera
                if (!hpioSupportsServiceCategory)
                    hpioSupportsServiceCategory = RenleRio.DB.SiteOptionsRepository.HealthlinkSMDSupport();
            }
            catch (Renmera.Common.RenmeraException ex)
            {
                Renmera.Common.ZedLog.ForceLog(ex.Message);
                // Argus inactive, or without the HPI-O or the category, throws instead of answering: Healthlink SMD still decides.
                hpioSupportsServiceCategory = RenleRio.DB.SiteOptionsRepository.HealthlinkSMDSupport();
            }
            catch (Exception ex)
            {
                // Other exceptions are logged and swallowed, and the method returns whatever value
                // was reached so far, which is false unless the address book lookup had already
                // matched.
                Renmera.Common.ZedLog.ForceLog(ex.Message.ToString());
            }

            return hpioSupportsServiceCategory;
        }

        /// <summary>
        /// Builds a wrapper from explicit credentials and URI instead of the site options, and sets
        /// no session. Success and failure both come back as a string, with an exception replaced
        /// by its message.
        /// </summary>
        public string InvokeSendReceive(string username, string password, string argusUri)
        {
            try
            {
                using (ArgusWrapper argusWrapper = new ArgusWrapper(username, password, argusUri))
                {
                    return argusWrapper.InvokeSendReceive();
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Asks the PCEHR for access through GainAccessWrapper. A PcehrException fills errorCode
        /// and errorMessage; any other exception is logged in full and returns only its message,
        /// leaving errorCode unset.
        /// </summary>
        public GainPcehrAccessResponseExt GainPcehrAccess(int port, PcehrVO pcehrVO)
        {
            var response = new GainPcehrAccessResponseExt();

            try
            {
                var access = new GainAccessWrapper();
                // The port goes to the wrapper directly; this operation does not set the session
                // itself.
                response.response = access.GainPcehrAccess(port, pcehrVO);

                Renmera.Common.ZedLog.Log(Renmera.Common.LogCategory.PCEHR_TRANSACTIONS, "PcehrAccess Result XML");
                Renmera.Common.ZedLog.Log(Renmera.Common.LogCategory.PCEHR_TRANSACTIONS, response.response.ToString());
            }
            catch (PcehrException ex)
            {
                response.errorCode = ex.Code;
                response.errorMessage = ex.Message;
            }
            catch (Exception ex)
            {
                Renmera.Common.ZedLog.Log("Exception in GainPcehrAccess: " + ex.Message + ", " + ex);
                response.errorMessage = ex.Message;
            }

            return response;
        }

        /// <summary>
        /// Checks whether a PCEHR exists using the same error handling as GainPcehrAccess, where
        /// only a PcehrException supplies an error code.
        /// </summary>
        public DoesPCEHRExistResponseExt DoesPcehrExist(int port, PcehrVO pcehrVO)
        {
            Renmera.Common.ZedLog.Log(Renmera.Common.LogCategory.SERVICE_CALLS, "Hit procedure DoesPcehrExist");
            var response = new DoesPCEHRExistResponseExt();

            try
            {
                DoesPcehrExistWrapper doesPcehrExist = new DoesPcehrExistWrapper();

                response.response = doesPcehrExist.DoesPcehrExist(port, pcehrVO);
            }
            catch (PcehrException ex)
            {
                response.errorCode = ex.Code;
                response.errorMessage = ex.Message;
            }
            catch (Exception ex)
            {
                Renmera.Common.ZedLog.Log("Exception in doespcehrexist: " + ex.Message + ", " + ex);
                response.errorMessage = ex.Message;
            }
            return response;
        }

        /// <summary>
        /// Only a PcehrException is turned into errorCode and errorMessage here; any other
        /// exception leaves the method and reaches the WCF caller.
        /// </summary>
        public GetDocumentListResponseExt GetDocumentList(int port, PcehrVO pcehrVO)
        {
            var response = new GetDocumentListResponseExt();

            try
            {
                DocumentListWrapper retrieve = new DocumentListWrapper();

                // The wrapper's result goes into response and is also written in full to the PCEHR
                // transaction log.
                response.response = retrieve.GetDocumentList(port, pcehrVO);
                Renmera.Common.ZedLog.Log(Renmera.Common.LogCategory.PCEHR_TRANSACTIONS, " DocumentList Result XML");
                Renmera.Common.ZedLog.Log(Renmera.Common.LogCategory.PCEHR_TRANSACTIONS, response.response);
            }
            catch (PcehrException ex)
            {
                response.errorCode = ex.Code;
                response.errorMessage = ex.Message;
            }

            return response;
        }

        /// <summary>
        /// Same as GetDocumentList but with search criteria passed on, and likewise only
        /// PcehrException is caught.
        /// </summary>
        public GetDocumentListResponseExt GetDocumentListSearch(int port, PcehrVO pcehrVO, PcehrSearchCriteria SearchCriteria)
        {
            var response = new GetDocumentListResponseExt();

            try
            {
                DocumentListWrapper retrieve = new DocumentListWrapper();

                response.response = retrieve.GetDocumentList(port, pcehrVO, SearchCriteria);
                Renmera.Common.ZedLog.Log(Renmera.Common.LogCategory.PCEHR_TRANSACTIONS, " DocumentList Search Result XML");
                Renmera.Common.ZedLog.Log(Renmera.Common.LogCategory.PCEHR_TRANSACTIONS, response.response);
            }
            catch (PcehrException ex)
            {
                response.errorCode = ex.Code;
                response.errorMessage = ex.Message;
            }

            return response;
        }

        /// <summary>
        /// Retrieves one PCEHR document, verifies its package and returns the raw bytes, the
        /// rendered HTML, and the set id and version read from the root CDA. Registry errors,
        /// verification failures and other exceptions are each mapped to the response's error
        /// fields.
        /// </summary>
        public GetPCEHRDocumentResponseExt GetDocument(int port, PcehrVO pcehrVO, String documentId, String repositoryId)
        {
            var response = new GetPCEHRDocumentResponseExt();

            try
            {
                // These writes go to response.response, so that inner object must already exist
                // once the outer response is constructed.
                response.response.errorMessage = "";
                response.response.documentHtml = "";
                RetrieveDocumentWrapper retrieve = new RetrieveDocumentWrapper();

                Nehta.VendorLibrary.PCEHR.DocumentRepository.RetrieveDocumentSetResponseType retrieveDocumentSetResponse = retrieve.RetrieveDocument(port, pcehrVO, documentId, repositoryId);
                // Only the first registry error is used. It is turned into a PcehrException so the
                // handler further down fills errorCode from its errorCode and errorMessage from
                // its codeContext.
                if (retrieveDocumentSetResponse.RegistryResponse.RegistryErrorList != null && retrieveDocumentSetResponse.RegistryResponse.RegistryErrorList.RegistryError != null && retrieveDocumentSetResponse.RegistryResponse.RegistryErrorList.RegistryError.Length > 0)
                {
                    Nehta.VendorLibrary.PCEHR.DocumentRepository.RegistryError error = retrieveDocumentSetResponse.RegistryResponse.RegistryErrorList.RegistryError[0];
                    throw new PcehrException(error.errorCode, error.codeContext);
                }

                // With no registry errors and no document, the method returns the response with
                // empty HTML and no document data.
                if(retrieveDocumentSetResponse.DocumentResponse != null && retrieveDocumentSetResponse.DocumentResponse.Length > 0)
                {
                    // Extract package.
                    byte[] package = retrieveDocumentSetResponse.DocumentResponse[0].Document;

                    // The CDA document should have been signed by organisation when submitting it to repository node
                    // (Ref: Nehta Technical Guide v2.1 Section 5.3.4.2 Requirement 2)
                    // This means verifying document signature is a mandatory step.
                    Renmera.Common.ZedLog.Log("Extract package with signature verification");
                    // The signing date held in X509CertificateUtils is set before each step that
                    // uses VerifyCertificate as its callback. Extract runs with DateTime.MinValue,
                    // before the package's own signing time is known.
                    Renmera.Common.X509CertificateUtils.setSigningDate(DateTime.MinValue);
                    Nehta.VendorLibrary.CDAPackage.CDAPackage p = Nehta.VendorLibrary.CDAPackage.CDAPackageUtility.Extract(package, new VerifyCertificateDelegate(Renmera.Common.X509CertificateUtils.VerifyCertificate));

                    Renmera.Common.ZedLog.Log("Extract successfull. Verify attachments with signing time: " + p.SigningTime.ToString());
                    // Verify attachments.
                    CDAPackageUtility.VerifyAttachments(p);

                    // The signature check then runs with the signing time read from the package,
                    // or with the current time if the package carries none.
                    Renmera.Common.X509CertificateUtils.setSigningDate(p.SigningTime == null ? DateTime.Now : p.SigningTime.Value);
                    // Verify signature.
                    CDAPackageUtility.VerifySignature(p, new VerifyCertificateDelegate(Renmera.Common.X509CertificateUtils.VerifyCertificate));

                    Renmera.Common.ZedLog.Log("Has verification successfull. Search for cda_root.");
                    // Iterate through files in the package.
                    List<Renmera.Common.CompressionFileDetail> unzippedFiles = Renmera.Common.Compression.UnzipFile(retrieveDocumentSetResponse.DocumentResponse[0].Document);
                    foreach (Renmera.Common.CompressionFileDetail zf in unzippedFiles)
                    {
                        // The match is on the upper-cased name, so "x/cda_root.xml" also
                        // qualifies. Only the first matching file is used because of the break
                        // below.
                        if (zf.Filename.ToUpper().EndsWith("CDA_ROOT.XML"))
                        {
                            // setId root="fedahsdcum345ch4cjvoi9h" is the document id assigned by repository
                            // versionNumber value="1" is the version is returned by repository
                            try
                            {
                                XmlDocument doc = new XmlDocument();
                                doc.LoadXml(Encoding.UTF8.GetString(zf.FileData));

                                // GetElementsByTagName matches by qualified name and returns
                                // elements in document order, so only the first setId element is
                                // examined.
                                XmlNodeList nodes = doc.GetElementsByTagName("setId");
                                if (nodes.Count > 0 && nodes[0].Attributes.Count > 0)
                                {
                                    foreach (XmlAttribute attr in nodes[0].Attributes)
                                    {
                                        // Attribute names are compared ignoring case, and the loop
                                        // stops at the first one named root.
                                        if (attr.Name.Equals("root", StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            response.response.documentSetId = attr.Value;
                                            break;
                                        }
                                    }
                                }

                                // The version is read the same way, from the value attribute of
                                // the first versionNumber element.
                                nodes = doc.GetElementsByTagName("versionNumber");
                                if (nodes.Count > 0 && nodes[0].Attributes.Count > 0)
                                {
                                    foreach (XmlAttribute attr in nodes[0].Attributes)
                                    {
                                        if (attr.Name.Equals("value", StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            response.response.versionNumber = attr.Value;
                                            break;
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure while reading the identifiers is logged and does not
                                // stop the method; the HTML is still produced from the same bytes
                                // below.
                                Renmera.Common.ZedLog.Log("Exception in GetDocument while getting setId: " + ex.Message + ", " + ex);
                            }

                            // If no file matches, documentHtml keeps the empty string set at the
                            // start.
                            response.response.documentHtml = TransformCdaToHtml(Encoding.UTF8.GetString(zf.FileData));
                            break;
                        }
                    }

                    // return the raw document as well
                    response.response.documentData = retrieveDocumentSetResponse.DocumentResponse[0].Document;
                }
            }
            catch (SignatureVerificationException ex)
            {
                Renmera.Common.ZedLog.Log("Verification Exception in GetDocument: " + ex.Message + ", " + ex);
                // Signature and certificate failures both map to the same fixed error code, with
                // the exception message as the detail.
                response.errorCode = "ZMD_PCHER_0001";
                response.errorMessage = ex.Message;
            }
            catch (CertificateVerificationException ex)
            {
                Renmera.Common.ZedLog.Log("Verification Exception in GetDocument: " + ex.Message + ", " + ex);
                response.errorCode = "ZMD_PCHER_0001";
                response.errorMessage = ex.Message;
            }
            catch (PcehrException ex)
            {
                response.errorCode = ex.Code;
                response.errorMessage = ex.Message;
            }
            catch (Exception ex)
            {
                Renmera.Common.ZedLog.Log("Exception in GetDocument: " + ex.Message + ", " + ex);
                response.errorMessage = ex.Message;
            }
            
            return response;
        }

        /// <summary>
        /// Gets a document's change history view, with the same error handling as GainPcehrAccess.
        /// </summary>
        public GetDocumentHistoryResponseExt GetDocumentHistory(int port, PcehrVO pcehrVO, String documentId)
        {
            var response = new GetDocumentHistoryResponseExt();

            try
            {
                ChangeHistoryViewWrapper history = new ChangeHistoryViewWrapper();

                response.response = history.GetChangeHistoryView(port, pcehrVO, documentId);
            }
            catch (PcehrException ex)
            {
                response.errorCode = ex.Code;
                response.errorMessage = ex.Message;
            }
            catch (Exception ex)
            {
                Renmera.Common.ZedLog.Log("Exception in GetDocumentHistory: " + ex.Message + ", " + ex);
                response.errorMessage = ex.Message;
            }

            return response;
        }

        /// <summary>
        /// Asks the PCEHR to remove a document and, only if it reports success, marks the local
        /// record as deleted. The session is set first because the local status update is given no
        /// port.
        /// </summary>
        public RemoveDocumentResponseExt RemoveDocument(int port, PcehrVO pcehrVO, string documentId, int removeDocumentReasonId, RenleRio.DB.DocumentEntity documentEntyty)
        {
            // set the session to use the desired server instance as indicated by the caller
            SessionContext.SetDatabaseSessionAndServerPort(port);

            var response = new RemoveDocumentResponseExt();

            try
            {
                RemoveDocumentWrapper hideDoc = new RemoveDocumentWrapper();

                Nehta.VendorLibrary.PCEHR.RemoveDocument.removeDocumentResponse removeDocumentResponse = hideDoc.RemoveDocument(port, pcehrVO, documentId, removeDocumentReasonId);
                // The code must equal PCEHR_SUCCESS, ignoring case. Any other status leaves the
                // local record unchanged but is still returned to the caller.
                if (removeDocumentResponse.responseStatus != null && !string.IsNullOrEmpty(removeDocumentResponse.responseStatus.code) && removeDocumentResponse.responseStatus.code.Equals("PCEHR_SUCCESS", StringComparison.CurrentCultureIgnoreCase))
                {
                    // If this local update throws, the generic handler catches it, and
                    // response.response stays unset because the assignment below is never reached.
                    RenleRio.DB.PatientDocumentRepository.SetDocumentStatusByPcehrId(documentId, RenleRio.DB.PcehrUploadStatus.pesDeleted, documentEntyty);    // Set the new status to pesDeleted
                }

                response.response = removeDocumentResponse.responseStatus;

            }
            catch (PcehrException ex)
            {
                response.errorCode = ex.Code;
                response.errorMessage = ex.Message;
            }
            catch (Exception ex)
            {
                Renmera.Common.ZedLog.Log("Exception in RemoveDocument: " + ex.Message + ", " + ex);
                response.errorMessage = ex.Message;
            }

            return response;
        }

        /// <summary>
        /// Sends a PCEHR registration with its attachment; the port is passed to the wrapper and no
        /// session is set here.
        /// </summary>
        public RegisterPCEHRResponseExt RegisterPCEHR(int port, int registrationId, string attachment)
        {
            Renmera.Common.ZedLog.Log(Renmera.Common.LogCategory.SERVICE_CALLS, "Hit procedure RegisterPCEHR");
            var response = new RegisterPCEHRResponseExt();

            try
            {
                RegisterPCEHRWrapper register = new RegisterPCEHRWrapper();

                Nehta.VendorLibrary.PCEHR.RegisterPCEHR.registerPCEHRResponse registerPCEHRResponse = register.RegisterPCEHR(port, registrationId, attachment);
                response.response = registerPCEHRResponse;
            }
            catch (PcehrException ex)
            {
                response.errorCode = ex.Code;
                response.errorMessage = ex.Message;
            }
            catch (Exception ex)
            {
                Renmera.Common.ZedLog.Log("Exception in RegisterPCEHR: " + ex.Message + ", " + ex);
                response.errorMessage = ex.Message;
            }

            return response;
        }

        /// <summary>
        /// On success the wrapper's returned object replaces the response entirely. On failure the
        /// initial object is returned with the error fields set, and for a PcehrException the code
        /// is logged as well.
        /// </summary>
        public GetPcehrViewExt GetPcehrView(int port, PcehrVO pcehrVO, PcehrViewCriteria pcehrViewCriteria)
        {
            var pcehrViewResponse = new GetPcehrViewExt();
            try
            {
                GetPcehrViewWrapper pcehrViewWrapper = new GetPcehrViewWrapper();
                pcehrViewResponse = pcehrViewWrapper.GetPcehrView(port, pcehrVO, pcehrViewCriteria);
            }
            catch (PcehrException ex)
            {
                Renmera.Common.ZedLog.Log("Exception in GetPcehrView: " + ex.Message + ", " + ex.Code + ", " + ex);
                pcehrViewResponse.errorCode = ex.Code;
                pcehrViewResponse.errorMessage = ex.Message;
            }
            catch (Exception ex)
            {
                Renmera.Common.ZedLog.Log("Exception in GetPcehrView: " + ex.Message + ", " + ex);
                pcehrViewResponse.errorMessage = ex.Message;
            }
            return pcehrViewResponse;
        }

        /// <summary>
        /// Reports whether ELS lists any interaction for the HPI-O at the endpoint, for one service
        /// category and one service interface. The answer starts as false and stays false on a null
        /// list or an ELSException; any other exception reaches the caller.
        /// </summary>
        public ELSDoesInteractionExists DoesInteractionExists(int port, string endpointUrl, string serviceCategory, string serviceInterface, string hpio)
        {
            Renmera.Common.ZedLog.Log("START ELSDoesInteractionExists DoesInteractionExists");

            var did = new ELSDoesInteractionExists();

            did.response = false;

            try
            {
                Renmera.Common.ZedLog.Log("ELSDoesInteractionExists port: " + port);
                Renmera.Common.ZedLog.Log("ELSDoesInteractionExists endpointUrl: " + endpointUrl);
                Renmera.Common.ZedLog.Log("ELSDoesInteractionExists serviceCategory: " + serviceCategory);
                Renmera.Common.ZedLog.Log("ELSDoesInteractionExists serviceInterface: " + serviceInterface);
                Renmera.Common.ZedLog.Log("ELSDoesInteractionExists hpio: " + hpio);

                ELSServices elsService = new ELSServices();

                // ListInteractions takes arrays, so each single value is wrapped in a one-element
                // array.
                string[] serviceCategoryArray = new string[] { serviceCategory };
                string[] serviceInterfaceArray = new string[] { serviceInterface };
                
                InteractionType[] interactionTypes = elsService.ListInteractions(port, endpointUrl, serviceCategoryArray, serviceInterfaceArray, hpio);

                if (interactionTypes == null)
                {
                    Renmera.Common.ZedLog.Log("ELSDoesInteractionExists interactionTypes=null");
                    did.response = false;
                }
                else
                {
                    // Any non-empty list counts as true; the entries themselves are not inspected.
                    did.response = (interactionTypes.Length > 0);
                }
            }
            catch (ELSException ex)
            {
                // On an ELSException the response stays false, and the error code and message
                // describe the failure.
                did.errorCode = ex.Code;
                did.errorMessage = ex.Message;
            }

            return did;
        }
    }
}
