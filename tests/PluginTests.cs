using System;
using System.IO;
using System.Linq;
using Hazel;
using LanvaLin;
using Xunit;

// Harmony's patches and the trace count are process-wide: the plug-in is loaded once, and the
// tests stay in this one class so they never run at the same time.
public class PluginTests
{
    static readonly StringWriter Output = new();

    static PluginTests()
    {
        // Redirected before Load so the load messages land in Output for the load test to find.
        Console.SetOut(Output);
        new Plugin().Load();
    }

    // Starts a round (or none), runs the game's call, and returns what the plug-in logged meanwhile.
    static string Run(bool? started, Action call)
    {
        // Null leaves no GameManager at all, covering the plug-in's null path.
        GameManager.Instance = started is bool s ? new GameManager { GameHasStarted = s } : null;
        // Output keeps everything logged since start-up, so only the text after this offset
        // belongs to this call.
        var before = Output.ToString().Length;
        call();
        return Output.ToString()[before..];
    }

    static void Receive(byte tag) => new Connection().InvokeDataReceived(new MessageReader { Tag = tag }, SendOption.Reliable);

    static void Handle(byte tag) => new AmongUsClient().HandleMessage(new MessageReader { Tag = tag }, SendOption.Reliable);

    [Fact]
    public void LoadLogsAndInstallsThePatches()
    {
        Assert.Contains("丹丹结束本局助手 v1.2.0 已加载", Output.ToString());
        Assert.Contains("补丁已安装", Output.ToString());
    }

    [Fact]
    public void PhysicalInterceptEndsAStartedRoundOnTag8()
    {
        Assert.Contains("物理层拦截到结束指令 Tag=8, GameHasStarted=True", Run(true, () => Receive(8)));
        Assert.False(GameManager.Instance.GameHasStarted);
    }

    [Fact]
    public void NetworkInterceptEndsAStartedRoundOnTag8()
    {
        Assert.Contains("网络层拦截 Tag=8", Run(true, () => Handle(8)));
        Assert.False(GameManager.Instance.GameHasStarted);
    }

    [Fact]
    public void LogicInterceptEndsARoundStillStartedAfterOnGameEnd()
    {
        Assert.Contains("触发本地结算", Run(true, () => new AmongUsClient().OnGameEnd()));
        Assert.False(GameManager.Instance.GameHasStarted);
    }

    [Fact]
    public void OnlyTheFirst50TracesAreLogged()
    {
        // Sixty calls pass the limit of 50 even if no earlier test logged a trace, so the count is
        // exactly 50 whatever order the tests run in.
        for (var i = 0; i < 60; i++)
            Receive(1);
        var lines = Output.ToString().Split('\n');
        Assert.Equal(50, lines.Count(l => l.Contains("收到消息 Tag=") || l.Contains("HandleMessage 被调")));
    }

    [Fact]
    public void Tag8LeavesARoundNotStartedAlone()
    {
        Assert.DoesNotContain("结算", Run(false, () => { Receive(8); Handle(8); }));
    }

    [Fact]
    public void OtherTagsLeaveAStartedRoundAlone()
    {
        Run(true, () => { Receive(5); Handle(5); });
        Assert.True(GameManager.Instance.GameHasStarted);
    }

    [Fact]
    public void NoGameManagerOrNoMessageDoesNotThrow()
    {
        Assert.Contains("OnGameEnd 被调用, GameHasStarted=null", Run(null, () => new AmongUsClient().OnGameEnd()));
        var log = Run(true, () =>
        {
            new Connection().InvokeDataReceived(null, SendOption.Reliable);
            new AmongUsClient().HandleMessage(null, SendOption.Reliable);
        });
        // A thrown exception would be logged as an error rather than escape, so its absence is
        // checked in the log.
        Assert.DoesNotContain("Error", log);
    }
}
