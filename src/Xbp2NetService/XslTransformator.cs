using System.Xml.Xsl;

namespace Xbp2NetService
{
    /// <summary>
    /// Applies an XSLT style sheet to an XML file and writes the result.
    /// </summary>
    public class XslTransformator
    {
        public void Transform(string xmlFile, string styleSheet, string htmlFile)
        {
            XslCompiledTransform transform = new XslCompiledTransform();
            transform.Load(styleSheet);
            transform.Transform(xmlFile, htmlFile);
        }
    }
}
