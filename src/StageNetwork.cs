/*
 * Keeps an online match running over Photon: it passes turns, announces when a player leaves, and
 * watches the connection so it can rejoin the same room or end the stage. Start records the room
 * name and begins a loop. In that loop, CheckConnection waits for the client to leave the Joined
 * state, then TryConnectNetwork waits for internet access and calls ReConnecting, and
 * CheckConnection starts again. Outside a room the component removes itself. RPCs and PUN
 * callbacks update the scene's turn count, messages and win state.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class StageNetwork : Photon.MonoBehaviour
{
    [SerializeField]
    private StageScene scene;

    private string roomName;

    /// <summary>
    /// Counts failed rejoin attempts. Ten failures end the stage.
    /// </summary>
    private int joinRoomFaildCount;

    public List<GameObject> photonObjs = new List<GameObject>();

    /// <summary>
    /// A connecting player whose user id is listed here is announced as returning, and the id is
    /// then removed.
    /// </summary>
    public List<int> leavePlayerIds = new List<int>();

    private void Start()
    {
        if (PhotonNetwork.inRoom)
        {
            roomName = PhotonNetwork.room.name;

            StartCoroutine(CheckConnection());
        }
        else
        {
            Destroy(this);
        }
    }

    public bool CheckInRoom()
    {
        if (!PhotonNetwork.inRoom)
        {
            gameObject.SetActive(false);
            return false;
        }

        return true;
    }

    public void NextTurn()
    {
        // Ownership of the shared objects is handed over before the turn count advances.
        ChangeOwner();

        // カスタムプロパティを更新
        Hashtable customProp = PhotonNetwork.room.customProperties;
        int turnCount = (int)customProp["turnCount"];
        turnCount++;
        customProp["turnCount"] = turnCount;
        // The new count is written to the room properties, and every client, including this one,
        // then reads it back in UpdateTurnCount.
        PhotonNetwork.room.SetCustomProperties(customProp);
        photonView.RPC("UpdateTurnCount", PhotonTargets.All);
    }

    public IEnumerator Exit()
    {
        photonView.RPC("LeaveRoom", PhotonTargets.Others, PhotonNetwork.player.name);
        // The pause gives the LeaveRoom RPC time to be sent before disconnecting.
        yield return new WaitForSeconds(1.0f);
        PhotonNetwork.Disconnect();
        GameMgr.ExitStage();
    }

    public void ChangeOwner()
    {
        if (PhotonNetwork.inRoom && 0 < PhotonNetwork.otherPlayers.Length)
        {
            foreach (var obj in photonObjs)
            {
                if (obj != null)
                {
                    var photonView = obj.GetPhotonView();
                    if (photonView != null && photonView.isMine)
                    {
                        // Each owned view goes to the first other player, which is the opponent in
                        // a two-player room.
                        photonView.TransferOwnership(PhotonNetwork.otherPlayers[0]);
                    }
                    else
                    {
                        Debug.Log("aaa");
                    }
                }
                else
                {
                    Debug.Log("bbb");
                }
            }
        }
        else
        {
            Debug.Log("ccc");
        }
    }

    public void ShowMessageText(string message)
    {
        photonView.RPC("ShowMessageTextRPC", PhotonTargets.Others, message);
    }

    private IEnumerator CheckConnection()
    {
        // Polls every 0.4 s and moves on only once the client is no longer in the Joined state.
        do
        {
            yield return new WaitForSeconds(0.4f);
        }
        while (PhotonNetwork.connectionStateDetailed == PeerState.Joined);
        
        StartCoroutine(TryConnectNetwork());
    }

    private IEnumerator TryConnectNetwork()
    {
        IndicatorDialog.Show(string.Empty);
        float outTime = Time.time + 5.0f;

        // Waits up to 5 s for internet reachability. If it does not return, the stage ends with a
        // message.
        while (Application.internetReachability == NetworkReachability.NotReachable)
        {
            yield return new WaitForSeconds(0.2f);
            if (outTime < Time.time)
            {
                IndicatorDialog.Hide();
                StartCoroutine(ExitWithMessage("ネットワークが切断しました。\nゲームを終了します。"));
                yield break;
            }
        }

        ReConnecting();
        // After a reconnect attempt, the loop pauses 3 s and returns to CheckConnection, which
        // retries if the client is still not Joined.
        yield return new WaitForSeconds(3.0f);
        StartCoroutine(CheckConnection());
    }

    private IEnumerator ExitWithMessage(string message)
    {
        IndicatorDialog.Hide();
        MessageDialog.Create(message, 3.0f);
        PhotonNetwork.Disconnect();
        yield return new WaitForSeconds(3.0f);
        GameMgr.ExitStage();
    }

    private void WinWithMessage(string message)
    {
        IndicatorDialog.Hide();
        MessageDialog.Create(message, 3.0f);
        PhotonNetwork.autoJoinLobby = false;
        PhotonNetwork.LeaveLobby();
        scene.ChangeStageState(StageScene.StageState.win);
    }

    private void ReConnecting()
    {
        // A freshly created peer means the connection is gone, so the stage ends. From the lobby,
        // the saved room is rejoined. When already back in the room, only the indicator is hidden.
        // Other states wait for the next cycle.
        if (PhotonNetwork.connectionStateDetailed == PeerState.PeerCreated)
        {
            StartCoroutine(ExitWithMessage("コネクションが切断しました。\nゲームを終了します。"));
        }
        else if (PhotonNetwork.connectionStateDetailed == PeerState.JoinedLobby)
        {
            PhotonNetwork.JoinRoom(roomName);
        }
        else if (PhotonNetwork.connectionStateDetailed == PeerState.Joined)
        {
            IndicatorDialog.Hide();
        }

        Debug.Log("ReConnecting: " + PhotonNetwork.connectionStateDetailed);
    }

    #region RPC
    
    [PunRPC]
    public void UpdateTurnCount()
    {
        Debug.Log("UpdateTurnCount");
        // カスタムプロパティから更新
        Hashtable customProp = PhotonNetwork.room.customProperties;
        scene.turnCount = (int)customProp["turnCount"];
        scene.ChangeCurrentPlayer();
    }

    [PunRPC]
    public void LeaveRoom(string playerName)
    {
        Debug.Log("LeaveRoom");
        // Once the round has a result, a leaving opponent changes nothing. Otherwise the remaining
        // player wins.
        if (StageScene.isWin() || StageScene.isLose())
        {
            return;
        }
        WinWithMessage(playerName + "が退室しました。");
    }

    [PunRPC]
    public void ShowMessageTextRPC(string message)
    {
        StartCoroutine(scene.canvasMgr.ShowMessageText(message, MyColor.Red, true, 0.6f, true));
    }

    #endregion

    #region PunCallbacks

    /// <summary>
    /// Called by PUN after reaching the lobby, for example after a reconnect. It rejoins the saved
    /// room.
    /// </summary>
    public void OnJoinedLobby()
    {
        Debug.Log("OnJoinedLobby");
        IndicatorDialog.Hide();
        PhotonNetwork.JoinRoom(roomName);
        Debug.Log(roomName + "に再接続します。");
    }

    public void OnJoinedRoom()
    {
        Debug.Log("OnJoinedRoom");
        IndicatorDialog.Hide();
        MessageDialog.Create("再入室しました。", 2);
    }

    public void OnPhotonJoinRoomFailed(object[] cause)
    {
        Debug.Log("OnPhotonJoinRoomFailed got called. This can happen if the room is not existing or full or closed.");

        // Each failure adds one. The tenth failure resets the counter and ends the stage.
        joinRoomFaildCount++;

        if (10 <= joinRoomFaildCount)
        {
            joinRoomFaildCount = 0;
            StartCoroutine(ExitWithMessage("入室できませんでした。"));
        }
    }

    public void OnPhotonPlayerConnected(PhotonPlayer player)
    {
        Debug.Log("OnPhotonPlayerConnected: " + player);

        IndicatorDialog.Hide();

        // The user_id custom property is cast to int, so every connecting player must carry it as
        // an int.
        int userId = (int)player.customProperties["user_id"];

        if (leavePlayerIds.Contains(userId))
        {
            leavePlayerIds.Remove(userId);
            MessageDialog.Create(player.name + "が再入室しました。", 2);
        }
        else
        {
            MessageDialog.Create("対戦相手が見つかりました。\n\n対戦相手： " + player.name, 2);
        }
    }

    public void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        Debug.Log("OnPhotonPlayerDisconnected: " + player);

        if (StageScene.isWin() || StageScene.isLose())
        {
            return;
        }

        // If this client is the only one left, it wins. With others still present, only a message
        // is shown.
        if (PhotonNetwork.room.playerCount <= 1)
        {
            WinWithMessage(player.name + "のネットワークが切断しました。");
        }
        else
        {
            MessageDialog.Create(player.name + "のネットワークが切断しました。", 2);
        }
    }
    #endregion
}
