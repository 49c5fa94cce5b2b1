using System;
using System.Collections.Generic;
using Structures;
using UnityEngine;

// Token: 0x020003BC RID: 956
[Serializable]
public sealed class ObjectData
{
	// Token: 0x04001E48 RID: 7752
	public List<ObjectDescription> data;
}
