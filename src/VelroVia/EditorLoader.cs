/*
 * Declares a loader that adds no members of its own to MobileLoader.
 */
namespace VelroVia
{
    public class EditorLoader : MobileLoader {
    }
}
