using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

//Manages persistent game data.
public class FPSaveManager : MonoBehaviour
{
    //-------FILE ID-------
    //Global Variables
    [Header("Global Variables")]
    public static float versionID = 1; //Determines what build version was used to make this game file.
    public static float volumeSfx = 0.5f; //Value multiplied to `volumeSfx` AudioSources.
    public static float volumeMusic = 0.5f; //Value multiplied to `volumeMusic` AudioSources.
    public static float volumeVoices = 1; //Value multiplied to `volumeVoices` AudioSources.
    public static int screenSize = 2; //Determines the game's screen resolution.
    //1 = 640x360, 2 = 1280x720, 3 = 1920x1080, 4 = Fullscreen.
    public static int autoZoom = 1; //Determines if the field-of-view is automatically adjusted to match the screen aspect ratio.
    //0 = No, 1 = Yes.
    public static int[] inventory = new int[28]; //An array for player inventory.
    public static FPGameMode gameMode; //Selects the base rules to use when processing gameplay.
    public static bool showHitBoxes = true; //Draws lines around hitbox interactions.
    public static int totalCrystals; //The amount of progress towards the next 1-UP.
    public static int totalGoldGems; //The amount of gold gems collected.
    public static float playTime; //The current playtime.
    public static int[] timeRecord; //An array containing the fastest times.
    public static int[] timeRecordPowerup; //An array containing the fastest times with the exhaust swapping items activated.
    public static int[] crystalRecord; //An aray containing the highest amount of crystals.
    public static bool[] badges; //An array containing badges the player has acquired.
    public static int[] collectedPowerups = new int[28]; //An array containing powerups the player has acquired.
    public static int lastMapLocation; //Used to remember which map the player has traveled to.

    //-------SAVE FILE-------
    //Save Manager Variables
    public static FPSaveManager currentSave;
    private void OnDrawGizmos()
    {
        Gizmos.color = new Color(0.0f, 0.0f, 0.0f);
        Gizmos.DrawCube(transform.position, new Vector3(16.0f * 3.0f, 16.0f * 3.0f, 1.0f));
    }

    //On awake, this object is called and set up for the first time.
    private void Awake()
    {
        //Browse the preference list.
        LoadPrefs();

        //Set the resolution of the game.
        SetResolution(screenSize);

        //Hide cursor.
        Cursor.visible = false;

        if (timeRecord == null)
        {
            //Read slot 0 once per run; arrays the file lacks are made below.
            try
            {
                LoadFromFile(0);
            }
            catch (Exception e)
            {
                Debug.LogWarning("Save file in slot 0 could not be read: " + e.Message);
            }
        }
        if (timeRecord == null)
        {
            timeRecord = new int[20];
        }
        if (timeRecordPowerup == null)
        {
            timeRecordPowerup = new int[20];
        }
        if (crystalRecord == null)
        {
            crystalRecord = new int[20];
        }
        if (powerups == null)
        {
            powerups = new FPPowerup[2];
        }
        //Set up the save manager instance.
        if (currentSave == null)
        {
            DontDestroyOnLoad(gameObject);
            currentSave = this;
        }
        else if (currentSave != this)
        {
            Destroy(gameObject);
        }

        //Begin setting up materials.
        material = new Material[4];
        material[0] = FPResources.material[FPResources.MATERIAL_DEFAULT];
        material[1] = FPResources.material[FPResources.MATERIAL_FLASH];
        material[2] = FPResources.material[FPResources.MATERIAL_PLAYERHIT];
        material[3] = FPResources.material[FPResources.MATERIAL_PLAYERHIT2];
    }

    //--------STAGE DATA--------
    //Player Variables
    [Header("Player Variables")]
    public static FPCharacterID character;
    public static FPPlayer targetPlayer = null;
    public static float health; //Current health between 0.0f and the number of health petals the player has.
    public static float energy; //Current amount of energy between 0.0f and 100.0f.
    public static int stageCrystals; //The amount of progress towards the next life.
    public static int stageTotalCrystals; //The amount of progress towards the next life.
    public static int lives; //The number of lives.
    public static int shieldID; //The type of shield currently equipped by the player.
    //0 = None, 1 = Fire, 2 = Water, 3 = Wood, 4 = Metal, 5 = Earth.
    public static int shieldHealth; //The amount of time the shield will last for.
    public static bool hasSpecialItem; //Determines if the player has the item required to proceed.
    public static FPPowerup[] powerups; //The equipped powerups to be started with.

