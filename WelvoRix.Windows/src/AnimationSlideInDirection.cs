/*
 * Four edges an element can slide in from during an animation.
 */
namespace WelvoRix.Windows {
    public enum AnimationSlideInDirection {
        Left,
        Right,
        Top,
        Bottom
    }
}
