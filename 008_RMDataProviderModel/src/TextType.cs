/*
 * A string and its language, which XmlSerializer writes as element text plus an xml:lang
 * attribute.
 */
using System;
using System.Xml.Serialization;

namespace RMDataProvider.Model
{
    [Serializable]
    public class TextType
    {
        [XmlText(typeof(string))]
        public String TypedValue { get; set; }

        [XmlAttribute(Namespace = "http://www.w3.org/XML/1998/namespace")]
        public String lang { get; set; }

        public TextType()
        {
        }

        public TextType(String val,String language)
        {
            this.TypedValue = val;
            this.lang = language;
        }
    }
}