    //These variables are used to sync the clock between stages.
    public static byte milliSeconds; //Number of milliseconds into the current second.
    public static byte seconds; //Number of seconds into the current minute.
    public static byte minutes; //Number of minutes into the current hour.

    //StageStart is called when the Player 1's start function is completed.
    //This is where upgrade variables are passed onto the player instance.
    public static void StageStart(FPPlayer p)
    {
        if (FPStage.checkpointEnabled == true)
        {
            targetPlayer = p;

            //Apply only if there is a character in the scene.
            if (targetPlayer != null)
            {
                if (health > 0)
                {
                    targetPlayer.health = health;
                }
                targetPlayer.energy = energy;
                targetPlayer.crystals = stageCrystals;
                targetPlayer.totalCrystals = stageTotalCrystals;
                targetPlayer.lives = lives;
                targetPlayer.shieldID = shieldID;
                targetPlayer.shieldHealth = shieldHealth;
                targetPlayer.hasSpecialItem = hasSpecialItem;
            }

            //Apply the clock's time to the level manager.
            FPStage.currentStage.milliSeconds = milliSeconds;
            FPStage.currentStage.seconds = seconds;
            FPStage.currentStage.minutes = minutes;
        }
    }

    //-------OPTIONS--------
    //The following sets various gameplay options.
    public static void SetVolumeSfx(float v)
    {
        volumeSfx = v;
    }
    public static void SetVolumeMusic(float v)
    {
        volumeMusic = v;
    }
    public static void SetVolumeVoices(float v)
    {
        volumeVoices = v;
    }

    public static void SetResolution(int r)
    {
        if ((r > 0) && (r < 4))
        {
            Screen.SetResolution(r * 640, r * 360, false);
        }
        else if (r == 4)
        {
            Screen.SetResolution(Screen.width, Screen.height, true);
        }

        FPStage.lastScreenWidth = Screen.width;
        FPStage.lastScreenHeight = Screen.height;
    }

    //The following methods are called when a crystal has been caught.
    public static void AddCrystal(FPPlayer targetPlayer)
    {

        targetPlayer.crystals--;
        if (targetPlayer.totalCrystals < 999)
        {
            targetPlayer.totalCrystals++;
        }
        targetPlayer.energy += targetPlayer.energyRecoverRate * 5.0f;

        if (targetPlayer.crystals < 1)
        {
            targetPlayer.crystals = targetPlayer.extraLifeCost;
            targetPlayer.lives++;

            //Draw 1UP HUD.
            CrystalBonus c = FPStage.CreateStageObject(CrystalBonus.classID, 292.0f, -64.0f) as CrystalBonus;
            c.animator.Play("HUD_Add");
            c.duration = 40.0f;

            //Draw 1UP effect.
            InvincibilityStar g = FPStage.CreateStageObject(InvincibilityStar.classID, -100.0f, -100.0f) as InvincibilityStar;
            g.parentObject = targetPlayer;
            g.distance = 320.0f;
            g.descend = true;
            InvincibilityStar g2 = FPStage.CreateStageObject(InvincibilityStar.classID, -100.0f, -100.0f) as InvincibilityStar;
            g2.parentObject = targetPlayer;
            g2.rotation = 180.0f;
            g2.distance = 320.0f;
            g2.descend = true;

            FPAudio.PlayJingle(FPAudio.JINGLE_1UP);
        }
    }

