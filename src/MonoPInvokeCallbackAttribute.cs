/// <summary>
/// Attribute that takes a type argument and stores nothing; its constructor is empty.
/// </summary>
public sealed class MonoPInvokeCallbackAttribute : System.Attribute
{
    public MonoPInvokeCallbackAttribute(System.Type type)
    {
    }
}
