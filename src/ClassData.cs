using System.Collections.Generic;

// Token: 0x0200046C RID: 1132
internal class ClassData
{
	// Token: 0x06001ABC RID: 6844 RVA: 0x000F00B7 File Offset: 0x000EE2B7
	internal ClassData(string description, WeaponType firstSlot, GarmentType thirdSlot)
	{
		// firstSlot is stored as the weapon and thirdSlot as the garment. CharacterDescriptions is
		// keyed by button name such as "WizardButton", and its indexer throws KeyNotFoundException
		// for names not listed.
		this.Description = description;
		this.Weapon = firstSlot;
		this.Garment = thirdSlot;
	}

	// Token: 0x04002614 RID: 9748
	internal string Description;

	// Token: 0x04002615 RID: 9749
	internal WeaponType Weapon;

	// Token: 0x04002616 RID: 9750
	internal GarmentType Garment;

	// Token: 0x04002617 RID: 9751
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
