// Types of FPPlayer: who it is, what it carries and the input it reads each frame.

// The order matters: it indexes FPStage.playerList, portraits and character music.
public enum FPCharacterID
{
	LILAC,
	CAROL,
	MILLA,
	NEERA,
	BIKECAROL
}

// The order matters: it indexes the item icons.
public enum FPPowerup
{
	NONE,
	RANDOM,
	POWERUP_START,
	EXTRA_STOCK,
	MAX_LIFE_UP,
	REGENERATION,
	GEM_BOOSTER,
	MORE_PETALS,
	EASY_GUARDING,
	CHEAPER_STOCKS,
	FULL_REVIVALS,
	FIRE_CHARM,
	WATER_CHARM,
	WOOD_CHARM,
	EARTH_CHARM,
	METAL_CHARM,
	CORDELIA_BLESSING,
	TIME_LIMIT,
	STOCK_DRAIN,
	ONE_HIT_KO,
	NO_PETALS,
	NO_GUARDING,
	MINUS_STOCK,
	MAX_LIFE_DOWN,
	PRICY_STOCKS,
	EXPENSIVE_STOCKS,
	NO_REVIVALS,
	ITEMS_TO_BOMBS,
	DOUBLE_DAMAGE,
	ENEMY_GUARDING,
	BOSS_LIFEDRAIN
}

public struct FPPlayerInput
{
	public bool up, down, left, right;
	public bool jumpPress, jumpHold, attackPress, attackHold;
	public bool specialPress, specialHold, guardPress, guardHold;
}
