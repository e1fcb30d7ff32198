// Stands in for the Parse SDK's ParseFailureException: an error reply of the backend
// ({"code": n, "error": "text"}), raised when a cloud function fails.
namespace Parse;

public class ParseFailureException : Exception
{
    public ParseFailureException(int code, string message) : base(message) => Code = code;

    public int Code { get; }
}
