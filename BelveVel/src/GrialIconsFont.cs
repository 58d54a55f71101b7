/*
 * Declares a static class that has no members of its own.
 */
namespace BelveVel
{
    public static class GrialIconsFont
    {
    }
}