    //-------SAVE DATA-------
    //The following event methods are used to save player data to the save file object.
    //Unlike SaveToFile(), this is used to control the player state data, not the save file.
    public void Local_Restart()
    {
        targetPlayer = GameObject.Find("Player 1").GetComponent<FPPlayer>();

        //Set current character.
        if (targetPlayer != null)
        {
            character = targetPlayer.characterID;

            //Restart the player with all the life petals they had up to the last checkpoint.
            health = targetPlayer.health;
            energy = targetPlayer.energy;
            stageCrystals = FPStage.checkpointCrystals;
            stageTotalCrystals = FPStage.checkpointTotalCrystals;
            lives = FPStage.checkpointLives;
            shieldID = 0;
            shieldHealth = 0;
            hasSpecialItem = targetPlayer.hasSpecialItem;
        }

        //Apply the clock's time to the level manager.
        milliSeconds = FPStage.currentStage.milliSeconds;
        seconds = FPStage.currentStage.seconds;
        minutes = FPStage.currentStage.minutes;
    }
    public void Local_KO()
    {
        targetPlayer = GameObject.Find("Player 1").GetComponent<FPPlayer>();

        //Set current character.
        if (targetPlayer != null)
        {
            character = targetPlayer.characterID;

            //The player is completely refreshed but not given any lives.
            health = targetPlayer.healthMax;
            energy = 0;
            stageCrystals = FPStage.checkpointCrystals;
            stageTotalCrystals = targetPlayer.totalCrystals;
            lives = targetPlayer.lives;
            shieldID = 0;
            shieldHealth = 0;
            hasSpecialItem = targetPlayer.hasSpecialItem;
        }

        //Apply the clock's time to the level manager.
        milliSeconds = FPStage.currentStage.milliSeconds;
        seconds = FPStage.currentStage.seconds;
        minutes = FPStage.currentStage.minutes;
    }

    //Scene change.
    public void Local_SceneChange()
    {
        targetPlayer = GameObject.Find("Player 1").GetComponent<FPPlayer>();

        //Set current character.
        if (targetPlayer != null)
        {
            character = targetPlayer.characterID;

            //Save previously held variables for later use.
            health = targetPlayer.health;
            energy = targetPlayer.energy;
            stageCrystals = targetPlayer.crystals;
            stageTotalCrystals = targetPlayer.totalCrystals;
            lives = targetPlayer.lives;
            shieldID = targetPlayer.shieldID;
            shieldHealth = targetPlayer.shieldHealth;
            hasSpecialItem = targetPlayer.hasSpecialItem;
        }

        //Apply the clock's time to the level manager.
        milliSeconds = FPStage.currentStage.milliSeconds;
        seconds = FPStage.currentStage.seconds;
        minutes = FPStage.currentStage.minutes;
    }

    //-----GAME OVER-----
    //These hold information for the game over screen.
    [Header("Game Over Variables")]
    public static string previousStage; //Baseref of level manager to send object state to.
    public static Vector2 previousCheckpointPos; //Position of sent object state.
    public static string previousBoss; //The boss the player was fighting during the last area reload.

    //Determines if the item is being used.
    public static bool PowerupEquipped(FPPowerup powerup)
    {
        for (int i = 0; i < powerups.Length; ++i)
        {
            if (powerups[i] == powerup)
            {
                return true;
            }
        }
        return false;
    }

