/*
 * Serializable wrapper that holds the list of object descriptions as its single field.
 */
using System;
using System.Collections.Generic;
using Structures;
using UnityEngine;

[Serializable]
public sealed class ObjectData
{
	public List<ObjectDescription> data;
}
