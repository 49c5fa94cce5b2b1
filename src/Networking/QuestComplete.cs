/*
 * Carries quest progress: a percentage, a text, regular quest states and daily quest states
 * sharing one expire time. Write drops entries missing from the quest dictionaries and sorts
 * regular quests; a null quest list goes out as a bare zero count, which Read spots by reaching
 * the stream's end.
 */
#region

using Newtonsoft.Json;
using System;
using System.Linq;

#endregion

namespace Networking
{
    internal class QuestComplete : Message
    {
        internal byte PercentDone { get; set; }

        internal string Text { get; set; }

        internal QuestState[] Quests { get; set; }

        internal DailyQuestState[] DailyQuests { get; set; }

        internal override MessageID ID => MessageID.QUEST_COMPLETE;

        internal override Message CreateInstance() => new QuestComplete();

        protected override void Read(NReader rdr)
        {
            PercentDone = rdr.ReadByte();
            Text = rdr.ReadUTF();
            var questCount = rdr.ReadByte();
            // A null quest list is written as a lone zero count; an empty one still carries the
            // daily quests.
            if (questCount == 0 && rdr.BaseStream.Position == rdr.BaseStream.Length) return;
            Quests = new QuestState[questCount];
            for (int i = 0; i < Quests.Length; i++)
            {
                // C# evaluates arguments left to right, so the type byte is read before the 32-bit
                // status, matching Write.
                Quests[i] = new QuestState((QuestState.Quests)rdr.ReadByte(), rdr.ReadInt32());
            }

            var time = DateTime.FromBinary(rdr.ReadInt64());
            DailyQuests = new DailyQuestState[rdr.ReadByte()];

            for (int i = 0; i < DailyQuests.Length; i++)
            {
                DailyQuests[i] = new DailyQuestState((DailyQuestState.DailyQuests)rdr.ReadByte(), rdr.ReadUInt16(), time);
            }
        }

        protected override void Write(NWriter wtr)
        {          
            wtr.Write(PercentDone);
            wtr.WriteUTF(Text);
            if (Quests == null)
                wtr.Write((byte)0);
            else
            {
                // Completed quests sort first under key -1, the rest by ascending Status; e.g.
                // statuses 3 and 1 plus one complete quest go out as complete, 1, 3.
                var quests = Quests.Where(x => QuestState.QuestDict.ContainsKey(x.Type)).OrderBy(x => x.Complete ? -1 : x.Status);
                wtr.Write((byte)quests.Count());
                foreach (QuestState quest in quests)
                {
                    wtr.Write((byte)quest.Type);
                    wtr.Write(quest.Status);
                }


                // Only the first daily quest's ExpireTime is sent, via ToBinary, and Read rebuilds
                // it with FromBinary for every daily entry; DailyQuests must be non-null whenever
                // Quests is.
                wtr.Write(DailyQuests.FirstOrDefault().ExpireTime.ToBinary());
                var dailyQuests = DailyQuests.Where(x => DailyQuestState.DailyQuestDict.ContainsKey(x.Type));
                wtr.Write((byte)dailyQuests.Count());
                foreach (DailyQuestState dailyQuest in dailyQuests)
                {
                    wtr.Write((byte)dailyQuest.Type);
                    wtr.Write(dailyQuest.Status);
                }
            }
        }
    }
}