    //-------GENERAL--------
    //The following methods are used to get the name/details/bonus of a collectable item.
    public static string GetItemName(FPPowerup item)
    {
        switch (item)
        {
            case FPPowerup.NONE:
                return string.Empty;
            case FPPowerup.RANDOM:
                return "Alchemical Burst";
            case FPPowerup.EXTRA_STOCK:
                return "Extra Stock";
            case FPPowerup.CHEAPER_STOCKS:
                return "Cheaper Stocks";
            case FPPowerup.REGENERATION:
                return "Regeneration";
            case FPPowerup.FULL_REVIVALS:
                return "Strong Revivals";
            case FPPowerup.EASY_GUARDING:
                return "Auto Guarding";
            case FPPowerup.MAX_LIFE_UP:
                return "Max Life Up";
            case FPPowerup.MINUS_STOCK:
                return "Minus Stock";
            case FPPowerup.PRICY_STOCKS:
                return "Pricy Stocks";
            case FPPowerup.MAX_LIFE_DOWN:
                return "Max Life Down";
            case FPPowerup.MORE_PETALS:
                return "Crystals To Petals";
            case FPPowerup.POWERUP_START:
                return "Motorcycle Start";
            case FPPowerup.WOOD_CHARM:
                return "Wood Charm";
            case FPPowerup.EARTH_CHARM:
                return "Earth Charm";
            case FPPowerup.WATER_CHARM:
                return "Water Charm";
            case FPPowerup.FIRE_CHARM:
                return "Fire Charm";
            case FPPowerup.METAL_CHARM:
                return "Metal Charm";
            case FPPowerup.BOSS_LIFEDRAIN:
                return "Boss Life Drain";
            case FPPowerup.STOCK_DRAIN:
                return "No Stocks";
            case FPPowerup.EXPENSIVE_STOCKS:
                return "Expensive Stocks";
            case FPPowerup.DOUBLE_DAMAGE:
                return "Double Damage";
            case FPPowerup.NO_REVIVALS:
                return "No Revivals";
            case FPPowerup.NO_GUARDING:
                return "No Guarding";
            case FPPowerup.NO_PETALS:
                return "No Petals";
            case FPPowerup.TIME_LIMIT:
                return "Time Limit";
            case FPPowerup.ONE_HIT_KO:
                return "One Hit KO";
            case FPPowerup.ENEMY_GUARDING:
                return "Enemy Armor";
            case FPPowerup.ITEMS_TO_BOMBS:
                return "Items To Bombs";
            case FPPowerup.GEM_BOOSTER:
                return "Gem Booster";
            case FPPowerup.CORDELIA_BLESSING:
                return "Cordelia's Blessing";
            default:
                return string.Empty;
        }
    }
    public static string GetItemDescription(FPPowerup item)
    {
        switch (item)
        {
            case FPPowerup.RANDOM:
                return "Increases your crystal bonus by 10%. It has a random side effect that can be good, bad, or nothing.";
            case FPPowerup.EXTRA_STOCK: //You begin the game with one extra life.
                return "You begin the stage with one extra stock.";
            case FPPowerup.CHEAPER_STOCKS: //Extra lives cost 50 fewer crystals.
                return "Reduces the number of crystals you need for a stock by 50.";
            case FPPowerup.REGENERATION:
                return "Your life meter slowly recovers as long as you have life petals.";
            case FPPowerup.FULL_REVIVALS: //You recover 4 life petals after knockback.
                return "You recover 4 life petals when reviving.";
            case FPPowerup.EASY_GUARDING: //You automatically guard against attacks.
                return "You automatically guard against attacks if possible.";
            case FPPowerup.MAX_LIFE_UP: //Your life meter limit is increased by one petal.
                return "Increases your maximum number of life petals by one.";
            case FPPowerup.MINUS_STOCK:
                return "Reduces your number of stocks by one.";
            case FPPowerup.PRICY_STOCKS: //Extra lives cost 50 more crystals.
                return "You need an extra 50 crystals for each stock.";
            case FPPowerup.MAX_LIFE_DOWN: //Your life meter limit is decreased by one petal.
                return "Reduces your maximum number of life petals by one.";
            case FPPowerup.MORE_PETALS: //All crystal flower in the level are replaced by life flowers.
                return "Transforms all crystal flowers in the stage into life flowers.";
            case FPPowerup.POWERUP_START: //Carol starts off with her motorbike.
                return "Carol begins the stage with her motorcycle.";
            case FPPowerup.WOOD_CHARM:
                return "Transforms all shield crystals in the stage into Wood.";
            case FPPowerup.EARTH_CHARM:
                return "Transforms all shield crystals in the stage into Earth.";
            case FPPowerup.WATER_CHARM:
                return "Transforms all shield crystals in the stage into Water.";
            case FPPowerup.FIRE_CHARM:
                return "Transforms all shield crystals in the stage into Fire.";
            case FPPowerup.METAL_CHARM:
                return "Transforms all shield crystals in the stage into Metal.";
            case FPPowerup.BOSS_LIFEDRAIN: //Reviving during a boss battle drains life from the boss.
                return "Reviving during a boss battle will cause damage to the boss.";
            case FPPowerup.STOCK_DRAIN: //You start off with no stocks.
                return "You begin the stage with no stocks.";
            case FPPowerup.EXPENSIVE_STOCKS:
                return "Increases the number of crystals you need for a stock by 100.";
            case FPPowerup.DOUBLE_DAMAGE: //You take double damage from enemies.
                return "You take double damage from attacks.";
            case FPPowerup.NO_REVIVALS:
                return "You cannot revive after being knocked down.";
            case FPPowerup.NO_GUARDING: //You can no longer guard against attacks.
                return "Guarding does not protect you from harm.";
            case FPPowerup.NO_PETALS: //All life petals become crystals.
                return "All life petals are transformed into crystals, making it much harder to heal damage.";
            case FPPowerup.TIME_LIMIT: //The timer goes down. End the level before time's up or get no gem bonus.
                return "A countdown timer appears. If it runs out, you receive no crystal bonus.";
            case FPPowerup.ONE_HIT_KO:
                return "You always have an empty life meter.";
            case FPPowerup.ENEMY_GUARDING: //All enemies have double health points.
                return "All enemies have twice as much vitality.";
            case FPPowerup.ITEMS_TO_BOMBS: //All packages are replaced with bombs.
                return "All item containers are transformed into bombs.";
            case FPPowerup.GEM_BOOSTER: //Gem bonus goes up by 10%.
                return "Increases your crystal bonus by 10%.";
            case FPPowerup.CORDELIA_BLESSING:
                return "If you are defeated without any stocks left, you have a 20% chance of being revived anyway.";
            default:
                return string.Empty;
        }
    }
    public static float GetItemBonus(FPPowerup item) //This returns the gem bonus percentage.
    {
        switch (item)
        {
            case FPPowerup.NONE:
                return 0.0f;
            case FPPowerup.RANDOM:
                return 0.0f;
            case FPPowerup.EXTRA_STOCK:
                return 0.0f;
            case FPPowerup.CHEAPER_STOCKS:
                return 0.0f;
            case FPPowerup.REGENERATION:
                return 0.0f;
            case FPPowerup.FULL_REVIVALS:
                return 0.0f;
            case FPPowerup.EASY_GUARDING:
                return 0.0f;
            case FPPowerup.MAX_LIFE_UP:
                return 0.0f;
            case FPPowerup.MINUS_STOCK:
                return 0.0f;
            case FPPowerup.PRICY_STOCKS:
                return 0.0f;
            case FPPowerup.MAX_LIFE_DOWN:
                return 0.0f;
            case FPPowerup.MORE_PETALS:
                return 0.0f;
            case FPPowerup.POWERUP_START:
                return 0.0f;
            case FPPowerup.WOOD_CHARM:
                return 0.0f;
            case FPPowerup.EARTH_CHARM:
                return 0.0f;
            case FPPowerup.WATER_CHARM:
                return 0.0f;
            case FPPowerup.FIRE_CHARM:
                return 0.0f;
            case FPPowerup.METAL_CHARM:
                return 0.0f;
            case FPPowerup.BOSS_LIFEDRAIN:
                return 0.0f;
            case FPPowerup.STOCK_DRAIN:
                return 0.25f;
            case FPPowerup.EXPENSIVE_STOCKS:
                return 0.2f;
            case FPPowerup.DOUBLE_DAMAGE:
                return 0.25f;
            case FPPowerup.NO_REVIVALS:
                return 0.25f;
            case FPPowerup.NO_GUARDING:
                return 0.2f;
            case FPPowerup.NO_PETALS:
                return 0.5f;
            case FPPowerup.TIME_LIMIT:
                return 0.25f;
            case FPPowerup.ONE_HIT_KO:
                return 1.0f;
            case FPPowerup.ENEMY_GUARDING:
                return 0.5f;
            case FPPowerup.ITEMS_TO_BOMBS:
                return 0.5f;
            case FPPowerup.GEM_BOOSTER:
                return 0.1f;
            case FPPowerup.CORDELIA_BLESSING:
                return 0.0f;
            default:
                return 0.0f;
        }
    }

