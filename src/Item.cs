using System;
using System.IO;

// Token: 0x02000461 RID: 1121
internal class Item
{
	// Token: 0x17000788 RID: 1928
	// (get) Token: 0x06001A8F RID: 6799 RVA: 0x000EF152 File Offset: 0x000ED352
	// (set) Token: 0x06001A90 RID: 6800 RVA: 0x000EF15A File Offset: 0x000ED35A
	internal JsonItem BaseItem { get; set; }

	// Token: 0x17000789 RID: 1929
	// (get) Token: 0x06001A91 RID: 6801 RVA: 0x000EF163 File Offset: 0x000ED363
	// (set) Token: 0x06001A92 RID: 6802 RVA: 0x000EF16B File Offset: 0x000ED36B
	internal bool Soulbound { get; set; }

	// Token: 0x1700078A RID: 1930
	// (get) Token: 0x06001A93 RID: 6803 RVA: 0x000EF174 File Offset: 0x000ED374
	// (set) Token: 0x06001A94 RID: 6804 RVA: 0x000EF17C File Offset: 0x000ED37C
	internal ushort XP { get; set; }

	// Token: 0x1700078B RID: 1931
	// (get) Token: 0x06001A95 RID: 6805 RVA: 0x000EF185 File Offset: 0x000ED385
	// (set) Token: 0x06001A96 RID: 6806 RVA: 0x000EF18D File Offset: 0x000ED38D
	internal byte Level { get; set; }

	// Token: 0x1700078C RID: 1932
	// (get) Token: 0x06001A97 RID: 6807 RVA: 0x000EF196 File Offset: 0x000ED396
	// (set) Token: 0x06001A98 RID: 6808 RVA: 0x000EF19E File Offset: 0x000ED39E
	internal string Name { get; set; }

	// Token: 0x1700078D RID: 1933
	// (get) Token: 0x06001A99 RID: 6809 RVA: 0x000EF1A7 File Offset: 0x000ED3A7
	// (set) Token: 0x06001A9A RID: 6810 RVA: 0x000EF1AF File Offset: 0x000ED3AF
	internal Guid UUID { get; set; }

	// Token: 0x1700078E RID: 1934
	// (get) Token: 0x06001A9B RID: 6811 RVA: 0x000EF1B8 File Offset: 0x000ED3B8
	// (set) Token: 0x06001A9C RID: 6812 RVA: 0x000EF1C0 File Offset: 0x000ED3C0
	internal Item.ItemEffect Effect { get; set; }

	// Token: 0x06001A9D RID: 6813 RVA: 0x000EF1CC File Offset: 0x000ED3CC
	internal bool Equals(Item dat2)
	{
		// This compares field by field, and base items match by ObjectType only. BaseItem must be
		// non-null on both items.
		return this.BaseItem.ObjectType == dat2.BaseItem.ObjectType && this.Soulbound == dat2.Soulbound && (int)this.XP == (int)dat2.XP && (int)this.Level == (int)dat2.Level && !(this.Name != dat2.Name) && this.Effect == dat2.Effect && !(this.UUID != dat2.UUID);
	}

	// Token: 0x06001A9E RID: 6814 RVA: 0x000EF240 File Offset: 0x000ED440
	public static Item[] Read(object data, EmbeddedData gameData, bool includeUUID)
	{
		// data must be a byte[]; any other object throws InvalidCastException.
		NReader nreader = new NReader(new MemoryStream((byte[])data));
		// The first byte is the slot count, so there are at most 255 slots.
		Item[] array = new Item[(int)nreader.ReadByte()];
		int num = -1;
		// Reading stops early at the end of the stream, and slots not reached stay null.
		while (num + 1 < array.Length && nreader.BaseStream.Position != nreader.BaseStream.Length)
		{
			num++;
			ushort key = nreader.ReadUInt16();
			// Type 0 marks an empty slot, which carries no further bytes.
			if (key == 0)
			{
				array[num] = null;
			}
			else
			{
				// Object initialisers run in written order, and that order must match the byte
				// layout: Soulbound, XP, Level, Name, Effect.
				Item item = new Item
				{
					BaseItem = gameData.Items[key],
					Soulbound = nreader.ReadBoolean(),
					XP = nreader.ReadUInt16(),
					Level = nreader.ReadByte(),
					Name = nreader.ReadString(),
					Effect = (Item.ItemEffect)nreader.ReadByte()
				};
				if (includeUUID)
				{
					// The UUID is present only when includeUUID is set, and the writer must agree.
					// Guid needs exactly 16 bytes, so a truncated stream throws ArgumentException.
					item.UUID = new Guid(nreader.ReadBytes(16));
				}
				array[num] = item;
			}
		}
		nreader.Dispose();
		return array;
	}

	// Token: 0x02000BDA RID: 3034
	internal enum DbSlot
	{
		// Token: 0x0400525A RID: 21082
		ObjectType,
		// Token: 0x0400525B RID: 21083
		Soulbound,
		// Token: 0x0400525C RID: 21084
		XP,
		// Token: 0x0400525D RID: 21085
		Level,
		// Token: 0x0400525E RID: 21086
		Name,
		// Token: 0x0400525F RID: 21087
		Tier,
		// Token: 0x04005260 RID: 21088
		Effect,
		// Token: 0x04005261 RID: 21089
		UUID
	}

	// Token: 0x02000BDB RID: 3035
	internal enum ItemEffect : byte
	{
		// Token: 0x04005263 RID: 21091
		Bloodlust,
		// Token: 0x04005264 RID: 21092
		Saving_Grace,
		// Token: 0x04005265 RID: 21093
		Famous,
		// Token: 0x04005266 RID: 21094
		Lucky,
		// Token: 0x04005267 RID: 21095
		Good_Apple,
		// Token: 0x04005268 RID: 21096
		Hungering_Spear,
		// Token: 0x04005269 RID: 21097
		Enlightened_Knowledge,
		// Token: 0x0400526A RID: 21098
		Warriors_Confidence
	}
}
