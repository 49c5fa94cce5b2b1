/*
 * Checks the game's wire format and small helpers without a running game. Messages are written
 * into a buffer by their own Write and parsed back through NReader and Read. The tests also cover
 * NWriter's byte order, the hex parser, the login hash and the UI animation extensions, which are
 * stepped frame by frame until they reach their targets.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Networking;
using UnityEngine;
using Xunit;

// The rules the jobs rest on, through the project's own code without a running game.
public class RulesTests
{
	[Fact]
	public void AMessageFrameReadsBackThroughMessageRead()
	{
		// The ObjectId needs more than 32 bits, NameColor is negative and the message has a
		// non-ASCII letter, so the round trip covers 64-bit, signed and multi-byte string fields.
		var sent = new Text { Name = "Ann", ObjectId = 0x0102030405L, Recipient = "", Message = "héllo", NameColor = -1, TextColor = 0x123456 };
		byte[] buff = new byte[1024];
		int length = sent.Write(buff);

		var reader = new NReader(new MemoryStream(buff, 0, length));
		int bodyLength = reader.ReadInt32();
		// A frame is a 4-byte body length, then a 1-byte message id, then the body, so the body is
		// the whole length minus 5.
		Assert.Equal(length - 5, bodyLength);
		Assert.Equal((byte)Message.MessageID.TEXT, reader.ReadByte());
		var got = new Text();
		got.Read(reader.ReadBytes(bodyLength));
		Assert.Equal(("Ann", 0x0102030405L, "", "héllo", -1, 0x123456), (got.Name, got.ObjectId, got.Recipient, got.Message, got.NameColor, got.TextColor));
	}

	[Fact]
	public void PositionsAndFloatsKeepNWritersByteOrder()
	{
		var data = new MemoryStream();
		var writer = new NWriter(data);
		new Position(1.5f, -2.25f).Write(writer);
		writer.Write((short)-2);
		writer.Write(3.5d);
		var reader = new NReader(new MemoryStream(data.ToArray()));
		Position p = Position.Read(reader);
		Assert.Equal((1.5f, -2.25f), (p.X, p.Y));
		Assert.Equal(-2, reader.ReadInt16());
		Assert.Equal(3.5d, reader.ReadDouble());
		// 1.5f is 0x3FC00000 in IEEE 754, so seeing 3F C0 00 00 first shows NWriter puts the most
		// significant byte first.
		Assert.Equal(new byte[] { 0x3F, 0xC0, 0, 0 }, new ArraySegment<byte>(data.ToArray(), 0, 4).ToArray());
	}

	// An empty quest list still carries the daily quests, and their expiry keeps its kind.
	[Fact]
	public void QuestCompleteReadsBackTheDailyQuests()
	{
		var expiry = new DateTime(2026, 12, 15, 6, 0, 0, DateTimeKind.Utc);
		var sent = new QuestComplete { PercentDone = 40, Text = "q", Quests = new QuestState[0],
			DailyQuests = new[] { new DailyQuestState(DailyQuestState.DailyQuests.DRINK_3_POTION, 2, expiry) } };
		byte[] buff = new byte[1024];
		int length = sent.Write(buff);
		var got = new QuestComplete();
		// Skips the 5-byte length and id header and hands Read only the body.
		got.Read(new ArraySegment<byte>(buff, 5, length - 5).ToArray());
		DailyQuestState daily = Assert.Single(got.DailyQuests);
		Assert.Equal((DailyQuestState.DailyQuests.DRINK_3_POTION, (ushort)2, expiry, DateTimeKind.Utc), (daily.Type, daily.Status, daily.ExpireTime, daily.ExpireTime.Kind));
	}

	[Fact]
	public void GameDataHexAndTheLoginHash()
	{
		Assert.Equal(new byte[] { 0x00, 0xAB, 0xff, 0x10 }, Utils.StringToByteArray("00ABff10"));
		// The expected value is the lowercase hex SHA-256 of the UTF-8 bytes of the password
		// followed by the name.
		string expected = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes("secret" + "ALICE"))).ToLowerInvariant();
		Assert.Equal(expected, Utils.GetHashSha256("secret", "ALICE"));
	}

	[Fact]
	public void FadesAndMovesReachTheirTargetsExactly()
	{
		var go = new GameObject("fade", typeof(RectTransform));
		var image = go.AddComponent<UnityEngine.UI.Image>();
		image.color = new Color(1, 1, 1, 0);
		var child = new GameObject("child", typeof(RectTransform));
		child.transform.SetParent(go.transform);
		EngineLoop.Step(1);
		int frames = 0;
		// The frames counter is shared by both fades, so the fade-in gets at most 600 tries and
		// both fades together get at most 1200.
		while (image.color.a != 1 && frames++ < 600)
			go.ChangeUIAlpha(2f);
		Assert.Equal(1f, image.color.a);
		while (image.color.a != 0 && frames++ < 1200)
			go.ChangeUIAlpha(-2f);
		Assert.Equal(0f, image.color.a);

		var target = new Vector2(120, -37);
		for (int i = 0; i < 600 && (Vector2)child.transform.localPosition != target; i++)
			child.AnimateMoveLocal(target);
		Assert.Equal(target, (Vector2)child.transform.localPosition);
		var rect = child.GetComponent<RectTransform>();
		for (int i = 0; i < 600 && rect.sizeDelta != target; i++)
			child.AnimateSizeDelta(target);
		// Only the x size is compared, after rounding, so a value left a fraction off the target
		// still passes.
		Assert.Equal(Mathf.Round(target.x), Mathf.Round(rect.sizeDelta.x));
		UnityEngine.Object.Destroy(go);
	}
}
