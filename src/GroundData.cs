/*
 * Serializable wrapper that holds the list of ground tile descriptions as its single field.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

[Serializable]
public sealed class GroundData
{
	public List<GroundDescription> data;
}
