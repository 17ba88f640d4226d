/*
 * Scales the first value returned by CombatSkillDomain.CalcNeigongLoopingEffect by a multiplier
 * picked from the Taiwu character's total neili (allocated plus current) against a standard amount
 * for their consummate level. OnModSettingUpdate reads the four percentage settings into a table
 * keyed by band. On each call the Harmony postfix checks the IsNeiliMultiple switch, sorts the
 * neili into one of four bands, looks up that band's multiplier and writes back the floored,
 * clamped product. Until settings have been loaded the table is empty, so every band yields 1.
 */
using System;
using System.Collections.Generic;
using HarmonyLib;
using GameData.Domains;
using GameData.Domains.Character;
using GameData.Domains.CombatSkill;
using GameData.Domains.Mod;
using GameData.Domains.World;
using TaiwuModdingLib.Core.Plugin;

namespace NeiliRuanSuoDing_Backend
{
    // 每个插件类都需要配置 PluginConfig 特性。特性的内容从左到右依次为：插件名称、插件作者、插件版本。
    [PluginConfig("内力软锁定后台", "Brivizo", "0.0")]
    public class NeiliRuanSuoDing_Backend : TaiwuRemakeHarmonyPlugin
    {
        // 插件的入口，会在插件被启用时调用。
        public override void Initialize()
        {
        }

        /// <summary>
        /// Clears the table first so that repeated updates don't throw on Add with duplicate keys.
        /// Each enum state is then mapped to its percentage setting divided by 100.
        /// </summary>
        public override void OnModSettingUpdate()
        {
            MultipleStateAndMultipleDictionary.Clear();
            foreach (MultipleState key in Enum.GetValues(typeof(MultipleState)))
            {
                MultipleStateAndMultipleDictionary.Add(key, GetMultipleSetting(key));
            }
        }

        /// <summary>
        /// The first loaded mod whose GetSetting call returns true supplies the value. If no mod
        /// returns true, the result is false.
        /// </summary>
        public static bool GetBoolSetting(String field)
        {
            bool result = false;
            foreach (ModId mod in ModDomain.GetLoadedModIds())
            {
                if (DomainManager.Mod.GetSetting(mod.ToString(), field, ref result))
                {
                    return result;
                }
            }
            return false;
        }

        /// <summary>
        /// Falls back to 1 when no mod returns true. Through GetMultipleSetting that fallback
        /// becomes a multiplier of 1 / 100 = 0.01.
        /// </summary>
        public static int GetIntSetting(String field)
        {
            int result = 0;
            foreach (ModId mod in ModDomain.GetLoadedModIds())
            {
                if (DomainManager.Mod.GetSetting(mod.ToString(), field, ref result))
                {
                    return result;
                }
            }
            return 1;
        }

        /// <summary>
        /// Levels are paired, so two consecutive levels share one standard. Keys outside 0–18,
        /// including negatives, fall back to 33572 in GetStandardNeili.
        /// </summary>
        static Dictionary<int, int> ConsummateLevelAndStandardNeiliDictionary = new Dictionary<int, int>()
        {
            {0,224},
            {1,224},
            {2,924},
            {3,924},
            {4,2188},
            {5,2188},
            {6,4096},
            {7,4096},
            {8,6736},
            {9,6736},
            {10,10180},
            {11,10180},
            {12,14500},
            {13,14500},
            {14,19784},
            {15,19784},
            {16,26112},
            {17,26112},
            {18,33572}
        };

        /// <summary>
        /// Stays empty until OnModSettingUpdate runs. A state with no entry makes GetMultiple
        /// return 1.
        /// </summary>
        static Dictionary<MultipleState, double> MultipleStateAndMultipleDictionary = new Dictionary<MultipleState, double>();

        public enum MultipleState : int
        {
            Less = 0,
            Near = 1,
            Full = 2,
            Over = 3
        }

