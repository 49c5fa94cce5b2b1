using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

// Token: 0x020003BA RID: 954
[Serializable]
public sealed class GroundData
{
	// Token: 0x04001E34 RID: 7732
	public List<GroundDescription> data;
}
