// Does the loader's and the game's part: loads the plug-in, starts a round, passes each tag given
// on the command line through the receive path, then ends the round.
using Hazel;

new LanvaLin.Plugin().Load();
GameManager.Instance = new GameManager { GameHasStarted = true };
var connection = new Connection();
var client = new AmongUsClient();
foreach (var tag in args)
{
    var msg = new MessageReader { Tag = byte.Parse(tag) };
    connection.InvokeDataReceived(msg, SendOption.Reliable);
    Show("InvokeDataReceived Tag=" + tag);
    client.HandleMessage(msg, SendOption.Reliable);
    Show("HandleMessage Tag=" + tag);
}
client.OnGameEnd();
Show("OnGameEnd");

static void Show(string step) => System.Console.WriteLine(step + ": GameHasStarted=" + GameManager.Instance.GameHasStarted);
