/*
 * Fetches stored blobs such as documents, PDFs, images and e-documents from a SOAP service on the
 * local machine, reached on a given port. Requests are GET_FILE_BLOB XML naming the patient,
 * table, field, key and a load offset. The string path makes one call and decodes the bytes as
 * UTF-8, unzipping first when they form a zip. The byte path repeats calls and appends each chunk
 * until the reply's LOADFROM reaches its DATASIZE. Each operation creates its own client and
 * closes or aborts it before returning.
 */
using System;
using System.Collections.Generic;
using RenleRio;
using RenleRio.CRSAppServer;
using System.ServiceModel;
using System.Text;

namespace Renmera.Common
{
    public class CrsAppServiceWrapper
    {
        /// <summary>
        /// Shorthand for the fuller overload with the DOCUMENT_BLOB field and a null fileToUnzip.
        /// </summary>
        public static string GetBlobAsString(int port, int patientId, bool isReferral, int documentId) { 
            return GetBlobAsString(port, patientId, null, isReferral, "DOCUMENT_BLOB", documentId);
        }

        /// <summary>
        /// The PDF's own bytes, fetched in chunks; a zipped blob gives its first file.
        /// </summary>
        public static byte[] GetPDFBlob(int port, int patientId, bool isReferral, int documentId)
        {
            byte[] data = GetBlob(port, patientId, (isReferral ? "CRS_REF_DOCUMENT" : "CRS_PATIENT_DOCUMENT"), "DOCUMENT_PDF_BLOB", documentId);
            byte[] pdf;
            string fileName;
            // When the data is a zip but cannot be unzipped, the raw bytes are returned as they
            // are.
            return Compression.IsZip(data) && Compression.UnzipFile(data, null, out pdf, out fileName) ? pdf : data;
        }


        public static string GetBlobAsString(int port, int patientId, string fileToUnzip, bool isReferral, string fieldName, int documentId )
        {
            // isReferral picks CRS_REF_DOCUMENT over CRS_PATIENT_DOCUMENT, and a new client is
            // made for this one call.
            return BlobAsString(NewClient(port), patientId, fileToUnzip,
                (isReferral ? "CRS_REF_DOCUMENT" : "CRS_PATIENT_DOCUMENT"), fieldName, documentId);
        }

        public static string GetImageBlobAsString(int port, int patientId, int imageId)
        {
            return BlobAsString(NewClient(port), patientId, "", "ATTACHMENT", "DATA", imageId);
        }

        public static string GetEDocumentBlobAsString(int port, int patientId, int documentId)
        {
            return BlobAsString(NewClient(port), patientId, "", "CRS_EDOCUMENT", "DATA", documentId);
        }

        public static byte[] GetDocumentBlob(int port, int patientId, bool isReferral, int documentId)
        {
            return GetBlob(port, patientId, (isReferral ? "CRS_REF_DOCUMENT" : "CRS_PATIENT_DOCUMENT"), "DOCUMENT_BLOB", documentId);
        }
        
        private static string BlobAsString(BinaryFileClient client, int patientId, string fileToUnzip, string tableName, string fieldName, int documentId)
        {
            // LOADFROM is left empty and only one request is made, so only what that single reply
            // returns is decoded.
            string LoadFromXml = string.Format("<GET_FILE_BLOB><PATIENT_ID>{0}</PATIENT_ID><TABLE>{1}</TABLE><FIELD>{2}</FIELD><KEY>{3}</KEY><LOADFROM>{4}</LOADFROM></GET_FILE_BLOB>",
                patientId, tableName, fieldName, documentId, "");

            string outXml;
            byte[] data = new byte[0];

            // A failed call or a null payload raises an exception carrying the server's reply XML
            // as its message. The client is closed after its one call.
            bool got;
            try
            {
                got = client.GetBlob(LoadFromXml, out outXml, out data);
            }
            finally
            {
                CloseClient(client);
            }
            if ((!got) || (data == null))
                throw new Exception(outXml);
            else
            {
                byte[] uncompressedData;
                string fileName;
                UTF8Encoding encoding = new UTF8Encoding();
                if (Compression.IsZip(data))
                {
                    // A zip that fails to unzip is decoded from the raw bytes instead.
                    return encoding.GetString(Compression.UnzipFile(data, fileToUnzip, out uncompressedData, out fileName) ? uncompressedData : data);
                }
                return encoding.GetString(data);
            }
        }

