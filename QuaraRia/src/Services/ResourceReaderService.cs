using System;
using System.Resources;

namespace QuaraRia.Services
{
    /// <summary>
    /// アドインの文字列リソースを読む
    /// </summary>
    public static class ResourceReaderService
    {
        private static readonly ResourceManager Manager =
            new ResourceManager("QuaraRia.Properties.Resources", typeof(ResourceReaderService).Assembly);

        /// <summary>
        /// Never throws: a missing key or resource gives IsSuccess false and the reason in Error.
        /// </summary>
        public static ResourceResult<string> GetString(string key)
        {
            try
            {
                string value = Manager.GetString(key);
                return value != null
                    ? ResourceResult<string>.Success(value)
                    : ResourceResult<string>.Failure("Resource not found: " + key);
            }
            catch (Exception ex)
            {
                return ResourceResult<string>.Failure("Resource read failed: " + key + " (" + ex.Message + ")");
            }
        }
    }
}
