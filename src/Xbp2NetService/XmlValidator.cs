using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;

namespace Xbp2NetService
{
    /// <summary>
    /// Validates an XML file against an XSD schema and collects each validation message.
    /// </summary>
    public class XmlValidator
    {
        public List<string> Errors { get; } = new List<string>();

        public bool Validate(string xmlFile, string schemaFile)
        {
            Errors.Clear();
            XmlReaderSettings settings = new XmlReaderSettings { ValidationType = ValidationType.Schema };
            settings.Schemas.Add(null, schemaFile);
            settings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
            settings.ValidationEventHandler += (sender, e) =>
                Errors.Add("Line " + e.Exception.LineNumber + ", position " + e.Exception.LinePosition + ": " + e.Message);
            using (XmlReader reader = XmlReader.Create(xmlFile, settings))
            {
                while (reader.Read())
                {
                }
            }
            return Errors.Count == 0;
        }
    }
}
