/*
 * Reads a JSON file with Json.NET into the caller's variable of type T, returning false instead of
 * throwing when opening or deserializing fails.
 */
using System.IO;
using Newtonsoft.Json;

namespace QuaraRia.Models
{
    public class GCDrillImportJson
    {
        #region Importメソッド
        public static bool ImpJsonGeneric<T>(string json_path, ref T gcdr_setting)
        {
            bool is_imp = true;
            try
            {
                using (StreamReader sr = File.OpenText(json_path))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    // The ref argument is assigned only after Deserialize succeeds, so on failure
                    // it keeps its previous value.
                    gcdr_setting = (T)serializer.Deserialize(sr, typeof(T));
                }
            }
            catch
            {
                System.Console.WriteLine("ファイル読み込み時に例外が発生しました。");
                is_imp = false;
            }
            return is_imp;
        }

        #endregion
    }
}
