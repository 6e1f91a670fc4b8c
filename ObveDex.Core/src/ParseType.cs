/*
 * Response format passed to MakeRequestAsync; WeatherService uses JSON for both its requests.
 */
namespace ObveDex.Core;
public enum ParseType
{
    JSON,
    XML,
    STREAM,
    BYTES
}