        /// <summary>
        /// Example: the first request has LOADFROM 0. If the reply reports LOADFROM 100000 and
        /// DATASIZE 250000, the loop asks again from 100000 and stops once a reply reports LOADFROM
        /// 250000. A reply with neither tag leaves 0 and -1, which ends the loop after one call.
        /// </summary>
        private static byte[] GetBlob(int serverPort, int patientId, string tableName, string fieldName, int documentId)
        {
            int loadFrom = 0;
            int dataSize = -1;
            string outXml = null;
            byte[] data = new byte[0];
            List<byte> dataList = new List<byte>();
            BinaryFileClient client = NewClient(serverPort);
            try
            {
                do
                {
                    string LoadFromXml = string.Format("<GET_FILE_BLOB><PATIENT_ID>{0}</PATIENT_ID><TABLE>{1}</TABLE><FIELD>{2}</FIELD><KEY>{3}</KEY><LOADFROM>{4}</LOADFROM></GET_FILE_BLOB>",
                        patientId, tableName, fieldName, documentId, loadFrom);

                    // A false result or null data throws RenmeraException carrying the reply XML;
                    // the finally block still closes the client.
                    if ((!client.GetBlob(LoadFromXml, out outXml, out data)) || (data == null))
                        throw new RenmeraException(outXml);

                    dataList.AddRange(data);
                    ExtractResultInfo(outXml, out loadFrom, out dataSize);
                } while ((loadFrom < dataSize));
            }
            finally
            {
                CloseClient(client);
            }

            return dataList.ToArray();
        }


        /// <summary>
        /// Extract the ResultInfoXML information on current load position and expected datasize
        /// </summary>
        /// <param name="ResultInfoXML">XML containing the element tags: &lt;LOADFROM&gt; and &lt;DATASIZE&gt;</param>
        /// <param name="loadPosition">out numeric value containing the extracted loadfrom value</param>
        /// <param name="dataSize">out numeric value containing the extracted datasize value</param>
        private static void ExtractResultInfo(string ResultInfoXML, out int loadPosition, out int dataSize)
        {
            const string LOADFROMSTART = "<LOADFROM>";
            const string LOADFROMEND = "</LOADFROM>";

            const string DATASIZETSTART = "<DATASIZE>";
            const string DATASIZEEND = "</DATASIZE>";

            dataSize = -1;
            loadPosition = 0;

            // Only the first occurrence of each tag is used.
            int loadFromStart = ResultInfoXML.IndexOf(LOADFROMSTART, 0);
            int loadFromEnd = ResultInfoXML.IndexOf(LOADFROMEND, 0);

            int dataSizeStart = ResultInfoXML.IndexOf(DATASIZETSTART, 0);
            int dataSizeEnd = ResultInfoXML.IndexOf(DATASIZEEND, 0);

            // A value is read only when both of its tags are found; a missing tag gives -1.
            if (dataSizeStart >= 0 && dataSizeEnd >= 0)
            {
                string keyValue = ResultInfoXML.Substring(dataSizeStart + DATASIZETSTART.Length, dataSizeEnd - dataSizeStart - DATASIZETSTART.Length);
                // A blank value keeps the default, while non-numeric text makes int.Parse throw;
                // "<LOADFROM>4096</LOADFROM><DATASIZE>9000</DATASIZE>" yields 4096 and 9000.
                if (!keyValue.Trim().Equals("")) dataSize = int.Parse(keyValue);
            }

            if (loadFromStart >= 0 && loadFromEnd >= 0)
            {
                string keyValue = ResultInfoXML.Substring(loadFromStart + LOADFROMSTART.Length, loadFromEnd - loadFromStart - LOADFROMSTART.Length);
                if (!keyValue.Trim().Equals("")) loadPosition = int.Parse(keyValue);
            }
        }

        /// <summary>
        /// Closes the client's channel, or aborts it when the channel has faulted.
        /// </summary>
        private static void CloseClient(BinaryFileClient client)
        {
            // Calling Close on a faulted WCF channel throws, so such a channel is aborted instead.
            if (client.State == CommunicationState.Faulted)
                client.Abort();
            else
                client.Close();
        }

        private static BinaryFileClient NewClient(int port)
        {
            BasicHttpBinding httpBinding = new BasicHttpBinding();
            httpBinding.Name = "IBinaryFilebinding";
            // Buffer, pool and received-message limits are all 5 * 1048576 = 5,242,880 bytes; WCF
            // rejects a larger reply, so each chunk must fit.
            httpBinding.MaxBufferSize = 5 * 1048576;
            httpBinding.MaxBufferPoolSize = httpBinding.MaxBufferSize;
            httpBinding.MaxReceivedMessageSize = httpBinding.MaxBufferSize;

            // The endpoint is the IBinaryFile service path over plain HTTP on localhost at the
            // given port.
            EndpointAddress endPoint = new EndpointAddress("http://localhost:"+port+"/soap/IBinaryFile");
            return new BinaryFileClient(httpBinding, endPoint);
        }
    }
}
