/*
 * Represents one inventory item instance: a base item definition plus per-instance soulbound flag,
 * XP, level, name, effect and optional UUID. Read decodes an array of such items from a byte blob.
 */
using System;
using System.IO;

internal class Item
{
	internal JsonItem BaseItem { get; set; }

	internal bool Soulbound { get; set; }

	internal ushort XP { get; set; }

	internal byte Level { get; set; }

	internal string Name { get; set; }

	internal Guid UUID { get; set; }

	internal Item.ItemEffect Effect { get; set; }

	internal bool Equals(Item other)
	{
		return this.BaseItem.ObjectType == other.BaseItem.ObjectType && this.Soulbound == other.Soulbound && this.XP == other.XP && this.Level == other.Level && this.Name == other.Name && this.Effect == other.Effect && this.UUID == other.UUID;
	}

	public static Item[] Read(object data, EmbeddedData gameData, bool includeUUID)
	{
		NReader nreader = new NReader(new MemoryStream((byte[])data));
		// The first byte gives the slot count, so there are at most 255 slots. The loop stops
		// early if the stream ends, leaving the remaining slots null.
		Item[] items = new Item[nreader.ReadByte()];
		int slot = -1;
		while (slot + 1 < items.Length && nreader.BaseStream.Position != nreader.BaseStream.Length)
		{
			slot++;
			ushort objectType = nreader.ReadUInt16();
			if (objectType == 0)
			{
				// An object type of 0 marks an empty slot, and no further fields follow it in the
				// stream.
				items[slot] = null;
			}
			else
			{
				// Initializer members are read in the order they are written, which must match the
				// field order in the stream.
				Item item = new Item
				{
					BaseItem = gameData.Items[objectType],
					Soulbound = nreader.ReadBoolean(),
					XP = nreader.ReadUInt16(),
					Level = nreader.ReadByte(),
					Name = nreader.ReadString(),
					Effect = (Item.ItemEffect)nreader.ReadByte()
				};
				if (includeUUID)
				{
					item.UUID = new Guid(nreader.ReadBytes(16));
				}
				items[slot] = item;
			}
		}
		nreader.Dispose();
		return items;
	}

	internal enum DbSlot
	{
		ObjectType,
		Soulbound,
		XP,
		Level,
		Name,
		Tier,
		Effect,
		UUID
	}

	internal enum ItemEffect : byte
	{
		Bloodlust,
		Saving_Grace,
		Famous,
		Lucky,
		Good_Apple,
		Hungering_Spear,
		Enlightened_Knowledge,
		Warriors_Confidence
	}
}
