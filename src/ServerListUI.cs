/*
 * Shows the open Photon rooms as pooled rows under a panel and passes a clicked row's room to
 * NetworkLauncher. A refresh runs as a coroutine. It moves every row under trashBin, refills rows
 * in room order, spawns more only when too few exist, recycles surplus rows from the end and then
 * moves the rows back under panel. A shared flag blocks new refreshes while one runs and for about
 * three seconds after it ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ServerListUI : MonoBehaviour
{
    public GameObject serverListElement;
    public GameObject cooldownPanel;
    public Transform panel;
    public Transform trashBin;

    /// <summary>
    /// Rows in display order, so index k holds the k-th shown room after a refresh. The list grows
    /// by spawning and shrinks by recycling from the end, so rows are reused across refreshes.
    /// </summary>
    List<ServerListElementUI> serverList;

    GameObject selectedObject;
    string roomName;
    string roomVersion;
    object serverPassObj;
    object serverNameObj;
    object roomVersionObj;
    object roomDifficultyObj;
    object roomMapObj;
    object roomModeObj;

    object gameNameObj;
    bool gameVersionCoincides;
    /// <summary>
    /// True while a refresh runs and during the wait after it. PopulateServerList drops calls while
    /// it is set.
    /// </summary>
    bool serverListPopulateCooldown = false;
    
    NetworkLauncher networkLauncher;

    private void Awake() {
        networkLauncher = GetComponent<NetworkLauncher>();
        serverListElement.CreatePool(1);
        cooldownPanel.SetActive(false);
    }

    public void OnEnable() {
        if (serverList == null) { serverList = new List<ServerListElementUI>(); }

        PopulateServerList();
        
        // Добавляем все элементы в общий список
        ServerListElementUI[] childElements = panel.GetComponentsInChildren<ServerListElementUI>();
        // Each row gets a back-reference so that clicking it reaches SetHighlighedElement.
        // A refresh that ran to its end above has already listed its rows under panel.
        for (int i = 0; i < childElements.Length; i++) {
            childElements[i].ServerListUI = this;
            // Contains stops a row that the refresh already added from being listed twice.
            if (!serverList.Contains(childElements[i])) serverList.Add(childElements[i]);
        }

        // When CheckDNS returns false, the NetworkInitialized pref is saved as 1. Nothing here
        // resets it, so every later OnEnable also forces NetworkVersion to "0", even when the
        // check passes.
        if (!DNSChecker.CheckDNS()) {
            PlayerPrefs.SetInt("NetworkInitialized", 1);
            PlayerPrefs.Save();
        }
        if (PlayerPrefs.GetInt("NetworkInitialized", 0) == 1)
            GetComponent<NetworkLauncher>().NetworkVersion = "0";
    }

    // Выбор конкретного сервера в списке
    public void SetHighlighedElement(ServerListElementUI element) {
        // The matching row's version, name and password go to NetworkLauncher.SelectRoom, and
        // every other row is unhighlighted. The matching row's own highlight is not touched here.
        // An element not in serverList selects nothing and clears every highlight.
        for (int i = 0; i < serverList.Count; i++) {
            ServerListElementUI listElement = serverList[i];
            if (listElement == element) {
                networkLauncher.SelectRoom(listElement.Version, listElement.RoomName, listElement.RoomPassword);
            } else {
                listElement.SetHighlighted(false);
            }
        }
    }
    
    // Отобразить список серверов
    public void PopulateServerList() {
        if (serverListPopulateCooldown)
            return;
        
        StartCoroutine(ServerListPopulateCor());
    }

    IEnumerator ServerListPopulateCor() {
        serverListPopulateCooldown = true;
        int hostDataCount = 0;
        int availableRowsCount = 0;
        int rowsInFrame = 0;
        
        // A null room list recycles every row and empties serverList. An empty array keeps the
        // rows until the trim step, which then recycles them all.
        RoomInfo[] hostData = PhotonNetwork.GetRoomList();

        if(hostData != null) {
            cooldownPanel.SetActive(true);
            for(int i = 0; i < serverList.Count; i++) {
                // Moving every row to trashBin hides the old list while it is refilled, so the
                // final loop re-adds each row to panel in list order.
                serverList[i].transform.SetParent(trashBin, false);
            }
            
            for(int i = 0; i < hostData.Length; i++) {
                RoomInfo host = hostData[i];
                if(host.IsOpen) {
                    roomName = host.Name;
                    roomVersionObj = host.CustomProperties["version"];
                    if (roomVersionObj == null)
                        roomVersion = "0";
                    else roomVersion = roomVersionObj.ToString();
                    
                    if (roomVersion != networkLauncher.NetworkVersion)
                        gameVersionCoincides = false;
                    else gameVersionCoincides = true;
                    serverPassObj = host.CustomProperties["pass"];
                    serverNameObj = host.CustomProperties["name"];
                    roomMapObj = host.CustomProperties["map"];
                    roomModeObj = host.CustomProperties["mode"];
                    roomDifficultyObj = host.CustomProperties["diff"];
                    // Rooms missing a pass, name, map, mode or difficulty are skipped and take no
                    // row. roomVersion is never null here.
                    if(roomVersion != null && serverPassObj != null && serverNameObj != null && roomMapObj != null && roomModeObj != null && roomDifficultyObj != null) {
                        hostDataCount += 1;
                        rowsInFrame += 1;
                        
                        // hostDataCount is the 1-based position of the room being shown. A row is
                        // spawned only when it passes the rows already held: with 4 rows, the 5th
                        // valid room spawns one more.
                        if(hostDataCount > serverList.Count) {
                            GameObject rowObj = serverListElement.Spawn(trashBin);
                            ServerListElementUI rowPlayerListElementUI = rowObj.GetComponent<ServerListElementUI>();
                            rowPlayerListElementUI.ServerListUI = this;
                            serverList.Add(rowPlayerListElementUI);
                        }
                        
                        ServerListElementUI rowElementUI = serverList[hostDataCount - 1];
                        rowElementUI.SetServerListElement(
                            gameVersionCoincides,
                            roomName,
                            roomVersion,
                            serverPassObj.ToString(),
                            serverNameObj.ToString(),
                            host.PlayerCount + "/" + host.MaxPlayers,
                            roomMapObj.ToString(),
                            roomModeObj.ToString(),
                            roomDifficultyObj.ToString());
                        
                        // A frame passes after every third filled row, so 7 rooms fill over three
                        // frames, yielding after rows 3 and 6.
                        if(rowsInFrame >= 3) { rowsInFrame = 0; yield return null; }
                    }
                }
            }
            // Если список серверов требует меньше элементов UI, чем рендерится, отключаем лишние
            if(serverList.Count > hostDataCount) {
                // Rows are removed from the end so earlier rows keep their indexes. With 6 rows
                // and 4 shown rooms, rows 6 and 5 are recycled.
                while(serverList.Count > hostDataCount) {
                    availableRowsCount = serverList.Count;
                    serverList[availableRowsCount - 1].gameObject.Recycle();
                    serverList.RemoveAt(availableRowsCount - 1);
                }
            }
            // Размещаем строки в иерархии
            for(int i = 0; i < serverList.Count; i++) {
                Transform rowTransform = serverList[i].transform;
                // SetParent makes each row the last child of panel, so the on-screen order follows
                // serverList. Passing false keeps the row's local position, rotation and scale
                // instead of its world ones.
                if(rowTransform.parent != panel) {
                    rowTransform.SetParent(panel, false);
                }
            }
        } else {
            for(int i = 0; i < serverList.Count; i++) {
                serverList[i].gameObject.Recycle();
            }
            serverList.Clear();
        }
        cooldownPanel.SetActive(false);
        // The flag is clear only for an instant, because ServerListPopulateCooldownCor, started
        // next, sets it again before its first yield.
        serverListPopulateCooldown = false;

        StartCoroutine(ServerListPopulateCooldownCor());
    }

    IEnumerator ServerListPopulateCooldownCor() {
        serverListPopulateCooldown = true;
        float coolDownTime = 0f;
        // Counts about three seconds of scaled frame time, so the wait advances only while
        // Time.timeScale is above 0.
        while (coolDownTime < 3f) {
            coolDownTime += Time.deltaTime;
            yield return null;
        }
        serverListPopulateCooldown = false;
    }

    private void OnDisable() {
        // Stops a refresh and its cooldown together. Resetting the panel and flag lets the next
        // OnEnable refresh at once. Rows that a stopped refresh left under trashBin are moved back
        // by the next refresh.
        StopAllCoroutines();
        cooldownPanel.SetActive(false);
        serverListPopulateCooldown = false;
    }
}
