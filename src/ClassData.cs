/*
 * Pairs each selectable character class with its description text, weapon type and garment type,
 * in a static table built once when the class is first used.
 */
using System.Collections.Generic;

internal class ClassData
{
	internal ClassData(string description, WeaponType weapon, GarmentType garment)
	{
		// CharacterDescriptions is keyed by button name such as "WizardButton", and its indexer
		// throws KeyNotFoundException for names not listed.
		this.Description = description;
		this.Weapon = weapon;
		this.Garment = garment;
	}

	internal string Description;

	internal WeaponType Weapon;

	internal GarmentType Garment;

	/// <summary>
	/// Four entries, each with its own weapon type; the Deceiver and Hunter share the Leather
	/// garment type.
	/// </summary>
	internal static readonly Dictionary<string, ClassData> CharacterDescriptions = new Dictionary<string, ClassData>
	{
		{
			"DeceiverButton",
			new ClassData("The Deceiver uses her skills to trick the enemy. Art by FENROREX.", WeaponType.Dagger, GarmentType.Leather)
		},
		{
			"HunterButton",
			new ClassData("The Hunter has a long-range attack with the skills of a experienced mercenary. Art by FENROREX.", WeaponType.Bow, GarmentType.Leather)
		},
		{
			"WizardButton",
			new ClassData("The Wizard uses the dark arts to defeat his foes. Art by FENROREX.", WeaponType.Wand, GarmentType.Robe)
		},
		{
			"WarriorButton",
			new ClassData("The Warrior gets close and personal to enemies and uses their skills to demolish monsters. Art by FENROREX.", WeaponType.Sword, GarmentType.Armor)
		}
	};
}
