namespace Wpf_VideoWall
{
    /// <summary>
    /// The program's hidden strings. They are not decoded here: each is given as its number.
    /// </summary>
    public static class Strings
    {
        public static string DecryptString(int index)
        {
            return index.ToString();
        }
    }
}
