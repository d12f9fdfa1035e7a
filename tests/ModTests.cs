using Celeste;
using Celeste.Mod.RandomWordContest;
using GravityHelper;
using Microsoft.Xna.Framework;
using Monocle;
using MonoMod.Utils;
using System;
using Xunit;
using static Celeste.WindController.Patterns;

public class ModTests : IDisposable {
    public ModTests() {
        GravityHelperExports.SetPlayerGravity(0, 1f);
        RWCReverseWindOnGravityChange.windController = null;
        Audio.CurrentAmbienceEventInstance = new FMOD.Studio.EventInstance();
    }

    public void Dispose() => Program.Module?.Unload();

    private static WindController Wind() => Program.Level.Entities.FindFirst<WindController>();
    private static float WindY() => DynamicData.For(Wind()).Get<Vector2>("targetSpeed").Y;

    /// <summary>
    /// targetSpeed is overwritten with y, so the result shows only whether GravityChanged turned
    /// it, e.g. Fitted(Up, 4, true) gives -4.
    /// </summary>
    private static float Fitted(WindController.Patterns pattern, float y, bool normalGravity) {
        WindController wind = new(pattern);
        DynamicData.For(wind).Set("targetSpeed", new Vector2(0, y));
        RandomWordContestModule.GravityChanged(wind, normalGravity);
        return DynamicData.For(wind).Get<Vector2>("targetSpeed").Y;
    }

    [Fact]
    public void LoadImportsGravityAndHooksWindTriggersUntilUnload() {
        Program.Start();
        // After Unload, wind up must blow upward although gravity is still inverted, showing the
        // trigger hook is gone.
        Program.Frame("flip");
        Assert.False(RandomWordContestModule.IsGravityNormal());
        Program.Module.Unload();
        Program.Frame("wind up");
        Assert.True(WindY() < 0);
    }

    [Fact]
    public void WindTriggerFitsWindToGravity() {
        Program.Start();
        Program.Frame("wind up");
        Assert.True(WindY() < 0);
        // Under inverted gravity the same Up trigger gives downward wind, and no ambience
        // parameter is set without the reverse-wind entity.
        Program.Frame("flip");
        Program.Frame("wind up");
        Assert.True(WindY() > 0);
        Assert.Empty(Audio.CurrentAmbienceEventInstance.Parameters);
    }

    [Fact]
    public void GravityChangedTurnsOnlyUpDownAndSpace() {
        // Whatever the starting sign, Up and Space end negative under normal gravity and positive
        // under inverted, Down the reverse, and None keeps its 4 unchanged.
        Assert.Equal([-4, 4, 4, -4, -4, 4, 4], [Fitted(Up, 4, true), Fitted(Up, -4, false), Fitted(Down, -4, true),
            Fitted(Down, 4, false), Fitted(Space, 4, true), Fitted(Space, -4, false), Fitted(None, 4, true)]);
        // A null controller must not throw, or xUnit fails the test.
        RandomWordContestModule.GravityChanged(null, false);
    }

    [Fact]
    public void ReverseWindTurnsWindWhenGravityFlips() {
        Program.Start("RandomWordContest/RWCReverseWindOnGravityChange");
        Program.Frame("wind up");
        Assert.Equal(0, Audio.CurrentAmbienceEventInstance.Parameters["wind_direction"]);
        Program.Frame("flip");
        Assert.True(WindY() > 0);
        Program.Frame("flip");
        Assert.True(WindY() < 0);
        Program.Frame("flip");
        // After three flips gravity is inverted; a Down set by hand, outside any trigger, is
        // expected to be upward after one update.
        Wind().SetPattern(Down);
        Program.Frame("");
        Assert.True(WindY() < 0);
        // A new level where the wind exists before the entity, with gravity still inverted, so Up
        // is expected to point down after one update.
        Engine.Scene = Program.Level = new Level();
        Program.Level.Add(new WindController(Up));
        Program.Level.Add(new RWCReverseWindOnGravityChange(new EntityData(), default));
        Program.Frame("");
        Assert.True(WindY() > 0);
    }

    [Fact]
    public void ContraptionFollowsAndPicksTheWindWithTalk() {
        // The same ID is placed twice, yet only one contraption is expected, as the player's only
        // follower.
        Program.Start("RandomWordContest/Contraption", "RandomWordContest/Contraption");
        Assert.Single(Program.Level.Entities, entity => entity is RWCContraption);
        RWCContraption contraption = Program.Level.Entities.FindFirst<RWCContraption>();
        Follower follower = Assert.Single(Program.Player.Leader.Followers);
        Assert.Contains("face RWC_contraption_X, no wind", Program.Describe());
        // Each round is talk, talk, then an empty frame; the face cycles from X through U, O and D
        // back to X while the wind goes None, Down, None, Up.
        foreach (string faceAndWind in new[] { "U, wind None", "O, wind Down", "D, wind None", "X, wind Up" }) {
            Program.Frame("talk");
            Program.Frame("talk");
            Program.Frame("");
            Assert.Contains("face RWC_contraption_" + faceAndWind, Program.Describe());
        }
        Wind().SetPattern(Down);
        Program.Frame("");
        Assert.True(WindY() < 0);
        // While paused, a talk frame must leave the face at X.
        Program.Frame("pause");
        Program.Frame("talk");
        Assert.Contains("face RWC_contraption_X", Program.Describe());
        Program.Frame("pause");
        // Losing its leader sends the contraption to the respawn point (16, 160), and one frame
        // later it follows again.
        Program.Player.Leader.LoseFollower(follower);
        Assert.Equal(Program.Level.Session.RespawnPoint, contraption.Position);
        Program.Frame("");
        Assert.True(follower.HasLeader);
    }
}
