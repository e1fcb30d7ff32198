/*
 * Kinds of icon source: no icon, a picture, or a file.
 */
namespace WelvoRix {
    public enum IconType {
        None,
        Picture,
        File
    }
}
