/*
 * Holds a token, its expiry as a long, and a URL.
 */
namespace ObveDex.Core.Models.Dtos
{
    internal class SmartControlDto
    {
        public string Token { get; set; }

        public long ExpiresAt { get; set; }

        public string GetUrl { get; set; }
    }
}
