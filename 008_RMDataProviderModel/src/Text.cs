/*
 * Wraps a TextType and forwards its value and lang as XML text and an xml:lang attribute. Content
 * itself is skipped by XmlSerializer, so the values are written only once.
 */
using System;
using System.Xml.Serialization;

namespace RMDataProvider.Model
{
    [Serializable]
    public class Text
    {
        private TextType ContentValue;

        public Text()
        {
            Content = new TextType();
        }

        public Text(String val, String language)
        {
            Content = new TextType(val, language);
        }

        [XmlIgnore]
        public  TextType Content
        {
            get
            {
                return this.ContentValue;
            }
            set
            {
                this.ContentValue = value;
            }
        }

        [XmlText(typeof(string))]
        public String TypedValue
        {
            // TypedValue and lang both go through ContentValue, so they need Content to be
            // non-null. Both constructors set it.
            get
            {
                return ContentValue.TypedValue;
            }
            set
            {
                this.ContentValue.TypedValue = value;
            }
        }

        [XmlAttribute(Namespace = "http://www.w3.org/XML/1998/namespace")]
        public String lang{
            get
            {
                return ContentValue.lang;
            }
            set
            {
                this.ContentValue.lang = value;
                }
            }
    }
}
