/*
 * Stores the private chat history between the local player and one friend as JSON in the prefs
 * manager, keyed by both ids. Create loads the saved record or starts an empty one, and both Add
 * and UpdateReadState write the record back immediately.
 */
using Client;
using DevCommon.Message.Chat;
using Pathfinding.Serialization.JsonFx;
using ServerCommon.Json;
using System;
using System.Collections.Generic;
using System.Linq;


[Serializable]
public class PrivateChatMessageJson
{
    private const int MaxMessageCount = 50;

    public static PrivateChatMessageJson Create(int friendId)
    {
        int playerId = (int)Client.Main.Instance.User.Entry.UserId;
        PrivateChatMessageJson chat = JsonSeriablizer.DeserializeObject<PrivateChatMessageJson>
            (Client.Main.Instance.PrefsManager.PrefsChatMessgae.Get(playerId, friendId));
        // When deserialization yields null, an empty history is used instead.
        if (chat == null)
        {
            chat = new PrivateChatMessageJson()
            {
                Data = new List<ChatMessage>(),
            };
        }
        // Both ids are JsonIgnore, so they are set again after every load.
        chat.UserId = playerId;
        chat.FriendId = friendId;
        return chat;
    }

    [JsonIgnore]
    public int UserId;

    [JsonIgnore]
    public int FriendId;

    public List<ChatMessage> Data;

    public void Add(ChatMessage chatMessage)
    {
        Data.Add(chatMessage);

        // Keeps only the newest 50 messages; with 51 stored, RemoveRange(0, 1) drops the oldest
        // one.
        if(Data.Count > MaxMessageCount)
        {
            Data.RemoveRange(0, Data.Count - MaxMessageCount);
        }
        Save();
    }

    public void UpdateReadState()
    {
        foreach(var item in Data.Where(d => !d.IsRead))
        {
            item.IsRead = true;
        }
        Save();
    }

    public void Save()
    {
        Client.Main.Instance.PrefsManager.PrefsChatMessgae.Set(UserId, FriendId, JsonSeriablizer.SerializeObject(this));
    }
}
