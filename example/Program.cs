// The host's part: loads one mod with the settings given, enables the plug-in, hands it the settings,
// sets the player's neili and runs one neigong loop.
// Usage: dotnet run --project example -- GAIN ALLOCATION CURRENT LEVEL [Key=Value ...]
using System;
using System.Collections.Generic;
using System.Linq;
using GameData.Domains;
using GameData.Domains.CombatSkill;
using GameData.Domains.Mod;
using Plugin = NeiliRuanSuoDing_Backend.NeiliRuanSuoDing_Backend;

var settings = new Dictionary<string, object>();
foreach (string[] pair in args.Skip(4).Select(arg => arg.Split('=', 2)))
{
    settings[pair[0]] = bool.TryParse(pair[1], out bool flag) ? flag : int.Parse(pair[1]);
}
ModDomain.LoadedMods.Add((new ModId("example"), settings));
var plugin = new Plugin();
plugin.Enable();
plugin.OnModSettingUpdate();

var player = DomainManager.Taiwu.GetTaiwu();
player.NeiliAllocation.Parts = args[1].Split(',').Select(int.Parse).ToArray();
player.CurrNeili = int.Parse(args[2]);
player.ConsummateLevel = int.Parse(args[3]);
short gain = short.Parse(args[0]);
int neili = player.GetNeiliAllocation().GetTotal() + player.GetCurrNeili();
short after = CombatSkillDomain.CalcNeigongLoopingEffect((gain, 0)).Item1;
Console.WriteLine($"{Plugin.GetMultipleState(neili, player.ConsummateLevel)} x{Plugin.GetMultiple(neili, player.ConsummateLevel)}: neili gain {gain} -> {after}");
