/*
 * Queries a remote document registry over SOAP for a patient's document list, and returns the
 * result either as XML or as a single matched entry. Each public method logs the caller's
 * identifiers and then calls one of the private getDocumentListResponse overloads. A
 * FaultException carrying StandardErrorType becomes a PcehrException with the fault's error code
 * and message, and any other exception is rethrown as a plain Exception wrapping the original. The
 * private overloads share one sequence: populate pcehrVO from the port, build the certificate and
 * header from it, build the ad hoc query, attach a certificate validation callback to the
 * process-wide ServicePointManager, send, then detach the callback and log the SOAP messages.
 */
using Nehta.VendorLibrary.PCEHR;
using Nehta.VendorLibrary.PCEHR.DocumentRegistry;
using System;
using System.Security.Cryptography.X509Certificates;
using Nehta.VendorLibrary.Common;
using RenleRio.Pcehr.Common;
using Renmera.Common;
using System.Net.Security;
using System.Net;
using System.Collections.Generic;
using System.ServiceModel;

namespace RenleRio.Pcehr
{
    internal class DocumentListWrapper
    {
        /// <summary>
        /// This overload queries with no filter beyond the patient's IhiNumber and one document
        /// status; getDocumentMetadata and the two-argument GetDocumentList use it.
        /// </summary>
        private Nehta.VendorLibrary.PCEHR.DocumentRegistry.AdhocQueryResponse getDocumentListResponse(int port, PcehrVO pcehrVO)
        {
            // Runs before the certificate and header are built, so anything it sets on pcehrVO is
            // reflected in them.
            PcehrCommon.PopulatePcehrVO(port, pcehrVO);
                
            X509Certificate2 pAccessCertificate = PcehrCommon.CreatePcehrSertificate(pcehrVO);
            CommonPcehrHeader pCommonPcehrHeader = PcehrCommon.CreatePcehrHeader(pcehrVO);

            // The one certificate is passed for both certificate arguments of the client, and the
            // endpoint comes from the static PcehrVO.GetDocumentListURL, not from this pcehrVO.
            GetDocumentListClient pGetDocumentListClient = new GetDocumentListClient(new Uri(PcehrVO.GetDocumentListURL()), pAccessCertificate, pAccessCertificate);
            RemoteCertificateValidationCallback handler = new RemoteCertificateValidationCallback(PcehrCommon.ValidateServiceCertificate);
            // ServerCertificateValidationCallback is process-wide, so while it is attached it also
            // governs other HTTPS connections the process makes; the finally block detaches this
            // same delegate instance.
            System.Net.ServicePointManager.ServerCertificateValidationCallback += handler;

            // set up the AdhocQueryBuilder
            AdhocQueryBuilder pAdhocQueryBuilder = new AdhocQueryBuilder(pcehrVO.IhiNumber, new[] { default(DocumentStatus) });
            // The builder was given a single status, default(DocumentStatus), which is the enum's
            // zero value.
            AdhocQueryRequest pAdhocQueryRequest = pAdhocQueryBuilder.BuildRequest();

            try
            {
                return pGetDocumentListClient.GetDocumentList(pCommonPcehrHeader, pAdhocQueryRequest);
            }
            finally
            {
                // Runs whether the service call returns or throws, so the callback is detached and
                // the captured SOAP traffic is logged on both paths.
                System.Net.ServicePointManager.ServerCertificateValidationCallback -= handler;
                PcehrCommon.logSoap(pGetDocumentListClient.SoapMessages, "getDocumentListResponse", true);
            }
        }

