/*
 * Mirrors the Win32 MINMAXINFO layout, so the declared field order must stay as it is for
 * marshaling.
 */
namespace WelvoRix.Windows.Views {
    public struct MINMAXINFO {
        public POINT PointReserved;
        public POINT PointMaxSize;
        public POINT PointMaxPosition;
        public POINT PointMinTrackSize;
        public POINT PointMaxTrackSize;
    }
}
