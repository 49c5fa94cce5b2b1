/*
 * Tracks one quest's progress as a type and an integer Status. Completion is decided by comparing
 * Status with the threshold that a static table holds for that type. The static constructor fills
 * that table once with a description, icon object type, experience reward and threshold for most
 * quest types, and all instances share it.
 */
using System;
using System.Collections.Generic;

using UnityEngine;




internal sealed class QuestState
{
    /// <summary>
    /// Backed by byte and numbered from 0 in declaration order, so USE_ABILITY is 0 and REBIRTH is
    /// 27; reordering members changes those numbers.
    /// </summary>
    internal enum Quests : byte
    {
        USE_ABILITY,
        KILL_ENEMY,
        KILL_1000_ENEMY,
        KILL_100000_ENEMY,
        ENTER_REALM,
        ENTER_GODLAND,
        FINISH_DUNGEON,
        FIND_FAKE_WHITE,
        FIND_WHITE_BAG,
        DRINK_POTION,
        MAX_CHARACTER,
        JOIN_GUILD,
        REACH_LVL_20,
        REACH_LVL_50,
        LEVEL_ITEM,
        EVOLVE_ANCIENT,
        EVOLVE_DEMONIC,
        SEND_MESSAGE,
        COMPLETE_25_TROPHY,
        COMPLETE_50_TROPHY,
        COMPLETE_75_TROPHY,
        COMPLETE_100_TROPHY,
        COMPLETE_GAMBLE,
        COMPLETE_TRADE,
        REACH_1000_FAME,
        REACH_10000_FAME,
        DIE,
        REBIRTH,
    };

    /// <summary>
    /// Static data for one quest type; NeededForCompletion is the Status value from which the quest
    /// counts as complete.
    /// </summary>
    internal struct QuestInfo
    {
        public string Description;
        public ushort IconObjType;
        public int ExpReward;
        public int NeededForCompletion;
    }

    /// <summary>
    /// Holds 19 of the 28 quest types. EVOLVE_ANCIENT, EVOLVE_DEMONIC, the four trophy quests, both
    /// fame quests and REBIRTH have no entry.
    /// </summary>
    internal static Dictionary<Quests, QuestInfo> QuestDict;

    internal QuestState.Quests Type { get; private set; }
    /// <summary>
    /// Compared against the type's NeededForCompletion; nothing here clamps it, so it may pass the
    /// threshold.
    /// </summary>
    internal int Status { get; set; }

    internal bool Complete
    {
        get
        {
            // A type without a table entry reports incomplete instead of throwing.
            if (!QuestDict.ContainsKey(Type))
                return false;
            // Reaching or passing the threshold counts: for KILL_1000_ENEMY, a Status of 999 is
            // incomplete, while 1000 or 1500 is complete.
            return Status >= QuestDict[Type].NeededForCompletion;
        }
        set
        {
            // Sets Status to exactly the threshold. The indexer throws KeyNotFoundException for a
            // type with no entry, so this setter needs one.
            Status = QuestDict[Type].NeededForCompletion;
        }
    }

    internal QuestState(Quests type, int status)
    {
        Type = type;
        Status = status;
    }

