// Stand-in for Photon PUN 1 (RoomInfo, Room, RoomOptions, TypedLobby, PhotonPlayer and the state
// enums): rooms and players with their custom properties, kept locally and changed through
// PhotonNetwork's connection.
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public enum ConnectionState { Disconnected, Connected }

public enum ClientState { PeerCreated, ConnectedToMaster, JoinedLobby, Joined }

public class TypedLobby
{
    public string Name;
    public LobbyType Type;
}

public class RoomOptions
{
    public bool IsVisible = true;
    public bool IsOpen = true;
    public byte MaxPlayers;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby = new string[0];
}

/// <summary>A room as the lobby lists it: name, head count and the properties shown in the lobby.</summary>
public class RoomInfo
{
    internal string name;
    internal int playerCount;
    internal byte maxPlayers;
    internal readonly Hashtable customProperties = new Hashtable();

    internal RoomInfo() { }

    public string Name { get { return name; } }
    public int PlayerCount { get { return playerCount; } }
    public byte MaxPlayers { get { return maxPlayers; } }
    public Hashtable CustomProperties { get { return customProperties; } }

    public override string ToString()
    {
        return string.Format("Room: '{0}' {1}/{2} players", name, playerCount, maxPlayers);
    }
}

/// <summary>The room this client is in, with its players.</summary>
public class Room : RoomInfo
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal int masterClientId;

    internal Room(string roomName, RoomOptions options)
    {
        name = roomName;
        if (options == null) return;
        maxPlayers = options.MaxPlayers;
        IsOpen = options.IsOpen;
        IsVisible = options.IsVisible;
        PhotonNetwork.MergeProperties(customProperties, options.CustomRoomProperties);
    }

    internal bool open = true, visible = true;

    /// <summary>Changing a flag of the current room sends it to the other clients and the lobby.</summary>
    public bool IsOpen
    {
        get { return open; }
        set { if (open == value) return; open = value; SendFlags(); }
    }

    public bool IsVisible
    {
        get { return visible; }
        set { if (visible == value) return; visible = value; SendFlags(); }
    }

    private void SendFlags() { if (this == PhotonNetwork.room) PhotonNetwork.Peer.SendRoomFlags(open, visible); }

    internal void AddPlayer(PhotonPlayer p)
    {
        if (!players.Contains(p)) players.Add(p);
        playerCount = players.Count;
    }

    internal void RemovePlayer(PhotonPlayer p)
    {
        players.Remove(p);
        playerCount = players.Count;
    }

    /// <summary>Merges the string-keyed entries (a null value removes its key) and tells every script by OnPhotonCustomRoomPropertiesChanged.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null) return;
        Hashtable changed = PhotonNetwork.MergeProperties(customProperties, propertiesToSet);
        if (this == PhotonNetwork.room) PhotonNetwork.Peer.SendProperties(null, changed);
        PunCallbacks.Send("OnPhotonCustomRoomPropertiesChanged", changed);
    }
}

public class PhotonPlayer
{
    internal int id;
    internal readonly Hashtable customProperties = new Hashtable();

    internal PhotonPlayer(int id, string nickName)
    {
        this.id = id;
        NickName = nickName;
    }

    public int ID { get { return id; } }
    public string NickName { get; internal set; }
    public Hashtable CustomProperties { get { return customProperties; } }
    public bool IsMasterClient { get { return PhotonNetwork.MasterClientId == id; } }

    /// <summary>Merges the string-keyed entries (a null value removes its key) and tells every script by OnPhotonPlayerPropertiesChanged.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null) return;
        Hashtable changed = PhotonNetwork.MergeProperties(customProperties, propertiesToSet);
        if (PhotonNetwork.inRoom) PhotonNetwork.Peer.SendProperties(this, changed);
        PunCallbacks.Send("OnPhotonPlayerPropertiesChanged", this, changed);
    }

    /// <summary>The player with this ID in the current room (the local player also outside rooms), or null.</summary>
    public static PhotonPlayer Find(int ID)
    {
        PhotonPlayer local = PhotonNetwork.player;
        if (local.id == ID) return local;
        Room room = PhotonNetwork.room;
        return room == null ? null : room.players.Find(p => p.id == ID);
    }

    public override string ToString()
    {
        return string.Format("#{0:00} '{1}'{2}", id, NickName, IsMasterClient ? " (master)" : "");
    }
}
