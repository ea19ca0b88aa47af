using BepInEx;
using BepInEx.Unity.IL2CPP;
using BepInEx.Logging;
using HarmonyLib;
using System;
using InnerNet;
using Hazel;

namespace LanvaLin
{
    [BepInPlugin("nornelix.endgame.helper", "丹丹结束本局助手", "1.2.0")]
    public class Plugin : BasePlugin
    {
        internal static ManualLogSource Log;
        private static int msgCount = 0;

        public override void Load()
        {
            // Set first so Trace and the patches can log.
            Log = base.Log;
            Log.LogInfo("丹丹结束本局助手 v1.2.0 已加载");
            try
            {
                // PatchAll applies every patch class in this assembly; on failure the plugin still
                // loads.
                new Harmony("nornelix.endgame.helper").PatchAll();
                Log.LogInfo("补丁已安装");
            }
            catch (Exception e)
            {
                Log.LogError("补丁安装失败: " + e);
            }
        }

        internal static void Trace(string s)
        {
            // The cap of 50 is shared by every caller and never reset, so only the first 50 traces
            // of the session are logged; later calls only count.
            if (msgCount < 50)
                Log.LogInfo("[结束助手] " + s);
            msgCount++;
        }
    }

    // 物理层拦截：所有收到的消息都过这里
    [HarmonyPatch(typeof(Hazel.Connection), "InvokeDataReceived")]
    public static class PatchInvokeDataReceived
    {
        public static void Prefix(MessageReader msg, SendOption sendOption)
        {
            // Exceptions are logged and swallowed so a failure here never reaches the game's
            // receive path.
            try
            {
                if (msg == null) return;
                byte tag = msg.Tag;
                Plugin.Trace("收到消息 Tag=" + tag);
                // Tag 8 is taken as the round-ending signal, and EndGame is called only while a
                // round is marked started.
                if (tag == 8)
                {
                    var gm = GameManager.Instance;
                    Plugin.Log.LogInfo("[结束助手] 物理层拦截到结束指令 Tag=8, GameHasStarted=" + (gm != null ? gm.GameHasStarted.ToString() : "null"));
                    if (gm != null && gm.GameHasStarted)
                    {
                        Plugin.Log.LogInfo("[结束助手] 强制结算!");
                        gm.EndGame();
                    }
                }
            }
            catch (Exception e)
            {
                Plugin.Log.LogError("[结束助手] InvokeDataReceived: " + e);
            }
        }
    }

    // 网络层拦截
    [HarmonyPatch(typeof(InnerNetClient), "HandleMessage")]
    public static class PatchHandleMessage
    {
        public static void Prefix(MessageReader reader)
        {
            try
            {
                if (reader == null) return;
                Plugin.Trace("HandleMessage 被调, Tag=" + reader.Tag);
                if (reader.Tag == 8)
                {
                    var gm = GameManager.Instance;
                    if (gm != null && gm.GameHasStarted)
                    {
                        Plugin.Log.LogInfo("[结束助手] 网络层拦截 Tag=8, 强制结算!");
                        gm.EndGame();
                    }
                }
            }
            catch (Exception e)
            {
                Plugin.Log.LogError("[结束助手] HandleMessage: " + e);
            }
        }
    }

    // 逻辑层拦截
    [HarmonyPatch(typeof(AmongUsClient), "OnGameEnd")]
    public static class PatchOnGameEnd
    {
        /// <summary>
        /// Runs after the game's own OnGameEnd; if the round is still marked started, settlement is
        /// forced locally.
        /// </summary>
        public static void Postfix()
        {
            try
            {
                var gm = GameManager.Instance;
                Plugin.Log.LogInfo("[结束助手] OnGameEnd 被调用, GameHasStarted=" + (gm != null ? gm.GameHasStarted.ToString() : "null"));
                if (gm != null && gm.GameHasStarted)
                {
                    Plugin.Log.LogInfo("[结束助手] 触发本地结算");
                    gm.EndGame();
                }
            }
            catch (Exception e)
            {
                Plugin.Log.LogError("[结束助手] OnGameEnd: " + e);
            }
        }
    }
}
