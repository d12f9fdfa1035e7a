/*
 * Empty per-session data type that the module registers as its SessionType.
 */
using Celeste;
using Celeste.Mod;

namespace Celeste.Mod.RandomWordContest {
    public class RandomWordContestModuleSession : EverestModuleSession {
    }
}
