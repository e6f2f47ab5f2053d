using GooglePlayGames.BasicApi.Multiplayer;
using Assets.Scripts.UI.Upgrade;

namespace Assets.Scripts
{
    /// <summary>
    /// Hands the room's events to the two-player scene: a connected room shows the game, each
    /// message goes to ProcessMessage; a room that fails sends the player back to the menu, and an
    /// opponent who leaves mid-fight leaves the room and ends the fight.
    /// </summary>
    public class RealTimeMultiplayerListenerImpl : RealTimeMultiplayerListener
    {
        private readonly GameScopeMultiplaer _gameScope;

        public RealTimeMultiplayerListenerImpl(GameScopeMultiplaer gameScope)
        {
            _gameScope = gameScope;
        }

        public void OnRoomConnected(bool success)
        {
            if (success)
            {
                _gameScope.ShowGame();
            }
            else
            {
                _gameScope.MultiplaerMenuPanel.GetComponent<MultiplaerMenuController>().CancelGame();
            }
        }

        public void OnLeftRoom()
        {
            // Before the fight the menu is still there and the player picks again from it.
            if (_gameScope != null && _gameScope.MultiplaerMenuPanel == null && !_gameScope.IsGameEnded())
            {
                _gameScope.EndGame(true);
            }
        }

        public void OnPeersDisconnected(string[] participantIds)
        {
            _gameScope.CancelGame();
        }

        public void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data)
        {
            _gameScope.ProcessMessage(data);
        }
    }
}
