/*
 * Round-trips the report model. An imported report with two item results goes through ToSdmxJson
 * and FromSdmxJson and must keep every field. Text and TextType are serialized with XmlSerializer
 * and read back.
 */
using System.IO;
using System.Xml.Serialization;
using RMDataProvider.Model;
using RMDataProvider.Model.DTO;

namespace Tests.Common;

public class ReportModelTests
{
    [Fact]
    public void ImportedReportRoundTripsThroughJson()
    {
        var report = new ImportedReportData
        {
            File = "report.xml",
            ReportItemResultList = new List<ReportItemResult>
            {
                new ReportItemResult("R1", true)
                {
                    Message = "imported",
                    Target = new TargetType { Id = "DF_TARGET", ReferenceValues = new Dictionary<string, string> { ["DATAFLOW"] = "AG:DF(1.0)" } }
                },
                new ReportItemResult("R2", false) { Message = "rejected" }
            }
        };

        var read = new ImportedReportData();
        // The second item has no Target, so the round trip must leave it null rather than create
        // an empty one.
        read.FromSdmxJson(report.ToSdmxJson());

        Assert.Equal("report.xml", read.File);
        Assert.Equal(2, read.ReportItemResultList.Count);
        var first = read.ReportItemResultList[0];
        Assert.Equal(("R1", true, "imported"), (first.Id, first.Result, first.Message));
        Assert.Equal("DF_TARGET", first.Target.Id);
        Assert.Equal("AG:DF(1.0)", first.Target.ReferenceValues["DATAFLOW"]);
        var second = read.ReportItemResultList[1];
        Assert.Equal(("R2", false, "rejected"), (second.Id, second.Result, second.Message));
        Assert.Null(second.Target);
    }

    [Theory]
    [InlineData(typeof(Text))]
    [InlineData(typeof(TextType))]
    public void TextSerializesAsElementWithXmlLang(Type type)
    {
        object text = type == typeof(Text) ? new Text("Popolazione", "it") : new TextType("Popolazione", "it");
        var writer = new StringWriter();
        new XmlSerializer(type).Serialize(writer, text);

        var element = System.Xml.Linq.XElement.Parse(writer.ToString());
        Assert.Equal("Popolazione", element.Value);
        // The language must land in the xml:lang attribute of the standard XML namespace, not in a
        // plain lang attribute.
        Assert.Equal("it", (string)element.Attribute(System.Xml.Linq.XNamespace.Xml + "lang"));

        // dynamic reads TypedValue and lang from whichever of the two types was deserialized.
        dynamic read = new XmlSerializer(type).Deserialize(new StringReader(writer.ToString()));
        Assert.Equal("Popolazione", (string)read.TypedValue);
        Assert.Equal("it", (string)read.lang);
    }
}
