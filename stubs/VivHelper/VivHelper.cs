// Stand-in for the optional VivHelper mod: its module, and the teleport the mod reaches by reflection.
using Celeste;
using Celeste.Mod;
using Microsoft.Xna.Framework;
using Monocle;

namespace VivHelper {
    public class VivHelperModule : EverestModule {
        public VivHelperModule() {
            Metadata = new EverestModuleMetadata { Name = "VivHelper", Version = new System.Version(1, 13, 3) };
        }

        public override void Load() {
        }

        public override void Unload() {
        }
    }
}

namespace VivHelper.Module__Extensions__Etc {
    public static class TeleporterFunctions {
        /// <summary>
        /// Makes the named room the level's current room, loading it, and stands the player at the
        /// position. The two flags and four options that callers pass are not used here.
        /// </summary>
        private static void PerfectTeleport(Player player, Scene scene, string room, Vector2 position,
            bool flag1, bool flag2, object option1, object option2, object option3, object option4) {
            var level = (Level)scene;
            level.Session.LevelData = new LevelData { Name = room };
            level.LoadLevel(Player.IntroTypes.Teleport);
            player.Position = position;
        }
    }
}
