namespace DentedPixel
{
    /// <summary>
    /// Empty type with no members; nothing in the files shown references it.
    /// </summary>
    public class LeanDummy
    {
    }
}
