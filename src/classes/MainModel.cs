namespace drasara.classes
{
    /// <summary>
    /// home's DataContext. Nothing binds to it, so it holds nothing.
    /// </summary>
    public class MainModel
    {
    }
}
