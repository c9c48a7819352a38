/*
 * Holds a correlation id that is fixed once the object is constructed.
 */
namespace Valvilio.Logging.Abstractions.Correlation {
  public sealed class CorrelationMetadata {
    public CorrelationMetadata(string correlationId = null) {
      // A null, empty or whitespace-only id is replaced by a new GUID's text, UTF-8 encoded, then
      // Base64-encoded.
      CorrelationId = string.IsNullOrWhiteSpace(correlationId)
        ? System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(System.Guid.NewGuid().ToString())) 
        : correlationId;
    }

    public string CorrelationId { get; }
  }
}