        /// <summary>
        /// In this overload each filter arrives as a string of integers, which
        /// Utils.IntArrayFromString parses and each value is cast to the matching registry enum.
        /// </summary>
        private Nehta.VendorLibrary.PCEHR.DocumentRegistry.AdhocQueryResponse getDocumentListResponse(int port, PcehrVO pcehrVO, PcehrSearchCriteria SearchCriteria)
        {
            PcehrCommon.PopulatePcehrVO(port, pcehrVO);

            X509Certificate2 pAccessCertificate = PcehrCommon.CreatePcehrSertificate(pcehrVO);
            CommonPcehrHeader pCommonPcehrHeader = PcehrCommon.CreatePcehrHeader(pcehrVO);

            GetDocumentListClient pGetDocumentListClient = new GetDocumentListClient(new Uri(PcehrVO.GetDocumentListURL()), pAccessCertificate, pAccessCertificate);
            RemoteCertificateValidationCallback handler = new RemoteCertificateValidationCallback(PcehrCommon.ValidateServiceCertificate);

         
            List<DocumentStatus> lDocumentStatus = new List<DocumentStatus>();
            // DocStatus is applied unconditionally, unlike the filters below, which are skipped
            // when their string is empty. The casts to enum types do not check that a value is a
            // defined member.
            foreach (int iEnum in Utils.IntArrayFromString(SearchCriteria.DocStatus))
            {
                lDocumentStatus.Add((DocumentStatus)iEnum);
            }


            // set up the AdhocQueryBuilder
            AdhocQueryBuilder pAdhocQueryBuilder = new AdhocQueryBuilder(pcehrVO.IhiNumber, lDocumentStatus);


            // An empty string leaves the builder's ClassCode unset, so the query does not filter
            // on it.
            if (SearchCriteria.ClassCode != "")
            {
                List<ClassCodes> classCode = new List<ClassCodes>();
                foreach (int iEnum in Utils.IntArrayFromString(SearchCriteria.ClassCode))
                {
                    classCode.Add((ClassCodes)iEnum);
                }

                pAdhocQueryBuilder.ClassCode = classCode;
            }

            if (SearchCriteria.TypeCode != "")
            {
                // TypeCode values are cast to ClassCodes, the same enum as ClassCode, and then
                // assigned to the builder's TypeCode.
                List<ClassCodes> typeCode = new List<ClassCodes>();
                foreach (int iEnum in Utils.IntArrayFromString(SearchCriteria.TypeCode))
                {
                    typeCode.Add((ClassCodes)iEnum);
                }

                pAdhocQueryBuilder.TypeCode = typeCode;
            }

            if (SearchCriteria.PracticeSettingCode != "")
            {
                List<PracticeSettingTypes> practiceSettingCode = new List<PracticeSettingTypes>();
                foreach (int iEnum in Utils.IntArrayFromString(SearchCriteria.PracticeSettingCode))
                {
                    practiceSettingCode.Add((PracticeSettingTypes)iEnum);
                }

                pAdhocQueryBuilder.PracticeSettingCode = practiceSettingCode;
            }

            if (SearchCriteria.HealthcareFacilityTypeCode != "")
            {
                List<HealthcareFacilityTypeCodes> healthcareFacilityTypeCode = new List<HealthcareFacilityTypeCodes>();
                foreach (int iEnum in Utils.IntArrayFromString(SearchCriteria.HealthcareFacilityTypeCode))
                {
                    healthcareFacilityTypeCode.Add((HealthcareFacilityTypeCodes)iEnum);
                }

                pAdhocQueryBuilder.HealthcareFacilityTypeCode = healthcareFacilityTypeCode;
            }

            // Both creation-time bounds are always set, at second precision, from the criteria's
            // CreationTimeFrom and CreationTimeTo.
            pAdhocQueryBuilder.CreationTimeFrom = new ISO8601DateTime(SearchCriteria.CreationTimeFrom, ISO8601DateTime.Precision.Second);
            pAdhocQueryBuilder.CreationTimeTo   = new ISO8601DateTime(SearchCriteria.CreationTimeTo,   ISO8601DateTime.Precision.Second);


            AdhocQueryRequest pAdhocQueryRequest = pAdhocQueryBuilder.BuildRequest();

            // Added once the request is built, so a criterion that fails to parse leaves no callback behind.
            System.Net.ServicePointManager.ServerCertificateValidationCallback += handler;
            try
            {
                // Log Request XML File
                ZedLog.Log("Input XML File ");
                // The serialized request is logged before sending, so the attempted query appears
                // in the log even if the call fails.
                ZedLog.Log(Extensions.SerializeToXml(pAdhocQueryRequest).OuterXml);

                return pGetDocumentListClient.GetDocumentList(pCommonPcehrHeader, pAdhocQueryRequest);
            }
            finally
            {
                System.Net.ServicePointManager.ServerCertificateValidationCallback -= handler;
                PcehrCommon.logSoap(pGetDocumentListClient.SoapMessages, "getDocumentListResponse", true);
            }
        }

