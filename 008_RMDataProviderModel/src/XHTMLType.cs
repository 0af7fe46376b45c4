/*
 * Holds only a language string, with no content of its own.
 */
using System;

namespace RMDataProvider.Model
{
    [Serializable]
    public class XHTMLType
    {
        public String lang { get; set; }

        public XHTMLType()
        {
        }
    }
}
