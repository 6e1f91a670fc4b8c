/*
 * Builds a PushMessage from a push payload, given either as a key/value dictionary or as separate
 * strings, and classifies it as Driftmeddelanden or Bevakning. The dictionary overload pulls the
 * known keys and hands them to the string overload, which picks the PushMessageType and copies the
 * fields.
 */
namespace ObveDex.Core.Models;

public class PushMessage
{
    public string Id { get; set; }
    public string Title { get; set; }
    public string Subtitle { get; set; }
    public string Message { get; set; }
    public string MessageType { get; set; }
    public string GroupHeader { get; set; }
    public PushMessageType PushMessageType { get; set; }

    public static PushMessage GetPushMessage(IDictionary<string, string> data, string from)
    {
        // A null payload skips classification and yields an object with all strings null and the
        // enum's default value.
        if (data == null) return new PushMessage();

        // Missing keys become empty text rather than null.
        var pId = data.TryGetValue("id", out var id) ? id : string.Empty;
        var pTitle = data.TryGetValue("title", out var title) ? title : string.Empty;
        var psubtitle = data.TryGetValue("subtitle", out var subtitle) ? subtitle : string.Empty;
        var pmessage = data.TryGetValue("message", out var message) ? message : string.Empty;
        var type = data.TryGetValue("type", out var messageType) ? messageType : string.Empty;
        var groupheader = data.TryGetValue("groupheader", out var groupHeader) ? groupHeader : string.Empty;

        return GetPushMessage(pId, pTitle, psubtitle, pmessage, type, groupheader, from);
    }

    public static PushMessage GetPushMessage(string id, string title, string subtitle, string message, string messageType, string groupHeader, string from)
    {
        // The sender suffix wins over the type field: a from value ending in "Bevakning" gives
        // Bevakning even if the type says Driftmeddelanden, and when nothing matches,
        // Driftmeddelanden is kept.
        var ptype = PushMessageType.Driftmeddelanden;
        if (from.EndsWith("Driftinfo"))
        {
            ptype = PushMessageType.Driftmeddelanden;
        }
        else if (from.EndsWith("Bevakning"))
        {
            ptype = PushMessageType.Bevakning;
        }
        else if (messageType.Equals("Driftmeddelanden"))
        {
            ptype = PushMessageType.Driftmeddelanden;
        }
        else if (messageType.Equals("Bevakning"))
        {
            ptype = PushMessageType.Bevakning;
        }
            

        var pushMessage = new PushMessage
        {
            Id = id,
            Title = title,
            Subtitle = subtitle,
            Message = message,
            MessageType = messageType,
            GroupHeader = groupHeader,
            PushMessageType = ptype
        };

        return pushMessage;
    }

}