        /// <summary>
        /// Finds one entry in the unfiltered list. It scans each ExtrinsicObject's external
        /// identifiers for the one whose first localized name is XDSDocumentEntry.uniqueId, and
        /// compares that identifier's value to documentId, ignoring case under the current culture.
        /// With an empty repositoryId the first match is returned; otherwise the entry must also
        /// carry a repositoryUniqueId slot whose first value matches. For documentId "abc" and a
        /// null repositoryId, an entry with uniqueId "ABC" is returned. Null means no entry matched
        /// or the response was null.
        /// </summary>
        public ExtrinsicObjectType getDocumentMetadata(int port, PcehrVO pcehrVO, string documentId, string repositoryId)
        {
            // Logs the patient, provider, user and organisation identifiers of the request before
            // the call.
            ZedLog.Log($"GetDocumentList port={port} ihi={pcehrVO.IhiNumber} hpii={pcehrVO.HpiiNumber} userId={pcehrVO.UserId} hpio={pcehrVO.OrganisationId} practiceName={pcehrVO.OrganisationName}");


            try
            {
                // Get DocumentItems where the userId is authorised to view them
                AdhocQueryResponse response = getDocumentListResponse(port, pcehrVO);

                if (response != null)
                {
                    foreach (ExtrinsicObjectType type in response.RegistryObjectList.ExtrinsicObject)
                    {
                        foreach (ExternalIdentifierType val in type.ExternalIdentifier)
                        {
                            if (val.Name.LocalizedString.Length > 0 && val.Name.LocalizedString[0].value.Equals("XDSDocumentEntry.uniqueId"))
                            {
                                // Match on document Id
                                if (val.value.Equals(documentId, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    if (string.IsNullOrEmpty(repositoryId))
                                    {
                                        return type;
                                    }
                                    else
                                    {
                                        foreach (SlotType1 slot in type.Slot)
                                        {
                                            // Only the first value of the slot is compared; if no
                                            // slot matches, the scan carries on with this entry's
                                            // remaining identifiers.
                                            if (slot.name.Equals("repositoryUniqueId") && slot.ValueList.Value.Length>0 && (slot.ValueList.Value[0].Equals(repositoryId, StringComparison.CurrentCultureIgnoreCase)))
                                            {
                                                return type;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // The uniqueId identifier did not match, so the rest of this
                                    // entry's identifiers are skipped and the search moves to the
                                    // next entry.
                                    break;
                                }

                            }
                        }
                    }
                }
                return null;
            }
            catch (FaultException<PCEHRProfile.StandardErrorType> fe)
            {
                ZedLog.Log("GetDocumentList End Error - FaultException");
                ZedLog.LogError(fe, $"GetDocumentList {fe.Detail.errorCode} {fe.Detail.message}");

                // Carries the service's error code and message to the caller as a PcehrException;
                // the original fault is logged above but not attached.
                throw new PcehrException(fe.Detail.errorCode.ToString(), fe.Detail.message);
            }
            catch (Exception e)
            {
                ZedLog.Log("GetDocumentList End Error - Exception");
                ZedLog.LogError(e, "GetDocumentList " + e.Message + (e.Data != null ? e.Data.ToString() : ""));
                // Rethrows with the same message and with the original as InnerException, so the
                // original stack trace is kept there.
                throw new Exception(e.Message, e);
            }
        }

        /// <summary>
        /// Logs the whole RegistryObjectList as XML text and returns it. Unlike
        /// getDocumentMetadata, it does not test the response for null, so a null response fails
        /// through the general catch below.
        /// </summary>
        public string GetDocumentList(int port, PcehrVO pcehrVO)
        {
            ZedLog.Log($"GetDocumentList port={port} ihi={pcehrVO.IhiNumber} hpii={pcehrVO.HpiiNumber} userId={pcehrVO.UserId} hpio={pcehrVO.OrganisationId} practiceName={pcehrVO.OrganisationName}");

            
            try
            {
                // Get DocumentItems where the userId is authorised to view them
                AdhocQueryResponse response = getDocumentListResponse(port, pcehrVO);

                string xmlString = response.RegistryObjectList.SerializeToXml().OuterXml;
                ZedLog.Log(xmlString);
                return response.RegistryObjectList.SerializeToXml().OuterXml;
            }
            catch (FaultException<PCEHRProfile.StandardErrorType> fe)
            {
                ZedLog.Log("GetDocumentList End Error - FaultException");
                ZedLog.LogError(fe, $"GetDocumentList {fe.Detail.errorCode} {fe.Detail.message}");

                throw new PcehrException(fe.Detail.errorCode.ToString(), fe.Detail.message);
            }
            catch (Exception e)
            {
                ZedLog.Log("GetDocumentList End Error - Exception");
                ZedLog.LogError(e, "GetDocumentList " + e.Message + (e.Data != null ? e.Data.ToString() : ""));
                throw new Exception(e.Message, e);
            }
        }



        /// <summary>
        /// Works like the two-argument overload but builds the query from SearchCriteria; errors in
        /// parsing the criteria are mapped by the same two catch blocks.
        /// </summary>
        public string GetDocumentList(int port, PcehrVO pcehrVO, PcehrSearchCriteria SearchCriteria)
        {
            ZedLog.Log($"GetDocumentList port={port} ihi={pcehrVO.IhiNumber} hpii={pcehrVO.HpiiNumber} userId={pcehrVO.UserId} hpio={pcehrVO.OrganisationId} practiceName={pcehrVO.OrganisationName}");
 

            try
            {
                // Get DocumentItems where the userId is authorised to view them
                AdhocQueryResponse response = getDocumentListResponse(port, pcehrVO, SearchCriteria);

                string xmlString = response.RegistryObjectList.SerializeToXml().OuterXml;
                ZedLog.Log(xmlString);
                return response.RegistryObjectList.SerializeToXml().OuterXml;
            }
            catch (FaultException<PCEHRProfile.StandardErrorType> fe)
            {
                ZedLog.Log("GetDocumentList End Error - FaultException");
                ZedLog.LogError(fe, $"GetDocumentList {fe.Detail.errorCode} {fe.Detail.message}");

                throw new PcehrException(fe.Detail.errorCode.ToString(), fe.Detail.message);
            }
            catch (Exception e)
            {
                ZedLog.Log("GetDocumentList End Error - Exception");
                ZedLog.LogError(e, "GetDocumentList " + e.Message + (e.Data != null ? e.Data.ToString() : ""));
                throw new Exception(e.Message, e);
            }
        }
    }
}
