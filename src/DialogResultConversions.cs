/*
 * Maps result messages to replacement dialog text, in the form QuickDialog.OnResult looks up by
 * exact key.
 */
using System.Collections.Generic;

internal static class DialogResultConversions
{
	internal readonly static Dictionary<string, string> OldBlacksmithConversion = new Dictionary<string, string>()
	{
		{ "Insufficient Funds", "Come back when you have 10 <sprite=6> for me!" },
		{ "No Polishable Items", "You have no ancient gear for me to polish. Find some and come back." },
		{ "", "I've polished your gear for you. Come again soon with more!" },
	};
}
