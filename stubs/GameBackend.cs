// Stand-in for the game's backend: loaded mods and their settings, the player's character and the neigong
// loop, held in memory and filled by the host's part. Not the real backend; only what the plug-in, the
// example and the tests call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using GameData.Domains.Mod;
using GameData.Domains.World;

namespace GameData.Domains
{
    public static class DomainManager
    {
        public static readonly ModDomain Mod = new ModDomain();
        public static readonly PlayerCharacterDomain Taiwu = new PlayerCharacterDomain();
    }
}

namespace GameData.Domains.Mod
{
    public record ModId(string Id)
    {
        public override string ToString() => Id;
    }

    public class ModDomain
    {
        // In load order; the host's part fills it.
        public static readonly List<(ModId Id, Dictionary<string, object> Settings)> LoadedMods = new();

        public static List<ModId> GetLoadedModIds() => LoadedMods.ConvertAll(mod => mod.Id);

        public bool GetSetting(string modId, string key, ref bool value) => GetSetting<bool>(modId, key, ref value);

        public bool GetSetting(string modId, string key, ref int value) => GetSetting<int>(modId, key, ref value);

        // True when that mod defines the key with a value of that type, and then with the value set.
        static bool GetSetting<T>(string modId, string key, ref T value)
        {
            foreach (var mod in LoadedMods)
            {
                if (mod.Id.ToString() == modId && mod.Settings.TryGetValue(key, out object setting) && setting is T typed)
                {
                    value = typed;
                    return true;
                }
            }
            return false;
        }
    }
}

namespace GameData.Domains.Character
{
    public class NeiliAllocation
    {
        public int[] Parts = new int[0];

        public int GetTotal() => Parts.Sum();
    }

    public class Character
    {
        public NeiliAllocation NeiliAllocation = new NeiliAllocation();
        public int CurrNeili;
        public int ConsummateLevel;

        public NeiliAllocation GetNeiliAllocation() => NeiliAllocation;

        public int GetCurrNeili() => CurrNeili;

        public int GetConsummateLevel() => ConsummateLevel;
    }
}

namespace GameData.Domains.World
{
    public class PlayerCharacterDomain
    {
        readonly Character.Character player = new Character.Character();

        public Character.Character GetTaiwu() => player;
    }
}

namespace GameData.Domains.CombatSkill
{
    public class CombatSkillDomain
    {
        // The game's own calculation is not rebuilt: the pair that the caller passes in is the loop's
        // effect. Not inlined, so that callers always reach the patched method.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ValueTuple<short, short> CalcNeigongLoopingEffect(ValueTuple<short, short> effect) => effect;
    }
}
