/*
 * Names fixed bundle-root paths and an ini file name as static strings shared across the project;
 * ProjConfigObj's constructor reads PATH_SOURCE_UI. Only INI_NAME is readonly, and the rest can be
 * reassigned at runtime.
 */
namespace VelroVia
{
    public class Define
    {
        public static readonly string INI_NAME = "allinfos.ini";

        public static string PATH_PREFIX_PREFAB = "assets/art/ab/prefab";

        public static string PATH_PREFIX_SHADERS = "assets/art/ab/shaders";

        public static string PATH_PREFIX_MAT = "assets/art/ab/mats";

        public static string PATH_PREFIX_CON = "assets/art/ab/configs";

        public static string PATH_PREFIX_SOUND = "assets/art/ab/sounds";

        public static string PATH_SOURCE_AUDIOS = "assets/art/audios";

        public static string PATH_SOURCE_UI = "assets/art/ab/ui";
    }
}
