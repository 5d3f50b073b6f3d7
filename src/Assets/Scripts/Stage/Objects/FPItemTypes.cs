// Kinds and contents of ItemChest and ItemFloatingBox.

public enum FPItemChestTypes
{
	CHEST_COMMON,
	CHEST_OLD,
	CHEST_FANCY
}

public enum FPItemChestContent
{
	CRYSTALS,
	GOLD_GEM,
	POWERUP
}

public enum FPItemFloatingBoxTypes
{
	BOX_CRYSTALS,
	BOX_CRYSTALRING,
	BOX_PETALS
}
