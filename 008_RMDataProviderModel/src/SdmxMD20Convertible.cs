/*
 * Base for types with an MD20 text form. Subclasses parse and append into a StringBuilder, and
 * ToSdmxMD20 returns that text, passing the optional conversion dictionary through.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace RMDataProvider.Model
{
    [Serializable]
    public abstract class SdmxMD20Convertible : ISdmxMD20Convertible
    {
        public abstract void FromSdmxMD20(String sdmxMD20);

        public String ToSdmxMD20(Dictionary<String, String> conversionWord = null)
        {
            StringBuilder sb = new StringBuilder();
            WriteToSdmxMD20(sb, conversionWord);
            return sb.ToString();
        }

        public abstract void WriteToSdmxMD20(StringBuilder writer, Dictionary<String, String> conversionWord = null);
    }
}