    //-------SAVE FILE-------
    //Saves the non-gameplay variables into a seperate file.
    public static void SaveToFile(int fileSlot)
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + "/" + fileSlot.ToString() + ".sav");

        PlayerData data = new PlayerData();
        data.versionID = versionID;
        data.gameMode = gameMode;
        data.totalCrystals = totalCrystals;
        data.totalGoldGems = totalGoldGems;
        data.playTime = playTime;
        data.timeRecord = timeRecord;
        data.timeRecordPowerup = timeRecordPowerup;
        data.crystalRecord = crystalRecord;
        data.badges = badges;
        data.inventory = inventory;
        data.lastMapLocation = lastMapLocation;

        bf.Serialize(file, data);
        file.Close();
    }
    public static void LoadFromFile(int fileSlot)
    {
        if (File.Exists(Application.persistentDataPath + "/" + fileSlot.ToString() + ".sav"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new SaveDataBinder();
            FileStream file = File.Open(Application.persistentDataPath + "/" + fileSlot.ToString() + ".sav", FileMode.Open);
            PlayerData data;
            try
            {
                data = (PlayerData)bf.Deserialize(file);
            }
            finally
            {
                file.Close();
            }

            versionID = data.versionID;
            gameMode = data.gameMode;
            totalCrystals = data.totalCrystals;
            totalGoldGems = data.totalGoldGems;
            playTime = data.playTime;
            timeRecord = data.timeRecord;
            timeRecordPowerup = data.timeRecordPowerup;
            crystalRecord = data.crystalRecord;
            badges = data.badges;
            inventory = data.inventory;
            lastMapLocation = data.lastMapLocation;
        }
    }

    //-------OPTIONS-------
    //Saves the non-gameplay option variables into a seperate file.
    public static void SavePrefs()
    {
        PlayerPrefs.SetFloat("Volume SFX", volumeSfx);
        PlayerPrefs.SetFloat("Volume Music", volumeMusic);
        PlayerPrefs.SetFloat("Volume Voices", volumeVoices);
        PlayerPrefs.SetInt("Screen Size", screenSize);
        PlayerPrefs.SetInt("Auto Zoom", autoZoom);
        PlayerPrefs.Save();
    }
    public static void LoadPrefs ()
    {
        volumeSfx = PlayerPrefs.GetFloat("Volume SFX", 0.5f);
        volumeMusic = PlayerPrefs.GetFloat("Volume Music", 0.5f);
        volumeVoices = PlayerPrefs.GetFloat("Volume Voices", 1f);
        screenSize = PlayerPrefs.GetInt("Screen Size", 2);
        autoZoom = PlayerPrefs.GetInt("Auto Zoom", 1);
    }
    //-------MENU SYSTEM--------
    public const int MENU_BOOTUP = 0;
    public const int MENU_CONTINUE = 1;
    public const int MENU_MAIN = 2;
    public const int MENU_MAIN_NOMUSIC = 3;

    [Header("Menu System Variables")]
    public static int menuToLoad;

    public const int MATERIAL_DEFAULT = 0;
    public const int MATERIAL_FLASH = 1;
    public const int MATERIAL_PLAYERHIT = 2;
    public const int MATERIAL_PLAYERHIT2 = 3;
    public static Material[] material;
}

//Restricts save file loading to the types a save file holds.
internal sealed class SaveDataBinder : SerializationBinder
{
    public override Type BindToType(string assemblyName, string typeName)
    {
        if (typeName == typeof(PlayerData).FullName)
        {
            return typeof(PlayerData);
        }
        if (typeName == typeof(FPGameMode).FullName)
        {
            return typeof(FPGameMode);
        }
        if (assemblyName != null && assemblyName.StartsWith("mscorlib") && (typeName == "System.Int32[]" || typeName == "System.Boolean[]"))
        {
            return null;
        }
        throw new SerializationException("Unexpected type in save file: " + typeName);
    }
}

//The data written to a save file.
[Serializable]
internal class PlayerData
{
    public float versionID;
    public FPGameMode gameMode;
    public int totalCrystals;
    public int totalGoldGems;
    public float playTime;
    public int[] timeRecord;
    public int[] timeRecordPowerup;
    public int[] crystalRecord;
    public bool[] badges;
    public int lastMapLocation;
    public int[] inventory = new int[28];
}

[Serializable]
internal class SettingsData
{
}
