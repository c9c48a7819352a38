/*
 * Contract for setting, then reading back, a CorrelationMetadata value.
 */
namespace Valvilio.Logging.Abstractions.Correlation
{
  public interface ICorrelationMetadataProvider
  {
    void SetCorrelationMetadata(CorrelationMetadata metadata);

    CorrelationMetadata GetCorrelationMetadata();
  }
}
