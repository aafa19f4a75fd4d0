/*
 * XmlSerializer mappings for an ArrayOfAllSupplier document whose AllSupplier children each carry
 * a hotel name, a hotel code and an integer source id.
 */
#region Using

using System.Collections.Generic;
using System.Xml.Serialization;

#endregion

[XmlRoot(ElementName = "AllSupplier")]
public class AllSupplier
{
    #region Properties

    [XmlElement(ElementName = "HotelName")]
    public string HotelName { get; set; }

    [XmlElement(ElementName = "HotelCode")]
    public string HotelCode { get; set; }

    [XmlElement(ElementName = "SourceId")]
    public int SourceId { get; set; }

    #endregion
}

[XmlRoot(ElementName = "ArrayOfAllSupplier")]
public class ArrayOfAllSupplier
{
    #region Properties

    /// <summary>
    /// With XmlElement on the list, each AllSupplier element sits directly under the root with no
    /// wrapping element.
    /// </summary>
    [XmlElement(ElementName = "AllSupplier")]
    public List<AllSupplier> AllSupplier { get; set; }

    #endregion
}
