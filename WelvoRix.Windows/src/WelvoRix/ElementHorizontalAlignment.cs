/*
 * Horizontal placement choices for an element, including stretching to fill the width.
 */
namespace WelvoRix {
    public enum ElementHorizontalAlignment {
        Left,
        Center,
        Right,
        Stretch
    }
}
