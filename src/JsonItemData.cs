/*
 * Serializable wrapper whose single field holds the full list of JSON item definitions.
 */
using System;
using System.Collections.Generic;
using Structures;
using UnityEngine;

[Serializable]
public class JsonItemData
{
	public List<JsonItem> data;
}
