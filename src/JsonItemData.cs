using System;
using System.Collections.Generic;
using Structures;
using UnityEngine;

// Token: 0x020003B4 RID: 948
[Serializable]
public class JsonItemData
{
	// Token: 0x04001E06 RID: 7686
	public List<JsonItem> data;
}
