/*
 * The outage map feed (KML 2.2) as read by XmlSerializer: a document of placemarks, each with a
 * name, a description and a point or a line of "lon,lat[,alt]" coordinates.
 */
using System.Xml.Serialization;

namespace ObveDex.Core.Models.Dtos;

[XmlType(AnonymousType = true, Namespace = "http://www.opengis.net/kml/2.2")]
[XmlRoot(Namespace = "http://www.opengis.net/kml/2.2", IsNullable = false)]
public class kml
{
    public kmlDocument Document { get; set; }
}

[XmlType(AnonymousType = true, Namespace = "http://www.opengis.net/kml/2.2")]
public class kmlDocument
{
    [XmlElement("Placemark")]
    public kmlDocumentPlacemark[] Placemark { get; set; }
}

[XmlType(AnonymousType = true, Namespace = "http://www.opengis.net/kml/2.2")]
public class kmlDocumentPlacemark
{
    public string name { get; set; }
    public string description { get; set; }
    public kmlDocumentPlacemarkPoint Point { get; set; }
    public kmlDocumentPlacemarkLineString LineString { get; set; }
}

[XmlType(AnonymousType = true, Namespace = "http://www.opengis.net/kml/2.2")]
public class kmlDocumentPlacemarkPoint
{
    public string coordinates { get; set; }
}

[XmlType(AnonymousType = true, Namespace = "http://www.opengis.net/kml/2.2")]
public class kmlDocumentPlacemarkLineString
{
    public string coordinates { get; set; }
}
