// Stands in for the Parse SDK's ParseFile: a file stored on the backend, known by name and URL.
namespace Parse;

public class ParseFile
{
    public ParseFile(string name, Uri url)
    {
        Name = name;
        Url = url;
    }

    public string Name { get; }

    public Uri Url { get; }
}
