/*
 * Plain data holder for a document type's numeric id, type, display name and code.
 */
namespace RenleRio
{
  public class DocumentFormat
  {
    public int DocumentTypeId { get; set; }
    public string DocumentType { get; set; }
    public string DocumentTypeName { get; set; }
    public string DocumentTypeCode { get; set; }
  }
}
