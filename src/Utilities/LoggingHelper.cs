/*
 * Turns objects into compact JSON for log messages and adds ILogger extensions that attach that
 * JSON as a single structured property.
 */
using Microsoft.Extensions.Logging;
using System.Text.Json;

namespace DataLayer.Utilities
{
    public static class LoggingHelper
    {
        /// <summary>
        /// Uses camel-case names, omits nulls and breaks cycles; a graph nested deeper than 32
        /// levels makes the serializer throw, and SerializeForLogging turns that exception into
        /// text.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            WriteIndented = false,
            DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            ReferenceHandler = System.Text.Json.Serialization.ReferenceHandler.IgnoreCycles,
            MaxDepth = 32
        };

        public static string SerializeForLogging<T>(T obj)
        {
            // For a value type T this check is never true; a null reference is logged as the text
            // null.
            if (obj == null)
                return "null";

            try
            {
                return JsonSerializer.Serialize(obj, JsonOptions);
            }
            catch (Exception ex)
            {
                // A bad object never makes logging fail: the exception message is returned in
                // brackets instead.
                return $"[Serialization Error: {ex.Message}]";
            }
        }

        // Extension methods for common log scenarios - eliminates repetition
        public static void LogInformationWithObject<T>(this ILogger logger, string message, string parameterName, T obj)
        {
            var serialized = SerializeForLogging(obj);
            // With message Saved and parameterName answer, the template becomes Saved | answer:
            // {ObjectData}; the doubled braces survive interpolation as a placeholder that the
            // JSON fills.
            logger.LogInformation($"{message} | {parameterName}: {{ObjectData}}", serialized);
        }

        public static void LogErrorWithObject<T>(this ILogger logger, Exception ex, string message, string parameterName, T obj)
        {
            var serialized = SerializeForLogging(obj);
            logger.LogError(ex, $"{message} | {parameterName}: {{ObjectData}}", serialized);
        }

        public static void LogWarningWithObject<T>(this ILogger logger, string message, string parameterName, T obj)
        {
            var serialized = SerializeForLogging(obj);
            logger.LogWarning($"{message} | {parameterName}: {{ObjectData}}", serialized);
        }
    }
}
