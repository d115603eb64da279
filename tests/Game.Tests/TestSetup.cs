using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>A clean start for each test: no objects, empty prefs, every static field of the game and the plug-ins as at load.</summary>
    public static class TestSetup
    {
        /// <summary>keepPrefs: a second start of the game on the same device (the saves stay).</summary>
        public static void Reset(bool keepPrefs = false)
        {
            Engine.Reset();
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Engine.KeyDown = null;
            if (!keepPrefs)
            {
                Engine.PrefsPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N") + ".json");
                PlayerPrefs.DeleteAll();
            }
            Example.Commands.Quit = false;
            Application.QuitRequested = false;
            foreach (Type t in new[] { typeof(StartSceneMain), typeof(GooglePlayGames.PlayGamesPlatform) }.SelectMany(x => x.Assembly.GetTypes()))
            {
                if (t.IsGenericTypeDefinition || t.Name.Contains('<'))
                    continue;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsLiteral)
                        f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                if (t.TypeInitializer != null)
                    RunInitializer(t.TypeInitializer);
            }
            Example.Scenes.Register();
        }

        /// <summary>Runs a static constructor again (reflection's Invoke will not), restoring the field initializers.</summary>
        static void RunInitializer(ConstructorInfo cctor)
        {
            var dm = new DynamicMethod("init", null, Type.EmptyTypes, typeof(TestSetup).Module, true);
            ILGenerator il = dm.GetILGenerator();
            il.Emit(OpCodes.Ldc_I8, (long)cctor.MethodHandle.GetFunctionPointer());
            il.Emit(OpCodes.Conv_I);
            il.EmitCalli(OpCodes.Calli, CallingConventions.Standard, null, Type.EmptyTypes, null);
            il.Emit(OpCodes.Ret);
            ((Action)dm.CreateDelegate(typeof(Action)))();
        }

        /// <summary>Starts a fresh server stand-in (new data file) and points the game at it.</summary>
        public static GameServer.Server StartServer()
        {
            var server = GameServer.Server.Start(0, Path.Combine(Path.GetTempPath(), "game-tests-server-" + Guid.NewGuid().ToString("N") + ".json"));
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
            return server;
        }
    }
}
