/*
 * Formats one chat line as rich text: a channel colour, an optional bracketed channel tag, the
 * sender or whisper partner in the name colour, and then the bold message back in the channel
 * colour. The channel prefix is also copied to the VIP label, which adds a VIP token when the
 * sender's VIP status is valid. Clicking the line raises an event that carries the sender's id.
 */
using UnityEngine;
using DataStructure;

public class ChatMessageItem : MonoBehaviour
{
    public UILabel content;
    public UILabel blueVipIcon;
    public bool isSperker = false;
    private int mSenderID = 0;

    public void Set(ChatMessage message, bool showChannel = true)
    {
        // A null message hides the text and clears the sender id, so a click then reports 0.
        if(message == null)
        {
            content.gameObject.SetActive(false);
            mSenderID = 0;
            return;
        }
        // System lines return early, leaving the sender id, the content's active state and the VIP
        // label as they were.
        if (message.mType == (short)ChatExtension.ChatChannel.System)
        {
            string txt = Localization2.Get("chat_color_system");
            txt += message.mMessage;
            content.text = GameUtility.Bold(txt);
            return;
        }
        mSenderID = message.mSenderID;
        content.gameObject.SetActive(true);

        string prefixstr = string.Empty;
        string colorstr = string.Empty;
        if (message.mType == (short)ChatExtension.ChatChannel.World)
        {
            colorstr = Localization2.Get("chat_color_world");
        }
        else if (message.mType == (short)ChatExtension.ChatChannel.Speaker)
        {
            colorstr = Localization2.Get("chat_color_speaker");
        }
        else if (message.mType == (short)ChatExtension.ChatChannel.Whisper)
        {
            colorstr = Localization2.Get("chat_color_whisper");
        }
        else if (message.mType == (short)ChatExtension.ChatChannel.Company)
        {
            colorstr = Localization2.Get("chat_color_company");
        }
        else if (message.mType == (short)ChatExtension.ChatChannel.Platoon)
        {
            colorstr = Localization2.Get("chat_color_platoon");
        }


        if (showChannel)
        {
            prefixstr += colorstr;
            if (message.mType == (short)ChatExtension.ChatChannel.World)
            {
                prefixstr += "[" + Localization2.Get("chat_channel_world") + "]";
            }
            else if (message.mType == (short)ChatExtension.ChatChannel.Speaker)
            {
                prefixstr += "[" + Localization2.Get("chat_channel_speaker") + "]";
            }
            else if (message.mType == (short)ChatExtension.ChatChannel.Whisper)
            {
                prefixstr += "[" + Localization2.Get("chat_channel_whisper") + "]";
            }
            else if (message.mType == (short)ChatExtension.ChatChannel.Company)
            {
                prefixstr += "[" + Localization2.Get("chat_channel_company") + "]";
            }
            else if (message.mType == (short)ChatExtension.ChatChannel.Platoon)
            {
                prefixstr += "[" + Localization2.Get("chat_channel_platoon") + "]";
            }
        }
        // Saved before the sender part is added, so the VIP label gets only the channel colour and
        // tag.
        string vipprefixstr = prefixstr;
        string txt2 = string.Empty;
        // sender
        string prefixstr2 = string.Empty;
        prefixstr2 += Localization2.Get("chat_color_name");
        if (message.mType == (short)ChatExtension.ChatChannel.Whisper)
        {
            // A whisper addressed to the local account names the sender; any other whisper names
            // the recipient, looked up in the account cache.
            if (message.mWhisperTo == LocalAccount.Data.mAccountID)
            {
                prefixstr2 += string.Format(Localization2.Get("chat_whisper_from_name"), message.mSender);
            }
            else
            {
                prefixstr2 += string.Format(Localization2.Get("chat_whisper_to_name"), AccountCache.RetrieveBrief(message.mWhisperTo).mName);
            }
        }
        else
        {
            prefixstr2 += string.Format(Localization2.Get("chat_sender_name"), message.mSender);
        }
        // Switching back to the channel colour makes the message body use it instead of the name
        // colour.
        prefixstr2 += colorstr;

        txt2 = prefixstr2 + GameUtility.Bold(message.mMessage);
        content.text = txt2;
        if (message.mSenderBlueVip.IsVipValid())
        {
            // For a year VIP who is not super, at level 3, with isSperker set, the text is
            // ":vipy3"; otherwise the channel prefix comes before the colon.
            blueVipIcon.text = string.Format("{0}:vip{1}{2}{3}", isSperker ? string.Empty : vipprefixstr, message.mSenderBlueVip.isBlueYearVip ? "y" : string.Empty, message.mSenderBlueVip.isBlueSuperVip ? "s" : string.Empty, message.mSenderBlueVip.blueVipLevel);
        }
        else
        {
            blueVipIcon.text = vipprefixstr;
        }
    }

    public void OnClicked()
    {
        Events.Invoke<int>(EventEnum.MessageClick, mSenderID);
    }
}
