/*
 * Carries either a value or an error message from a resource read, built only through Success or
 * Failure. Success sets Error to an empty string; Failure leaves Value at default(T).
 */
namespace QuaraRia.Services
{
    /// <summary>
    /// リソース読み込み結果
    /// </summary>
    public class ResourceResult<T>
    {
        public bool IsSuccess { get; }
        public T Value { get; }
        public string Error { get; }

        private ResourceResult(bool isSuccess, T value, string error)
        {
            IsSuccess = isSuccess;
            Value = value;
            Error = error;
        }

        public static ResourceResult<T> Success(T value) => new ResourceResult<T>(true, value, string.Empty);

        public static ResourceResult<T> Failure(string error) => new ResourceResult<T>(false, default(T), error);
    }
}
