/*
 * Declares the callback shape used to hand a posted chat message to a listener.
 */
using DevCommon.Message.Chat;

namespace Module.Chat
{
    public delegate void OnPostChatMessageCallback(ChatMessage message);
}
