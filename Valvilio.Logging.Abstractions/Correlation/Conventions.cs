/*
 * Default names for carrying a correlation id: an HTTP header name and a log property name.
 */
namespace Valvilio.Logging.Abstractions.Correlation {
  public static class Conventions {
    public const string DefaultCorrelationIdHttpHeader = "Request-Id";
    public const string DefaultCorrelationIdPropertyName = "correlationId";
  }
}
