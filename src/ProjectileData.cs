/*
 * Wraps the list of projectile descriptions under one data field.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

using UnityEngine;



[Serializable]
public class ProjectileData
{
    public List<ProjectileDescription> data;
}
