namespace DentedPixel
{
    /// <summary>
    /// Empty type with no members; nothing references it.
    /// </summary>
    public class LeanDummy
    {
    }
}
