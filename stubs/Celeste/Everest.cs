// Stand-in for the Everest mod loader: only the members the mod and its host's part call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Celeste.Mod {
    public enum LogLevel { Verbose, Debug, Info, Warn, Error }

    public static class Logger {
        private static readonly Dictionary<string, LogLevel> levels = new Dictionary<string, LogLevel>();

        public static void SetLogLevel(string tag, LogLevel level) => levels[tag] = level;

        public static void Log(string tag, string message) => Log(LogLevel.Verbose, tag, message);

        /// <summary>
        /// Writes to the console when the level is at least the one set for the tag (Info if none).
        /// </summary>
        public static void Log(LogLevel level, string tag, string message) {
            if (level >= levels.GetValueOrDefault(tag, LogLevel.Info))
                Console.WriteLine($"({level}) [{tag}] {message}");
        }
    }

    public class EverestModuleMetadata {
        public string Name;
        public Version Version;
    }

    public class EverestModuleSettings {
    }

    public class EverestModuleSession {
    }

    public class EverestModuleSaveData {
    }

    public abstract class EverestModule {
        public EverestModuleMetadata Metadata { get; set; }
        public EverestModuleSettings _Settings { get; set; }
        public EverestModuleSession _Session { get; set; }
        public EverestModuleSaveData _SaveData { get; set; }
        public virtual Type SettingsType => null;
        public virtual Type SessionType => null;
        public virtual Type SaveDataType => null;

        public abstract void Load();

        public abstract void Unload();
    }

    public static class Everest {
        public static List<EverestModule> Modules { get; } = new List<EverestModule>();

        public static class Loader {
            /// <summary>
            /// Finds a loaded module of the dependency's name with at least its version.
            /// </summary>
            public static bool TryGetDependency(EverestModuleMetadata dependency, out EverestModule module) {
                // This stub accepts any version at or above the dependency's, without Everest's
                // check that the major versions match.
                module = Modules.FirstOrDefault(m => m.Metadata?.Name == dependency.Name && m.Metadata.Version >= dependency.Version);
                return module != null;
            }
        }

        public static class Events {
            public static class Level {
                public delegate void LoadLevelHandler(Celeste.Level level, Player.IntroTypes playerIntro, bool isFromLoader);

                public static event LoadLevelHandler OnLoadLevel;

                internal static void LoadLevel(Celeste.Level level, Player.IntroTypes playerIntro, bool isFromLoader) =>
                    OnLoadLevel?.Invoke(level, playerIntro, isFromLoader);
            }
        }
    }
}

namespace Celeste.Mod.Entities {
    public class CustomEntityAttribute : Attribute {
        public string[] IDs;

        public CustomEntityAttribute(params string[] ids) {
            IDs = ids;
        }
    }
}
