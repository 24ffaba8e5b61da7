using UnityEngine;

/// <summary>
/// The HUD's quick chat: each of its buttons sends one chat message (a ChatMessage.ChatMessageType
/// id), shown here and to the other players.
/// </summary>
public class QuickChat : MonoBehaviour
{
	public void SendChatMessage(int messageType)
	{
		ObjectFinder.GetPlayerSpawner().SendChatRPC(messageType);
	}
}
