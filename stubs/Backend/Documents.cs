// Stand-in backend: the invoice PDF, the outage map (KML) and the BankID QR image, each made from the data it shows.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using QRCoder;
using static Backend.Store;

namespace Backend;

public static class Documents
{
    /// <summary>A one-page PDF (Helvetica, WinAnsi) with one line of text for each string.</summary>
    public static byte[] Pdf(IEnumerable<string> lines)
    {
        var text = new StringBuilder("BT /F1 11 Tf 56 790 Td 16 TL\n");
        foreach (var line in lines)
            text.Append('(').Append(line.Replace('\u2212', '-').Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") Tj T*\n");
        text.Append("ET");
        var content = Encoding.Latin1.GetBytes(text.ToString());
        string[] objects =
        [
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
            $"<< /Length {content.Length} >>\nstream\n{text}\nendstream"
        ];
        using var pdf = new MemoryStream();
        void Write(string s) => pdf.Write(Encoding.Latin1.GetBytes(s));
        Write("%PDF-1.4\n");
        var offsets = new List<long>();
        for (int i = 0; i < objects.Length; i++)
        {
            offsets.Add(pdf.Position);
            Write($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
        }
        var xref = pdf.Position;
        Write($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
        foreach (var offset in offsets) Write($"{offset:D10} 00000 n \n");
        Write($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return pdf.ToArray();
    }

    public static string OutageStatus(JsonObject outage) =>
        Date(outage["End"]) <= Now ? "Åtgärdat" : Flag(outage["Planned"]) ? "Planerat avbrott" : "Driftstörning";

    /// <summary>The outage map: one placemark for each outage, a point or a line through its positions.</summary>
    public static string Kml(IEnumerable<JsonObject> outages)
    {
        XNamespace ns = "http://www.opengis.net/kml/2.2";
        string Coordinates(JsonNode point) => string.Join(",", point.AsArray().Select(c => Num(c).ToString("0.0000", CultureInfo.InvariantCulture))) + ",0.0";
        var placemarks = outages.Select(o =>
        {
            var status = OutageStatus(o);
            var finished = status == "Åtgärdat";
            var points = o["Points"].AsArray();
            var description = string.Join("<br>", status, $"Start: {Date(o["Start"]):yyyy-MM-dd HH:mm}",
                $"{(finished ? "Slut" : "Beräknat slut")}: {Date(o["End"]):yyyy-MM-dd HH:mm}", $"Berörda kunder: {Num(o["AffectedCustomers"])}", Str(o["Comments"]));
            return new XElement(ns + "Placemark",
                new XElement(ns + "name", $"{Str(o["Title"])}: {Num(o["AffectedCustomers"])}"),
                new XElement(ns + "description", description),
                points.Count == 1
                    ? new XElement(ns + "Point", new XElement(ns + "coordinates", Coordinates(points[0])))
                    : new XElement(ns + "LineString", new XElement(ns + "coordinates", string.Join(" ", points.Select(Coordinates)))));
        });
        return new XDocument(new XElement(ns + "kml", new XElement(ns + "Document", new XElement(ns + "name", "Driftinformation"), placemarks)))
            .ToString();
    }

    /// <summary>A BankID-style animated QR code (changes every second) as a base64 PNG.</summary>
    public static string QrCode(Order order)
    {
        // BankID's own animated QR text is "bankid." followed by the QR start token, the whole
        // seconds since the order started, and a lowercase hex HMAC-SHA256 of those seconds keyed
        // with the QR start secret. This stub puts the auto-start token where the QR start token
        // goes and keys the HMAC with the order reference. Because the seconds are truncated, the
        // image changes once a second: for example, 2.7 s after creation gives 2.
        var seconds = (int)(Now - order.Created).TotalSeconds;
        var code = Convert.ToHexString(HMACSHA256.HashData(Encoding.UTF8.GetBytes(order.Ref), Encoding.UTF8.GetBytes(seconds.ToString()))).ToLowerInvariant();
        using var data = new QRCodeGenerator().CreateQrCode($"bankid.{order.AutoStartToken}.{seconds}.{code}", QRCodeGenerator.ECCLevel.L);
        return Convert.ToBase64String(new PngByteQRCode(data).GetGraphic(6));
    }
}
