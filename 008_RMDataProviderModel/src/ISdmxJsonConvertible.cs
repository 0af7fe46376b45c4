/*
 * Contract for writing an object as JSON, to a writer or string, and reading it back.
 */
using Newtonsoft.Json;

namespace RMDataProvider.Model
{
    interface ISdmxJsonConvertible
    {
        void WriteToSdmxJson(JsonWriter writer);
        string ToSdmxJson();
        void FromSdmxJson(string sdmxJson);
    }
}