    /// <summary>
    /// Runs once before QuestState is first used, so QuestDict is filled before any Complete call.
    /// Dictionary.Add throws on a repeated key, so each type may be added only once.
    /// </summary>
    static QuestState()
    {
        Dictionary<Quests, QuestInfo> dict = new Dictionary<Quests, QuestInfo>();
        dict.Add(Quests.USE_ABILITY, new QuestInfo()
        {
            Description = "Use Your Ability",
            IconObjType = 0x1aaa,
            ExpReward = 25,
            NeededForCompletion = 1
        });
        dict.Add(Quests.KILL_ENEMY, new QuestInfo()
        {
            Description = "Kill an Enemy",
            IconObjType = 0x724,
            ExpReward = 25,
            NeededForCompletion = 1
        });
        dict.Add(Quests.KILL_1000_ENEMY, new QuestInfo()
        {
            Description = "Kill 1,000 Enemies",
            IconObjType = 0x725,
            ExpReward = 50,
            NeededForCompletion = 1000
        });
        dict.Add(Quests.KILL_100000_ENEMY, new QuestInfo()
        {
            Description = "Kill 100,000 Enemies",
            IconObjType = 0x726,
            ExpReward = 200,
            NeededForCompletion = 100000
        });
        dict.Add(Quests.ENTER_REALM, new QuestInfo()
        {
            Description = "Enter the Realm",
            IconObjType = 0x703,
            ExpReward = 25,
            NeededForCompletion = 1
        });
        dict.Add(Quests.ENTER_GODLAND, new QuestInfo()
        {
            Description = "Enter the Godlands",
            IconObjType = 0x653,
            ExpReward = 40,
            NeededForCompletion = 1
        });
        dict.Add(Quests.FINISH_DUNGEON, new QuestInfo()
        {
            Description = "Finish a Dungeon",
            IconObjType = 0x703,
            ExpReward = 35,
            NeededForCompletion = 1
        });
        // Shares its icon with FIND_WHITE_BAG but rewards 20 experience against 75.
        dict.Add(Quests.FIND_FAKE_WHITE, new QuestInfo()
        {
            Description = "Find a \"White Bag\"",
            IconObjType = 0x50c,
            ExpReward = 20,
            NeededForCompletion = 1
        });
        dict.Add(Quests.FIND_WHITE_BAG, new QuestInfo()
        {
            Description = "Find a White Bag",
            IconObjType = 0x50c,
            ExpReward = 75,
            NeededForCompletion = 1
        });
        dict.Add(Quests.DRINK_POTION, new QuestInfo()
        {
            Description = "Drink a Stat Potion",
            IconObjType = 0x13e6,
            ExpReward = 50,
            NeededForCompletion = 1
        });
        // Needs a Status of 8, not 1, to complete.
        dict.Add(Quests.MAX_CHARACTER, new QuestInfo()
        {
            Description = "Max Stats on a character",
            IconObjType = 0x30e,
            ExpReward = 100,
            NeededForCompletion = 8
        });
        dict.Add(Quests.JOIN_GUILD, new QuestInfo()
        {
            Description = "Join a Guild",
            IconObjType = 0x1df,
            ExpReward = 40,
            NeededForCompletion = 1
        });
        dict.Add(Quests.SEND_MESSAGE, new QuestInfo()
        {
            Description = "Send a Chat Message",
            IconObjType = 0xf2a,
            ExpReward = 25,
            NeededForCompletion = 1
        });
        dict.Add(Quests.LEVEL_ITEM, new QuestInfo()
        {
            Description = "Level up an Item",
            IconObjType = 0xf2b,
            ExpReward = 40,
            NeededForCompletion = 1
        });
        dict.Add(Quests.DIE, new QuestInfo()
        {
            Description = "Die to an Enemy",
            IconObjType = 0x735,
            ExpReward = 30,
            NeededForCompletion = 1
        });
        dict.Add(Quests.REACH_LVL_20, new QuestInfo()
        {
            Description = "Reach Level 20",
            IconObjType = 0xf2b,
            ExpReward = 30,
            NeededForCompletion = 20
        });
        dict.Add(Quests.REACH_LVL_50, new QuestInfo()
        {
            Description = "Reach Level 50",
            IconObjType = 0xf2b,
            ExpReward = 50,
            NeededForCompletion = 50
        });
        dict.Add(Quests.COMPLETE_GAMBLE, new QuestInfo()
        {
            Description = "Gamble with Somebody",
            IconObjType = 0xf04,
            ExpReward = 25,
            NeededForCompletion = 1
        });
        dict.Add(Quests.COMPLETE_TRADE, new QuestInfo()
        {
            Description = "Trade with Somebody",
            IconObjType = 0xf04,
            ExpReward = 25,
            NeededForCompletion = 1
        });
        // Assigned only after every entry is added, so other code reads the table only once it is
        // complete.
        QuestDict = dict;
    }
}
