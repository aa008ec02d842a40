/*
 * Background worker that polls the eRx service for each practice database, reads each doctor's
 * notification batches as XML, acknowledges each successful batch and stores item notifications
 * against matching encounter drugs. EventWork sets the ambient session for each database before
 * any repository call. ProcessDoctor requests batches, up to six, while more notifications are
 * pending. ProcessPayload, ProcessPrescriptions and ProcessPrescriptionType turn the XML into
 * PrescriptionType records keyed by SCID and sequence number.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Linq;
using Renmera.Common;
using RenleRio.DB;
using RenleRio.WebService;

namespace RenleRio
{
    public class ErxNotification : EventWorkThreadBase
    {
        /// <summary>
        /// One dispensing notification for a single prescription item. The nullable fields stay
        /// null when the XML omits them or holds a non-integer, and SequenceNum stays -1 when no
        /// valid Sequence is read.
        /// </summary>
        public class PrescriptionType
        {
            public string SCID = "";
            public int SequenceNum = -1; // -1 indicates invalid sequence number
            public string State = "";
            
            public int? NumberOfRepeatsAuthorised = null;
            public string PharmacyName = "";

            public DateTime? DispenseDate = null;
            public int? SupplyNumber = null;
            public string DispensedItemDescription = "";
            public int? DispensedQuantity = null;
            public string PharmacyNotes = "";
        }

        public ErxNotification() : base("ErxNotification", 30000,
                                    30 * 60000) //30 minutes
        {
        }

        /// <summary>
        /// For each practice database with eRx on (site options USE_ERX, ERX_SERVER, ERX_PORT),
        /// polls the notifications of every active doctor with an eRx entity id.
        /// </summary>
        protected override void EventWork()
        {
            // CanProcess is checked before each database; once it is false, the remaining sessions
            // are not visited.
            foreach (DatabaseSession session in DatabaseSessionHandler.GetSessions())
            {
                if (!CanProcess) break;
                // The repositories read the ambient session, so it is set before them.
                RenleRio.Common.SessionContext.DatabaseSession = session;
                try
                {
                    string erxServer, erxPort;
                    // Doctors are polled only when ErxConnectionDetails returns true, which also
                    // supplies the server and port.
                    if (SiteOptionsRepository.ErxConnectionDetails(out erxServer, out erxPort))
                        ProcessDoctors(erxServer, erxPort);
                }
                catch (Exception ex)
                {
                    // One failing database is logged and skipped so the others still run.
                    ZedLog.LogError(ex, "ErxNotification clinical \"" + session.ClinicalDBName + "\"");
                }
            }
        }

        private void ProcessDoctors(string erxServer, string erxPort)
        {
            // An exception from any one doctor is not caught here, so it reaches EventWork's catch
            // and skips the remaining doctors of that database.
            StringCollection erxEntityIds =
                TreatingDoctorRepository.GetErxEntityIds();
            foreach (string erxEntityId in erxEntityIds)
                ProcessDoctor(erxEntityId, erxServer, erxPort);
        }

        private void ProcessDoctor(string erxEntityId, string erxServer,
                                   string erxPort)
        {
            // This decides whether another request is made. Only ProcessPayload sets it true, when
            // fewer items came back than TotalNotifications announced.
            bool notificationsPending = false;

            string batchToken;
            string operationStatus = "";
            List<PrescriptionType> prescriptionList = null;

            ZedLog.Log(LogCategory.Debug, "ErxNotification EntityId=" + erxEntityId);
            ZedLog.Log(LogCategory.Debug, "ErxNotification erxServer=" + erxServer);
            ZedLog.Log(LogCategory.Debug, "ErxNotification erxPort=" + erxPort);
            Erx erx = new Erx();
            int requestCount = 0;
            // At most six requests per doctor per run. After the first request 0<5 is tested, and
            // after the sixth 5<5 fails.
            do
            {
                string notificationPayload = 
                    erx.DoctorRequestNotificationListFromErx(erxEntityId, 
                                                             erxServer, 
                                                             erxPort);

                // A reply starting with "Error:" is not parsed as XML and ends polling for this
                // doctor.
                if (!notificationPayload.StartsWith("Error:", 
                                                    StringComparison.CurrentCultureIgnoreCase))
                {
                    ProcessPayload(notificationPayload, out batchToken, out operationStatus, 
                                   out notificationsPending, out prescriptionList);

                    // Only a batch whose OperationResult Status reads "Success" is acknowledged,
                    // and the acknowledgement is sent before SaveNotifications runs.
                    if (operationStatus.Equals("Success", 
                                               StringComparison.CurrentCultureIgnoreCase))
                    {
                        erx.DoctorSendNotificationAcknowledgementToErx(erxEntityId, 
                                                                       erxServer, 
                                                                       erxPort, 
                                                                       batchToken, 
                                                                       operationStatus);

                        // An empty or missing item list stops the loop even if the totals
                        // suggested more.
                        if ((prescriptionList != null) && 
                            (prescriptionList.Count > 0))
                            SaveNotifications(prescriptionList);
                        else
                            notificationsPending = false;
                    }
                    else
                        notificationsPending = false;
                }
                else
                    notificationsPending = false;

                if (!notificationsPending) break;
            } while (requestCount++ < 5);
        }

        /// <summary>
        /// Each record is matched to an encounter segment drug by SCID and sequence number, and
        /// records with no match are skipped without any log entry.
        /// </summary>
        private void SaveNotifications(List<PrescriptionType> prescriptionList)
        {
            DrugRepository.EncounterSegmentDrug esDrug;
            foreach (PrescriptionType prescriptionType in prescriptionList)
            {
                esDrug =
                    DrugRepository.GetEncounterSegmentDrugByERXSCIDSequence(
                        prescriptionType.SCID,
                        prescriptionType.
                            SequenceNum);
                if (esDrug != null)
                    DrugRepository.InsertDrugNotification(esDrug,
                                                          prescriptionType);
            }
        }

        private void ProcessPayload(string payload, out string batchToken,
                                    out string operationStatus,
                                    out bool notificationsPending,
                                    out List<PrescriptionType> prescriptionList)
        {
            batchToken = "";
            notificationsPending = false;
            // This default never equals "Success", so a reply without OperationResult is neither
            // acknowledged nor saved.
            operationStatus = "No operation status found";
            int totalNotifications = 0;
            prescriptionList = null;

            // XDocument.Parse throws on malformed XML, and the exception propagates to EventWork's
            // per-database catch.
            XDocument document = XDocument.Parse(payload);
            // On an XDocument, Elements() yields only the root. It is matched by local name, so
            // any namespace is accepted; any other root leaves every output at its default.
            foreach (XElement element in document.Elements())
            {
                if (element.Name.LocalName.Equals(
                     "ePrescriptionNotificationResponse"))
                {
                    foreach (XElement unitElement in element.Elements())
                    {
                        switch (unitElement.Name.LocalName)
                        {
                            case "EPrescriptions":
                                prescriptionList =
                                    ProcessPrescriptions(unitElement);
                                break;
                            case "NotificationBatchToken":
                                batchToken = unitElement.Value;
                                break;
                            case "TotalNotifications":
                                if (!Int32.TryParse(unitElement.Value,
                                                   out totalNotifications))
                                    throw new 
                                        ClinicalException(
                                        "ERX TotalNotifications not an integer" 
                                        + unitElement.Value);
                                break;
                            case "OperationResult":
                                // This is null when OperationResult has no Status child.
                                operationStatus =
                                    GetChildElementValue(unitElement, "Status");
                                break;
                        }
                    }
                }
            }

            // Example: TotalNotifications 120 with 50 item records parsed sets pending, so another
            // request follows. The count is of item records, since each child of Items becomes one
            // record.
            if ((prescriptionList != null) && 
                (prescriptionList.Count < totalNotifications))
                notificationsPending = true;
        }


        private List<PrescriptionType> ProcessPrescriptions(
            XElement prescriptions)
        {
            // These values are declared outside the loop and cleared for each prescription, so a
            // prescription lacking SCID or OriginalSCID does not keep the previous one's value.
            string scid = "";
            // OriginalSCID, when present, takes precedence over SCID as the key for the items.
            string originalScid = "";
            // Unlike scid and originalScid, this is not cleared per prescription; it is recomputed
            // whenever an Items element is reached.
            string parentScid = "";
            var notificationList = new List<PrescriptionType>();

            foreach (XElement prescriptionElement in prescriptions.Elements())
            {
                scid = "";
                originalScid = "";
                foreach (XElement unitElement in
                    prescriptionElement.Elements())
                {
                    switch (unitElement.Name.LocalName)
                    {
                        case "SCID":
                            scid = unitElement.Value ?? "";
                            break;
                        case "OriginalSCID":
                            originalScid = unitElement.Value ?? "";
                            break;

                        case "Items":
                            // Only values read earlier in document order count here, so SCID and
                            // OriginalSCID must precede Items. Example: SCID "B" with OriginalSCID
                            // "A" keys the items to "A"; with no OriginalSCID they are keyed to
                            // "B".
                            parentScid = String.IsNullOrEmpty(originalScid)
                                             ? scid : originalScid;


                            // Every child of Items produces one record, even one with no
                            // recognised child elements.
                            foreach (XElement itemElement in unitElement.Elements())
                            {
                                PrescriptionType notificationType =
                                    ProcessPrescriptionType(parentScid,
                                                            itemElement);
                                if (notificationType != null)
                                    notificationList.Add(notificationType);
                            }

                            break;

                        default:
                            // not implemented element
                            break;
                    }
                }
            }

            return notificationList;
        }


        /// <summary>
        /// Builds one record from an item element by matching child elements on local name. Unknown
        /// elements are ignored, a repeated element overwrites the earlier value, and values that
        /// fail to parse leave the defaults in place.
        /// </summary>
        private PrescriptionType ProcessPrescriptionType(string scid,
                                                         XElement itemElement)
        {
            var prescriptionType = new PrescriptionType();

            prescriptionType.SCID = scid;

            int intValue;
            foreach (XElement unitElement in itemElement.Elements())
            {
                switch (unitElement.Name.LocalName)
                {
                    case "Sequence":
                        // A non-integer Sequence leaves SequenceNum at -1.
                        if (Int32.TryParse(unitElement.Value, out intValue))
                            prescriptionType.SequenceNum = intValue;
                        break;

                    case "State":
                        prescriptionType.State = unitElement.Value ?? "";
                        break;

                    case "Content":
                        foreach (XElement contentElement in
                            unitElement.Elements())
                        {
                            switch (contentElement.Name.LocalName)
                            {
                                case "PrescribedItem":
                                    // GetChildElementValue gives null when
                                    // NumberOfRepeatsAuthorised is absent; ?? "" then makes
                                    // TryParse fail, which leaves the field null.
                                    if (Int32.TryParse(
                                         GetChildElementValue(contentElement,
                                                              "NumberOfRepeatsAuthorised")
                                         ?? "",
                                         out intValue))
                                        prescriptionType.
                                            NumberOfRepeatsAuthorised =
                                            intValue;
                                    break;

                                case "Pharmacy":
                                    prescriptionType.PharmacyName =
                                        GetChildElementValue(contentElement,
                                                             "PharmacyName")
                                        ?? "";
                                    break;

                                case "DispensedItem":
                                    foreach (XElement dispensedElement in
                                        contentElement.Elements())
                                    {
                                        switch (dispensedElement.Name.
                                            LocalName)
                                        {
                                            case "DispenseDate":
                                                try
                                                {
                                                    // The explicit (DateTime?) conversion of an XElement
                                                    // parses the text as an XML date-time. A value it
                                                    // cannot parse throws FormatException, which the
                                                    // catch below turns into a null DispenseDate.
                                                    if
                                                    (!String.IsNullOrEmpty(dispensedElement
                                                                           .
                                                                           Value))
                                                        prescriptionType.
                                                            DispenseDate =
                                                            (DateTime?)
                                                             dispensedElement;
                                                }
                                                catch
                                                {
                                                    prescriptionType.
                                                        DispenseDate = null;
                                                }
                                                break;
                                            case "SupplyNumber":
                                                if
                                                (Int32.
                                                     TryParse(dispensedElement
                                                              .Value ?? "",
                                                              out intValue))
                                                    prescriptionType.
                                                        SupplyNumber = intValue;
                                                break;
                                            case "DispensedItemDescription":
                                                prescriptionType.
                                                    DispensedItemDescription =
                                                    dispensedElement.Value ??
                                                    "";
                                                break;
                                            case "DispensedQuantity":
                                                if
                                                (Int32.
                                                     TryParse(dispensedElement
                                                              .Value ?? "",
                                                              out intValue))
                                                    prescriptionType.
                                                        DispensedQuantity =
                                                        intValue;
                                                break;
                                            case "PharmacyNotes":
                                                prescriptionType.
                                                    PharmacyNotes =
                                                    dispensedElement.Value ??
                                                    "";
                                                break;
                                        }
                                    }
                                    break;
                            }
                        }
                        break; // end of Content
                }
            }
            return prescriptionType;
        }

        /// <summary>
        /// Returns the text of the first direct child with the given local name, ignoring
        /// namespaces. Deeper descendants are not searched, and the result is null when no child
        /// matches.
        /// </summary>
        private string GetChildElementValue(XElement element,
                                            string elementName)
        {
            string value = null;
            foreach (XElement childElement in element.Elements())
            {
                if (childElement.Name.LocalName == elementName)
                {
                    value = childElement.Value;
                    break;
                }
            }

            return value;
        }
    }
}
