/*
 * Caches the player's skill-tree entries by kind from server messages. A load replaces the whole
 * set, an update merges into an entry or adds one, and a remove deletes one; updates and removes
 * fire SkilltreeUpdate with the kind. The static queries compare each entry's unlock time with
 * Timer.sysTime: a time still ahead means that level is being researched, and a time at or before
 * now means it is done.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class LocalSkilltree : MonoBehaviour {
    static Dictionary<short, DataStructure.SkillTree> mSkilltree = new Dictionary<short, DataStructure.SkillTree>();
    
    void Start () {
        Servers.Forward.Subscribe( UserMessage.SkilltreeLoad, OnMsgSkilltreeLoad );
        Servers.Forward.Subscribe( UserMessage.SkilltreeUpdate, OnMsgSkilltreeUpdate );
        Servers.Forward.Subscribe( UserMessage.SkilltreeRemove, OnMsgSkilltreeRemove );
    }
    
    void OnDestroy() {
        mSkilltree.Clear();
    }

    void OnMsgSkilltreeLoad( BinaryReader br ) {
        mSkilltree.Clear();
        short num = br.ReadInt16();
        for ( short i = 0; i < num; i++ ) {
            DataStructure.SkillTree st = new DataStructure.SkillTree();
            st.Read( br );
            // Dictionary.Add throws if the payload repeats a kind.
            mSkilltree.Add( st.mKind, st );
        }
    }

    void OnMsgSkilltreeUpdate( BinaryReader br ) {
        DataStructure.SkillTree st = new DataStructure.SkillTree();
        st.Read( br );
        // Existing objects are updated in place, so references handed out by GetSkill see the new
        // level and unlock time.
        if ( mSkilltree.ContainsKey( st.mKind ) ) {
            mSkilltree[ st.mKind ].mLevel = st.mLevel;
            mSkilltree[ st.mKind ].mUnlockTime = st.mUnlockTime;
        } else {
            mSkilltree.Add( st.mKind, st );
        }
        Events.Invoke( EventEnum.SkilltreeUpdate, st.mKind );
    }

    void OnMsgSkilltreeRemove( BinaryReader br ) {
        short kind = br.ReadInt16();
        if ( mSkilltree.ContainsKey( kind ) ) {
            mSkilltree.Remove( kind );
        }
        Events.Invoke( EventEnum.SkilltreeUpdate, kind );
    }

    public static bool PrerequisiteCheck( short grade ) {
        // Grade is 1-based, and the user level must reach the requirement stored at grade-1. Grade
        // 1 needs nothing more; a higher grade needs at least two entries of the previous grade,
        // e.g. grade 3 needs two grade-2 entries. Any entry missing from SkilltreeTable makes the
        // whole check fail.
        if ( LocalAccount.Data.mLevel < Defines.SkilltreeUnlockUserLevelRequirement[ grade - 1 ] )
            return false;

        if ( grade == 1 ) return true;

        long curSysTime = Timer.sysTime;
        int requiredUnlocked = 0;
        foreach ( var pair in mSkilltree ) {
            // A level 1 still in research is not owned yet, so it does not count toward the
            // previous grade.
            if ( pair.Value.mLevel == 1 && pair.Value.mUnlockTime > curSysTime )
                continue;

            SkilltreeTable.Data entry = SkilltreeTable.Get( pair.Value.mKind );
            if ( entry == null )
                return false;

            if ( entry.mGrade == grade - 1 ) {
                requiredUnlocked++;
            }
        }

        return requiredUnlocked >= 2;
    }

    public static long SkillUnlockTime( short kind ) {
        DataStructure.SkillTree skillTree;
        if ( mSkilltree.TryGetValue( kind, out skillTree ) ) {
            return skillTree.mUnlockTime;
        }

        // Returns 0 when the kind has no entry.
        return 0;
    }

    /// <summary>
    /// Returns usable skills for a tank class, keeping only entries for all classes or for that
    /// class that also have a known skill. Finished entries are returned as stored. An entry
    /// researching a level above 1 is returned as a new copy at the previous level with unlock time
    /// 0, so level 3 in progress reports level 2. An entry researching level 1 is left out.
    /// </summary>
    public static List<DataStructure.SkillTree> GetSkills( short tankClass ) {
        List<DataStructure.SkillTree> ret = new List<DataStructure.SkillTree>();

        long curTime = Timer.sysTime;

        foreach ( var pair in mSkilltree ) {
            if ( pair.Value.mUnlockTime <= curTime ) {
                SkilltreeTable.Data entry = SkilltreeTable.Get( pair.Value.mKind );
                if ( entry != null ) {
                    if ( entry.mApplicableClass == (short)TankTable.GeneralClass.All || entry.mApplicableClass == tankClass ) {
                        SkillTable.Data skillEntry = SkillTable.Get( entry.mSkillKind );
                        if ( skillEntry != null ) {
                            ret.Add( pair.Value );
                        }
                    }
                }
            } else if ( pair.Value.mLevel > 1 ) {// currently researching
                // Get previous level
                SkilltreeTable.Data entry = SkilltreeTable.Get( pair.Value.mKind );
                if ( entry != null ) {
                    if ( entry.mApplicableClass == (short)TankTable.GeneralClass.All || entry.mApplicableClass == tankClass ) {
                        SkillTable.Data skillEntry = SkillTable.Get( entry.mSkillKind );
                        if ( skillEntry != null ) {
                            ret.Add( new DataStructure.SkillTree() {
                                mLevel = (short)(pair.Value.mLevel - 1),
                                mKind = pair.Value.mKind,
                                mUnlockTime = 0
                            } );
                        }
                    }
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Returns the kind of the first entry, in dictionary enumeration order, whose unlock time is
    /// still ahead, or 0 when there is none.
    /// </summary>
    public static short GetCurrentResearching() {
        long curTime = Timer.sysTime;
        foreach ( var pair in mSkilltree ) {
            if ( pair.Value.mUnlockTime > curTime ) {
                return pair.Value.mKind;
            }
        }

        return 0;
    }

    public static DataStructure.SkillTree GetSkill( short skilltreeKind ) {
        if ( mSkilltree.ContainsKey( skilltreeKind ) ) {
            return mSkilltree[ skilltreeKind ];
        }

        return null;
    }
    /// <summary>
    /// Returns the first entry, in enumeration order, with a nonzero unlock time that has already
    /// passed, or 0.
    /// </summary>
    public static short GetRecentResearched() {
        long curTime = Timer.sysTime;
        foreach ( var pair in mSkilltree )
        {
            if ( pair.Value.mUnlockTime != 0 && pair.Value.mUnlockTime <= curTime ) {
                return pair.Value.mKind;
            }
        }

        return 0;
    }

}
