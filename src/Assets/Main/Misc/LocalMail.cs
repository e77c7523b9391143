/*
 * Keeps the player's mails in a static map keyed by Int64 mail id. A load message fills it, add
 * messages insert or replace one mail, redeem messages remove mails, and each change is announced
 * through Events.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Local player's mails.
/// 玩家邮件
/// </summary>
public class LocalMail : MonoBehaviour
{
    public static Dictionary<Int64, DataStructure.Mail> Mails { get { return mMails; } }

    void Start()
    {
        Servers.Forward.Subscribe(UserMessage.MailLoad, OnMsgMailLoad);
        Servers.Forward.Subscribe(UserMessage.MailAdd, OnMsgMailAdd);
        Servers.Forward.Subscribe(UserMessage.MailRedeem, OnMsgUpdateMail);
    }

    void OnDestroy()
    {
        mMails.Clear();
    }

    void OnMsgMailLoad(BinaryReader br)
    {
        Int16 count = br.ReadInt16();
        for (Int16 i = 0; i < count; i++)
        {
            DataStructure.Mail mail = new DataStructure.Mail();
            mail.Read(br);
            // Dictionary.Add throws on an id already present, unlike OnMsgMailAdd, which
            // overwrites.
            mMails.Add(mail.mID, mail);
        }
        // Hint MailPanel prefab to update content.
        Events.Invoke(EventEnum.MailUpdate);
    }

    void OnMsgMailAdd(BinaryReader br)
    {
        DataStructure.Mail mail = new DataStructure.Mail();
        mail.Read(br);

        if (mMails.ContainsKey(mail.mID))
        {
            mMails[mail.mID] = mail;
        }
        else
        {
            mMails.Add(mail.mID, mail);
        }

        // The notice popup is skipped during a match and until the tutorial is completed, but the
        // map and event update either way.
        if (!Matchup.inGame && Tutorials.completed)
        {
            Popup.Show(Localization2.Get("mail_add"));
        }
       
        Events.Invoke(EventEnum.MailUpdate);
    }

    void OnMsgUpdateMail(BinaryReader br)
    {
        // The redeem message lists the ids to drop; Remove ignores ids already gone, yet each id
        // is still reported in the event.
        Int64 count = br.ReadInt64();
        List<Int64> removedIds = new List<long>();

        for (Int64 i = 0; i < count; i++)
        {
            Int64 id = br.ReadInt64();
            mMails.Remove(id);

            removedIds.Add(id);
        }
        // Hint MailPanel prefab to remove mails.
        Events.Invoke<List<Int64>>(EventEnum.MailRemove, removedIds);
    }

    public static int RedeemableCount()
    {
        // Every mail in the map counts, with no filtering.
        return mMails.Count;
    }

    static Dictionary<Int64, DataStructure.Mail> mMails = new Dictionary<Int64, DataStructure.Mail>();
}