        static Dictionary<MultipleState, String> MultipleStateAndSettingStringDictionary = new Dictionary<MultipleState, string>()
        {
            {MultipleState.Less, "NeiliMultipleLess"},
            {MultipleState.Near, "NeiliMultipleNear"},
            {MultipleState.Full, "NeiliMultipleFull"},
            {MultipleState.Over, "NeiliMultipleOver"}
        };

        /// <summary>
        /// The int setting is widened to double before dividing, so a setting of 150 gives 1.5
        /// rather than being truncated to 1.
        /// </summary>
        public static double GetMultipleSetting(MultipleState state)
        {
            String field = MultipleStateAndSettingStringDictionary[state];
            double intSetting = GetIntSetting(field);
            return intSetting / 100;
        }

        public static double GetMultiple(int TotalNeili, int ConsummateLevel)
        {
            MultipleState state = GetMultipleState(TotalNeili, ConsummateLevel);
            if (MultipleStateAndMultipleDictionary.ContainsKey(state))
            {
                return MultipleStateAndMultipleDictionary[state];
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// At level 4 the standard is 2188, and 2188 / 2 is 1094 by integer division. A total up to
        /// 1094 is Less, up to 2188 is Near, up to 4096 is Full, and anything above is Over.
        /// </summary>
        public static MultipleState GetMultipleState(int TotalNeili, int ConsummateLevel)
        {
            int StandardNeili = GetStandardNeili(ConsummateLevel);
            // Levels come in pairs sharing one standard, so +2 reaches the next band. At level 4
            // that is 2188 and then 4096 (level 6); from level 18 up both are 33572, so Full is
            // empty there.
            int NextStandardNeili = GetStandardNeili(ConsummateLevel + 2);
            if (TotalNeili <= StandardNeili / 2)
            {
                return MultipleState.Less;
            }
            else if (TotalNeili <= StandardNeili)
            {
                return MultipleState.Near;
            }
            else if (TotalNeili <= NextStandardNeili)
            {
                return MultipleState.Full;
            }
            else
            {
                return MultipleState.Over;
            }
        }

        public static int GetStandardNeili(int ConsummateLevel)
        {
            if (ConsummateLevelAndStandardNeiliDictionary.ContainsKey(ConsummateLevel))
            {
                return ConsummateLevelAndStandardNeiliDictionary[ConsummateLevel];
            }
            else
            {
                return 33572;
            }
        }
        [HarmonyPatch(typeof(CombatSkillDomain), "CalcNeigongLoopingEffect")]
        public class CalcNeigongLoopingEffect
        {
            /// <summary>
            /// Runs after the original method and changes only Item1; Item2 keeps the original
            /// value. The multiplier always comes from the Taiwu character, read again on each
            /// call.
            /// </summary>
            public static void Postfix(ref ValueTuple<short, short> __result)
            {
                if (GetBoolSetting("IsNeiliMultiple"))
                {
                    int AllocatedNeili = DomainManager.Taiwu.GetTaiwu().GetNeiliAllocation().GetTotal();
                    int CurrNeili = DomainManager.Taiwu.GetTaiwu().GetCurrNeili();
                    int ConsummateLevel = DomainManager.Taiwu.GetTaiwu().GetConsummateLevel();
                    double Multiple = GetMultiple(AllocatedNeili + CurrNeili, ConsummateLevel);
                    // The product is checked as a double before casting, so a large result
                    // saturates instead of wrapping. For example, 20000 × 2.0 = 40000, which is
                    // stored as 32767.
                    if (__result.Item1 * Multiple > short.MaxValue)
                    {
                        __result.Item1 = short.MaxValue;
                    }
                    else
                    {
                        // Math.Floor drops the fraction, so 7 × 1.5 = 10.5 is stored as 10.
                        __result.Item1 = (short)Math.Floor(__result.Item1 * Multiple);
                    }
                }
            }
        }
    }
}
