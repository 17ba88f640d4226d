/*
 * Tests drive the plug-in as the host does: enable it once, fill the loaded-mod list, call its
 * settings update, then check its factors, states or the patched neigong loop. Every test first
 * replaces the whole shared mod list, so none depends on another's settings. Loop writes the
 * shared player before calling the patched method.
 */
using System.Collections.Generic;
using System.Linq;
using GameData.Domains;
using GameData.Domains.CombatSkill;
using GameData.Domains.Mod;
using Xunit;
using Plugin = NeiliRuanSuoDing_Backend.NeiliRuanSuoDing_Backend;
using State = NeiliRuanSuoDing_Backend.NeiliRuanSuoDing_Backend.MultipleState;

// One class, so that its tests, which share the host's state, never run at the same time.
public class PluginTests
{
    // The host enables the plug-in once for the whole run.
    static readonly Plugin Enabled = Enable();

    static Plugin Enable()
    {
        var plugin = new Plugin();
        plugin.Enable();
        return plugin;
    }

    static Dictionary<string, object> Mod(int less, int near, int full, int over, bool on = true) => new()
    {
        ["IsNeiliMultiple"] = on,
        ["NeiliMultipleLess"] = less,
        ["NeiliMultipleNear"] = near,
        ["NeiliMultipleFull"] = full,
        ["NeiliMultipleOver"] = over,
    };

    static void Update(params Dictionary<string, object>[] mods)
    {
        ModDomain.LoadedMods.Clear();
        // Mods are named mod0, mod1 and so on, with the first one given first in load order.
        ModDomain.LoadedMods.AddRange(mods.Select((settings, i) => (new ModId("mod" + i), settings)));
        // The update comes after the list is replaced, so the plug-in reads the new settings.
        Enabled.OnModSettingUpdate();
    }

    // At level 2 the standard is 924 and two levels up 2188: one neili total in each state.
    static double[] Factors() => new[] { 462, 924, 2188, 2189 }.Select(neili => Plugin.GetMultiple(neili, 2)).ToArray();

    static short Loop(short gain, int current, params int[] allocation)
    {
        var player = DomainManager.Taiwu.GetTaiwu();
        player.NeiliAllocation.Parts = allocation;
        player.CurrNeili = current;
        player.ConsummateLevel = 2;
        return CombatSkillDomain.CalcNeigongLoopingEffect((gain, 5)).Item1;
    }

    [Fact]
    public void SettingsUpdateTurnsPercentagesIntoFactors()
    {
        Update(Mod(200, 150, 100, 50));
        Assert.Equal(new[] { 2, 1.5, 1, 0.5 }, Factors());

        Update(Mod(300, 250, 120, 80));
        Assert.Equal(new[] { 3, 2.5, 1.2, 0.8 }, Factors());
    }

    [Fact]
    public void FirstModDefiningAKeyGivesItAndAnUndefinedKeyGivesAHundredth()
    {
        // The first mod sets only the near percentage, so the others come from the second mod and
        // the third is never used.
        Update(new Dictionary<string, object> { ["NeiliMultipleNear"] = 170 }, Mod(200, 150, 100, 50), Mod(400, 400, 400, 400));
        Assert.Equal(new[] { 2, 1.7, 1, 0.5 }, Factors());

        Update(new Dictionary<string, object> { ["NeiliMultipleNear"] = 170 });
        Assert.Equal(new[] { 0.01, 1.7, 0.01, 0.01 }, Factors());
    }

    [Fact]
    public void LoopGainIsScaledByTheFactorForAllocatedPlusCurrentNeili()
    {
        Update(Mod(200, 150, 100, 50));
        // Allocation 300 + 100 plus current 62 is 462, the top of Less, so 100 doubles to 200; one
        // more neili gives Near at 1.5.
        Assert.Equal(200, Loop(100, 62, 300, 100));
        Assert.Equal(150, Loop(100, 63, 300, 100));
        // With no neili the factor is 2, and 40000 is expected to stop at the short maximum,
        // 32767.
        Assert.Equal(32767, Loop(20000, 0));

        Update(Mod(200, 150, 100, 50, on: false));
        Assert.Equal(100, Loop(100, 62, 300, 100));
    }

    [Fact]
    public void StateBandsAtALevelAndPastTheTable()
    {
        Assert.Equal(
            new[] { State.Less, State.Near, State.Near, State.Full, State.Full, State.Over },
            new[] { 462, 463, 924, 925, 2188, 2189 }.Select(neili => Plugin.GetMultipleState(neili, 2)));
        // At level 40 the test expects no Full band: one past the Near top is already Over.
        Assert.Equal(
            new[] { State.Less, State.Near, State.Near, State.Over },
            new[] { 16786, 16787, 33572, 33573 }.Select(neili => Plugin.GetMultipleState(neili, 40)));
    }
}
