namespace TortaTor.BusinessLogic.Code
{
    /// <summary>
    /// Outcome of a call: a value on success, else the name of the error.
    /// </summary>
    public class Result<T>
    {
        private Result(bool success, T value, string error)
        {
            Success = success;
            Value = value;
            Error = error;
        }

        public bool Success { get; }
        public T Value { get; }
        public string Error { get; }

        public static Result<T> OK(T value) => new Result<T>(true, value, null);

        public static Result<T> Fail(string error) => new Result<T>(false, default(T), error);
    }
}
