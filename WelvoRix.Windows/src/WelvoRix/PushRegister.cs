/*
 * Declares PushRegister as an internal class that has no members.
 */
namespace WelvoRix
{
    class PushRegister
    {
    }
}
