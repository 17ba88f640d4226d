// Stand-in for the game's modding library: the plug-in attribute and the plug-in base class, with the
// host's enabling step. Not the real library; only what the plug-in, the example and the tests call.
using System;
using HarmonyLib;

namespace TaiwuModdingLib.Core.Plugin
{
    [AttributeUsage(AttributeTargets.Class)]
    public class PluginConfig : Attribute
    {
        public PluginConfig(string name, string author, string version)
        {
        }
    }

    public abstract class TaiwuRemakeHarmonyPlugin
    {
        public virtual void Initialize()
        {
        }

        public virtual void OnModSettingUpdate()
        {
        }

        // The host's enabling step, once a plug-in: applies the Harmony patches of the plug-in's assembly,
        // then calls Initialize.
        public void Enable()
        {
            new Harmony(GetType().FullName).PatchAll(GetType().Assembly);
            Initialize();
        }
    }
}
