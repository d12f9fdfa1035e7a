// Plays Everest's part on the stand-in host: loads the mod, places its entities in a level and runs a frame per input line.
using Celeste;
using Celeste.Mod;
using Celeste.Mod.Entities;
using Celeste.Mod.RandomWordContest;
using GravityHelper;
using Microsoft.Xna.Framework;
using Monocle;
using MonoMod.ModInterop;
using MonoMod.Utils;
using System;
using System.Linq;
using System.Reflection;

public static class Program {
    public static RandomWordContestModule Module;
    public static Level Level;
    public static Player Player;

    /// <summary>
    /// Each input line is one frame, followed by one description line; the module is unloaded once
    /// input ends.
    /// </summary>
    public static void Main(string[] args) {
        Start(args);
        for (string line; (line = Console.ReadLine()) != null;) {
            Frame(line);
            Console.WriteLine(Describe());
        }
        Module.Unload();
    }

    /// <summary>
    /// GravityHelper's exports are registered before Load, since an import is filled only from
    /// exports already registered. Activator.CreateInstance throws on a null type, so the module
    /// must override both SettingsType and SessionType.
    /// </summary>
    public static void Start(params string[] entityIDs) {
        typeof(GravityHelperExports).ModInterop();
        Module = new RandomWordContestModule();
        Module._Settings = (EverestModuleSettings) Activator.CreateInstance(Module.SettingsType);
        Module._Session = (EverestModuleSession) Activator.CreateInstance(Module.SessionType);
        Module.Load();
        Engine.Scene = Level = new Level();
        Level.Session.RespawnPoint = new Vector2(16, 160);
        Level.Add(Player = new Player(new Vector2(64, 160)));
        for (int id = 0; id < entityIDs.Length; id++) {
            // First throws when no type in the mod's assembly lists the ID. Each match gets entity
            // data whose ID is its index, in level start, placed at the origin.
            Type type = Module.GetType().Assembly.GetTypes().First(entity => entity.GetCustomAttribute<CustomEntityAttribute>()?.IDs.Contains(entityIDs[id]) == true);
            Level.Add((Entity) Activator.CreateInstance(type, new EntityData { ID = id, Level = new LevelData { Name = "start" } }, Vector2.Zero));
        }
    }

    public static void Frame(string line) {
        // Set on every frame, so Talk counts as pressed only on a talk line.
        Input.Talk.Pressed = line == "talk";
        if (line == "pause")
            Level.Paused = !Level.Paused;
        if (line == "flip")
            GravityHelperExports.SetPlayerGravity(1 - GravityHelperExports.GetPlayerGravity(), 1f);
        if (line.StartsWith("wind ")) {
            // For wind up, Substring(5) gives up, parsed case-blind to Patterns.Up, and an unknown
            // name throws. The trigger is added first because OnEnter looks up the wind through
            // its Scene.
            WindTrigger trigger = new(Enum.Parse<WindController.Patterns>(line.Substring(5), true));
            Level.Add(trigger);
            trigger.OnEnter(Player);
        }
        Level.Update();
    }

    public static string Describe() {
        WindController wind = Level.Entities.FindFirst<WindController>();
        return "gravity " + (GravityHelperExports.GetPlayerGravity() == 0 ? "normal" : "inverted")
            + ", face " + (Level.Entities.FindFirst<RWCContraption>()?.Get<Sprite>().CurrentAnimationID ?? "none")
            + (wind == null ? ", no wind" : ", wind " + DynamicData.For(wind).Get<WindController.Patterns>("pattern") + " " + DynamicData.For(wind).Get<Vector2>("targetSpeed"))
            + (Audio.CurrentAmbienceEventInstance.Parameters.TryGetValue("wind_direction", out float direction) ? ", wind_direction " + direction : "");
    }
}
