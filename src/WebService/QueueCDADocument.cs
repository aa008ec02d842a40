/*
 * Queues a generated document for sending by writing outbox rows through OutboxRepository, and can
 * re-queue the latest earlier send. Queue writes one outbox header keyed by a fresh content id,
 * then one recipient row and one tracking row per address-book recipient or repository, and
 * finally a job row. DuplicateJob copies an existing header, with its recipient and tracking rows,
 * under a new id and adds a job. Both report failure through text rather than by throwing.
 */
using System;
using System.Collections.Generic;
using RenleRio.DB;
using RenleRio.Messaging.HL7;

namespace RenleRio.WebService
{
    public class QueueCDADocument
    {

        public void Queue(CommonCdaParams commonParam, string fromDoctorCode, string fromStaffCode, string fromClinicCode, out string errorMessage, string PCEHR_UserName = "")
        {
            errorMessage = "";
            bool firstRead = false;
            // The content id is a new GUID with hyphens removed and upper-cased, so 32 hex
            // characters; every row of this send shares it.
            string content_id = System.Guid.NewGuid().ToString().Replace("-", "").ToUpper();
            int? epId = null;
            int? doc_id = null;
            // The same DocumentId goes to doc_id for referrals and to epId otherwise; the other
            // one stays null.
            if (commonParam.isReferral == true)
            {
                doc_id = commonParam.DocumentId;
            }
            else
            {
                epId = commonParam.DocumentId;
            }

            try
            {
                if (!string.IsNullOrEmpty(commonParam.RecipientIds))
                {
                    // RecipientLocations is read in parallel and needs an entry at every index of
                    // RecipientIds. Otherwise an IndexOutOfRangeException is caught below and
                    // returned as text.
                    int[] arrIds = Renmera.Common.Utils.IntArrayFromString(commonParam.RecipientIds);
                    int[] arrLocationIds = Renmera.Common.Utils.IntArrayFromString(commonParam.RecipientLocations);

                    for (int i = 0; i < arrIds.Length; i++)
                    {
                        // firstRead makes sure the header row is written once, using the first
                        // recipient's ids; later entries only add their recipient and tracking
                        // rows.
                        if (!firstRead)
                        {
                            OutboxRepository.AddOutbox(content_id, commonParam.PatientId, epId, doc_id, arrIds[i], arrLocationIds[i], null, fromDoctorCode, fromStaffCode, fromClinicCode, PCEHR_UserName);
                            firstRead = true;
                        }
                        OutboxRepository.AddOutboxRecipient(content_id, arrIds[i], arrLocationIds[i], null);
                        OutboxRepository.AddOutboxTracking(content_id, arrIds[i], arrLocationIds[i], null);
                    }
                }


                // The header falls to the first repository only when no recipient came first.
                if (!string.IsNullOrEmpty(commonParam.RepositoryIds))
                {
                    int[] arrIds = Renmera.Common.Utils.IntArrayFromString(commonParam.RepositoryIds);

                    for (int i = 0; i < arrIds.Length; i++)
                    {
                        if (!firstRead)
                        {
                            OutboxRepository.AddOutbox(content_id, commonParam.PatientId, epId, doc_id, null, null, arrIds[i], fromDoctorCode, fromStaffCode, fromClinicCode, PCEHR_UserName);
                            firstRead = true;
                        }
                        OutboxRepository.AddOutboxRecipient(content_id, null, null, arrIds[i]);
                        OutboxRepository.AddOutboxTracking(content_id, null, null, arrIds[i]);
                    }
                }
                // A job is only queued when a header was written; with both lists empty, nothing
                // is stored and the message is returned.
                if (firstRead)
                {
                    OutboxRepository.AddOutboxJob(content_id);
                }
                else
                {
                    //something is wrong
                    errorMessage = "No recipients selected to send the document to";
                }
            }
            catch(ClinicalException err) 
            {
                // Clinical errors give just their message; any other error gives the full
                // exception text, stack trace included.
                errorMessage =  err.Message;
            }
            catch (Exception err)
            {
                errorMessage = err.ToString();
            }
        }

        /// <summary>
        /// Re-queues the most recent outbox entry for this patient, document, entity and recipient
        /// category. It returns empty text on success, or a message when no earlier entry exists or
        /// a step fails; failures are also logged.
        /// </summary>
        public string DuplicateJob(int patientId, int documentId, DocumentEntity documentEntyty, RecipientCategory recipientType)
        {
            string strOut = "";
            bool firstRead = false;
            string newContentId = System.Guid.NewGuid().ToString().Replace("-", "").ToUpper();
            //Create a job again
            string previousOutboxContentId = OutboxRepository.getLatestOutboxContentId(patientId, documentId, documentEntyty, recipientType);
            
            try
            {
                if (!string.IsNullOrEmpty(previousOutboxContentId))
                {
                    // Copy order is header first, then the recipients and tracking rows for the
                    // given category, all under the new id, before the job is added.
                    OutboxRepository.copyOutboxData(previousOutboxContentId, newContentId);                    
                    OutboxRepository.copyOutboxRecipients(previousOutboxContentId, newContentId, recipientType);
                    OutboxRepository.copyOutboxTracking(previousOutboxContentId, newContentId, recipientType);
                    firstRead = true;
                }
                if (firstRead)
                {
                    OutboxRepository.AddOutboxJob(newContentId);
                    // Address-book sends leave the document's upload status alone; every other
                    // category resets it to pesUnknown.
                    if(!(recipientType.Equals(RecipientCategory.deAddressBook)))
                    {
                        PatientDocumentRepository.SetDocumentStatus(documentId, patientId, PcehrUploadStatus.pesUnknown, documentEntyty);
                    }
                    
                }
                else
                {
                    strOut = "No previous jobs found";
                }
            }
            catch (ClinicalException e)
            {
                Renmera.Common.ZedLog.LogError(e, "DuplicateJob");
                strOut = e.Message;
            }
            catch (Exception e)
            {
                Renmera.Common.ZedLog.LogError(e,"DuplicateJob");
                strOut = e.ToString();
            }

            return strOut;
        }


    }
}
