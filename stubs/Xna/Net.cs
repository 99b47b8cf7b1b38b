// Stand-in for Microsoft XNA Framework 3.1 (no registry serves it): the game only imports this namespace; nothing in it is used.
namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType
    {
        Local = 0,
        SystemLink = 1,
        PlayerMatch = 2,
        Ranked = 3,
    }
}
