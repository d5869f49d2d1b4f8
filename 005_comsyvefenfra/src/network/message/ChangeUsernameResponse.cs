/*
 * Applies a confirmed username change. The server's name and code overwrite the local account, and
 * the player info display is refreshed only when a PlayerInfoHandler instance currently exists, so
 * the reply does not need any particular scene to be open.
 */
using Newtonsoft.Json;
using com.syvefen.fra.model;
using com.syvefen.fra.scenes;

namespace com.syvefen.fra.network.message
{
    public class ChangeUsernameResponse : com.syvefen.core.network.json.Response
    {
        [JsonProperty("a")]
        public string Username;

        [JsonProperty("b")]
        public int UsernameCode;

        public override void Execute()
        {
            Storage.Instance.PlayerAccount.Username = Username;
            Storage.Instance.PlayerAccount.UsernameCode = UsernameCode;
            if (PlayerInfoHandler.Instance != null)
            {
                PlayerInfoHandler.Instance.Refresh();
            }
        }
    }
}
