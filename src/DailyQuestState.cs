/*
 * Tracks one daily quest's progress as a type, a progress counter and an expiry time. Completion
 * is judged against a static table that gives each quest type its description, icon object type
 * and required count. The Complete property reads and writes Status through that table, so it
 * depends on the quest type having an entry there.
 */
using System;
using System.Collections.Generic;

internal sealed class DailyQuestState
{
	internal DailyQuestState.DailyQuests Type { get; private set; }

	internal ushort Status { get; set; }

	internal DateTime ExpireTime { get; set; }

	internal bool Complete
	{
		get
		{
			// Status counts up toward the threshold: DRINK_3_POTION, for example, reads as
			// complete once Status reaches 3 and stays complete above it. A type without an entry
			// reads as not complete instead of throwing.
			return DailyQuestState.DailyQuestDict.ContainsKey(this.Type) && this.Status >= DailyQuestState.DailyQuestDict[this.Type].NeededForCompletion;
		}
		set
		{
			// true sets Status to the threshold, false back to 0. Unlike the getter, a type missing
			// from DailyQuestDict throws KeyNotFoundException here.
			this.Status = value ? DailyQuestState.DailyQuestDict[this.Type].NeededForCompletion : (ushort)0;
		}
	}

	internal DailyQuestState(DailyQuestState.DailyQuests type, ushort status, DateTime expireTime)
	{
		this.Type = type;
		this.Status = status;
		this.ExpireTime = expireTime;
	}

	/// <summary>
	/// Each of the six enum values has one entry; NeededForCompletion is the Status target that
	/// Complete compares against.
	/// </summary>
	internal static readonly Dictionary<DailyQuestState.DailyQuests, DailyQuestState.DailyQuestInfo> DailyQuestDict = new Dictionary<DailyQuestState.DailyQuests, DailyQuestState.DailyQuestInfo>
	{
		{
			DailyQuestState.DailyQuests.FINISH_10_DUNGEON,
			new DailyQuestState.DailyQuestInfo
			{
				Description = "Finish 10 Dungeons",
				IconObjType = 1795,
				NeededForCompletion = 10
			}
		},
		{
			DailyQuestState.DailyQuests.DRINK_3_POTION,
			new DailyQuestState.DailyQuestInfo
			{
				Description = "Drink 3 Stat Potions",
				IconObjType = 5094,
				NeededForCompletion = 3
			}
		},
		{
			DailyQuestState.DailyQuests.COMPLETE_THE_SHATTERS,
			new DailyQuestState.DailyQuestInfo
			{
				Description = "Complete the Shatters",
				IconObjType = 29310,
				NeededForCompletion = 1
			}
		},
		{
			DailyQuestState.DailyQuests.COMPLETE_YAMAS_CRYPT,
			new DailyQuestState.DailyQuestInfo
			{
				Description = "Complete the Yama's Crypt",
				IconObjType = 3852,
				NeededForCompletion = 1
			}
		},
		{
			DailyQuestState.DailyQuests.DEFEAT_EVENTS,
			new DailyQuestState.DailyQuestInfo
			{
				Description = "Deafeat 5 Realm Events",
				IconObjType = 3412,
				NeededForCompletion = 5
			}
		},
		{
			DailyQuestState.DailyQuests.DEFEAT_ORYX,
			new DailyQuestState.DailyQuestInfo
			{
				Description = "Defeat Oryx the Mad God",
				IconObjType = 2354,
				NeededForCompletion = 1
			}
		}
	};

	internal struct DailyQuestInfo
	{
		internal string Description;

		internal ushort IconObjType;

		internal ushort NeededForCompletion;
	}

	/// <summary>
	/// Byte-backed, with values 0 to 5 in declaration order, so reordering members changes their
	/// numeric values.
	/// </summary>
	internal enum DailyQuests : byte
	{
		FINISH_10_DUNGEON,
		DRINK_3_POTION,
		COMPLETE_THE_SHATTERS,
		COMPLETE_YAMAS_CRYPT,
		DEFEAT_EVENTS,
		DEFEAT_ORYX
	}
}
