// Plain stand-in for the game: only the members the plug-in patches or reads. The patched methods
// are not inlined, so the JIT keeps them where Harmony patches them.
using System.Runtime.CompilerServices;
using Hazel;

namespace Hazel
{
    public enum SendOption : byte { None, Reliable }

    public class MessageReader
    {
        public byte Tag;
    }

    public class Connection
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InvokeDataReceived(MessageReader msg, SendOption sendOption) { }
    }
}

namespace InnerNet
{
    public class InnerNetClient
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void HandleMessage(MessageReader reader, SendOption sendOption) { }
    }
}

public class AmongUsClient : InnerNet.InnerNetClient
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnGameEnd() { }
}

public class GameManager
{
    public static GameManager Instance;
    public bool GameHasStarted;

    // Ends the round.
    public void EndGame() => GameHasStarted = false;
}
