/// <summary>
/// The start. It does the host's part in the next change.
/// </summary>
public static class Program
{
    public static void Main()
    {
    }
}
