namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// The native POINT (two 32-bit coordinates) inside MINMAXINFO.
    /// </summary>
    public struct POINT
    {
        public int X;
        public int Y;
    }
}
