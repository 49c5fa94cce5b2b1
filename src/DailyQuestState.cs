using System;
using System.Collections.Generic;

// Token: 0x0200046A RID: 1130
internal sealed class DailyQuestState
{
	// Token: 0x1700079B RID: 1947
	// (get) Token: 0x06001AB0 RID: 6832 RVA: 0x000F00E7 File Offset: 0x000EE2E7
	// (set) Token: 0x06001AB2 RID: 6834 RVA: 0x000F00F0 File Offset: 0x000EE2F0
	internal DailyQuestState.DailyQuests Type { get; private set; }

	// Token: 0x1700079C RID: 1948
	// (get) Token: 0x06001AB3 RID: 6835 RVA: 0x000F00F9 File Offset: 0x000EE2F9
	// (set) Token: 0x06001AB4 RID: 6836 RVA: 0x000F0101 File Offset: 0x000EE301
	internal ushort Status { get; set; }

	// Token: 0x1700079D RID: 1949
	// (get) Token: 0x06001AB5 RID: 6837 RVA: 0x000F010A File Offset: 0x000EE30A
	// (set) Token: 0x06001AB6 RID: 6838 RVA: 0x000F0112 File Offset: 0x000EE312
	internal DateTime ExpireTime { get; set; }

	// Token: 0x1700079E RID: 1950
	// (get) Token: 0x06001AB7 RID: 6839 RVA: 0x000F011B File Offset: 0x000EE31B
	// (set) Token: 0x06001AB8 RID: 6840 RVA: 0x000F012C File Offset: 0x000EE32C
	internal bool Complete
	{
		get
		{
			// Types missing from DailyQuestDict always report incomplete. Status may pass the
			// threshold: 12 of 10 still counts as complete.
			return DailyQuestState.DailyQuestDict.ContainsKey(this.Type) && (int)this.Status >= (int)DailyQuestState.DailyQuestDict[this.Type].NeededForCompletion;
		}
		set
		{
			// true sets Status to the threshold, false back to 0. Unlike the getter, a type missing
			// from DailyQuestDict throws KeyNotFoundException here.
			this.Status = value ? DailyQuestState.DailyQuestDict[this.Type].NeededForCompletion : (ushort)0;
		}
	}

	// Token: 0x06001ABA RID: 6842 RVA: 0x000F016B File Offset: 0x000EE36B
	internal DailyQuestState(DailyQuestState.DailyQuests type, ushort status, DateTime expireTime)
	{
		// Type can only be set here. Status counts progress toward the NeededForCompletion of the
		// matching DailyQuestDict entry.
		this.Type = type;
		this.Status = status;
		this.ExpireTime = expireTime;
	}

	// Token: 0x04002607 RID: 9735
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

	// Token: 0x02000BD4 RID: 3028
	internal struct DailyQuestInfo
	{
		// Token: 0x04005246 RID: 21062
		internal string Description;

		// Token: 0x04005247 RID: 21063
		internal ushort IconObjType;

		// Token: 0x04005248 RID: 21064
		internal ushort NeededForCompletion;
	}

	// Token: 0x02000BD5 RID: 3029
	internal enum DailyQuests : byte
	{
		// Token: 0x0400524A RID: 21066
		FINISH_10_DUNGEON,
		// Token: 0x0400524B RID: 21067
		DRINK_3_POTION,
		// Token: 0x0400524C RID: 21068
		COMPLETE_THE_SHATTERS,
		// Token: 0x0400524D RID: 21069
		COMPLETE_YAMAS_CRYPT,
		// Token: 0x0400524E RID: 21070
		DEFEAT_EVENTS,
		// Token: 0x0400524F RID: 21071
		DEFEAT_ORYX
	}
}
