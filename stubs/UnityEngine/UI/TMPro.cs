// Stand-in for the Unity engine (TMPro): TextMeshPro texts, font assets, text info with links, and TMP_TextUtilities, holding their values.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	[Flags]
	public enum FontStyles
	{
		Normal = 0x0, Bold = 0x1, Italic = 0x2, Underline = 0x4, LowerCase = 0x8, UpperCase = 0x10,
		SmallCaps = 0x20, Strikethrough = 0x40, Superscript = 0x80, Subscript = 0x100, Highlight = 0x200
	}

	public enum TextAlignmentOptions
	{
		TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264, TopFlush = 272, TopGeoAligned = 288,
		Left = 513, Center = 514, Right = 516, Justified = 520, Flush = 528, CenterGeoAligned = 544,
		BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, BottomJustified = 1032, BottomFlush = 1040, BottomGeoAligned = 1056,
		BaselineLeft = 2049, Baseline = 2050, BaselineRight = 2052, BaselineJustified = 2056, BaselineFlush = 2064, BaselineGeoAligned = 2080,
		MidlineLeft = 4097, Midline = 4098, MidlineRight = 4100, MidlineJustified = 4104, MidlineFlush = 4112, MidlineGeoAligned = 4128,
		CaplineLeft = 8193, Capline = 8194, CaplineRight = 8196, CaplineJustified = 8200, CaplineFlush = 8208, CaplineGeoAligned = 8224,
		Converted = 65535
	}

	/// <summary>
	/// Holds no glyph or face data, unlike the TMP font asset; the font property here only stores
	/// and returns the reference.
	/// </summary>
	public class TMP_FontAsset : ScriptableObject
	{
	}

	public struct TMP_LinkInfo
	{
		public TMP_Text textComponent;
		public int linkIdFirstCharacterIndex;
		public int linkIdLength;
		public int linkTextfirstCharacterIndex;
		public int linkTextLength;
		internal string linkId;
		internal string linkText;

		public string GetLinkID() => linkId ?? string.Empty;
		public string GetLinkText() => linkText ?? string.Empty;
	}

	public class TMP_TextInfo
	{
		public TMP_Text textComponent;
		public int linkCount;
		public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];

		public TMP_TextInfo(TMP_Text textComponent) { this.textComponent = textComponent; }
	}

	public abstract class TMP_Text : MaskableGraphic
	{
		private static readonly Regex Tag = new Regex("<[^>]*>");
		private static readonly Regex Link = new Regex("<link=\"?([^\">]*)\"?>(.*?)</link>", RegexOptions.Singleline);

		[SerializeField] protected string m_text = string.Empty;
		[SerializeField] protected TMP_FontAsset m_fontAsset;
		[SerializeField] protected float m_fontSize = 36f;
		[SerializeField] protected FontStyles m_fontStyle = FontStyles.Normal;
		[SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;

		public virtual string text { get => m_text; set => m_text = value ?? string.Empty; }
		public TMP_FontAsset font { get => m_fontAsset; set => m_fontAsset = value; }
		public float fontSize { get => m_fontSize; set => m_fontSize = value; }
		public FontStyles fontStyle { get => m_fontStyle; set => m_fontStyle = value; }
		public TextAlignmentOptions alignment { get => m_textAlignment; set => m_textAlignment = value; }

		public float alpha
		{
			get => color.a;
			set { Color c = color; c.a = value; color = c; }
		}

		public void SetText(string sourceText) => text = sourceText;

		// Built from the text when read: the links are the <link="ID">...</link> tags.
		public TMP_TextInfo textInfo
		{
			get
			{
				TMP_TextInfo info = new TMP_TextInfo(this);
				List<TMP_LinkInfo> links = new List<TMP_LinkInfo>();
				foreach (Match m in Link.Matches(m_text))
				{
					string before = Tag.Replace(m_text.Substring(0, m.Index), string.Empty);
					string linkText = Tag.Replace(m.Groups[2].Value, string.Empty);
					links.Add(new TMP_LinkInfo
					{
						textComponent = this,
						linkIdFirstCharacterIndex = m.Groups[1].Index,
						linkIdLength = m.Groups[1].Length,
						linkTextfirstCharacterIndex = before.Length,
						linkTextLength = linkText.Length,
						linkId = m.Groups[1].Value,
						linkText = linkText
					});
				}
				info.linkCount = links.Count;
				info.linkInfo = links.ToArray();
				return info;
			}
		}

		// No font metrics: each character is taken as 0.55 of the font size wide and each line as
		// 1.2 of it high; lines wrap at the rect's width, as with word wrapping on.
		public Vector2 GetPreferredValues()
		{
			string shown = Tag.Replace(m_text, string.Empty);
			if (shown.Length == 0)
				return Vector2.zero;
			float charWidth = m_fontSize * 0.55f;
			float width = rectTransform != null ? rectTransform.rect.width : 0f;
			// Unlike TMP, which measures glyphs, this is fixed arithmetic: with font size 36 a
			// character counts as 19.8 wide, so a 200-wide rect fits (int)(200 / 19.8) = 10 per
			// line and a 13-character line takes 2 lines, giving 198 by 86.4; a width of zero or
			// less means no wrapping.
			int perLine = width > 0f ? Math.Max(1, (int)(width / charWidth)) : int.MaxValue;
			int lines = 0;
			int longest = 0;
			foreach (string line in shown.Split('\n'))
			{
				lines += line.Length == 0 ? 1 : (line.Length + perLine - 1) / perLine;
				longest = Math.Max(longest, Math.Min(line.Length, perLine));
			}
			return new Vector2(longest * charWidth, lines * m_fontSize * 1.2f);
		}
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}

	public class TextMeshPro : TMP_Text
	{
	}

	public static class TMP_TextUtilities
	{
		// No glyph layout: the first link is hit anywhere over the text's rect on screen (taken
		// through its canvas's camera, as the camera argument would give).
		public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
		{
			if (text == null || text.textInfo.linkCount == 0)
				return -1;
			return Graphic.ScreenRect(text.rectTransform, text.canvas).Contains(position) ? 0 : -1;
		}
	}
}
