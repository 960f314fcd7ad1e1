/*
 * Serializes any object to indented JSON with Json.NET and overwrites the file at the given path;
 * it always returns true, and write failures surface as exceptions.
 */
using Newtonsoft.Json;
using System.IO;

namespace QuaraRia.Models
{
    public class GCDrillExportJson
    {
        public static bool ExpJsonGeneric<T>(string json_path, T gcdr_setting)
        {
            bool is_exp = true;
            string sett_string = JsonConvert.SerializeObject(gcdr_setting, Newtonsoft.Json.Formatting.Indented);
            File.WriteAllText(json_path, sett_string);

            return is_exp;
        }
    }
}
